/*
 * Animates one intro-scene object into place. Each Begin call shows the object, records its
 * current transform as the target, moves or shrinks it away from that target, and sets a flag.
 * Update then moves the object back until it reaches the target. Zoom, drop, move-up and fly each
 * use their own flag, and the object stays hidden until one of them starts.
 */
using UnityEngine;

public class OpenSceneItemAnimation : MonoBehaviour
{
    private bool startZoom = false;
    private bool startFly = false;
    private bool startMoveUp = false;
    private bool startDrop = false;
    private float targetScale = 0f;
    private Vector3 targetPos;
    private Vector3 flyOffset;

    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (startZoom)
        {
            float currentScale = gameObject.transform.localScale.x;
            // Scale grows by targetScale every 0.2 s, so the zoom lasts about 0.2 s and is clamped
            // to the target on its last frame.
            float changeScale = Time.deltaTime * targetScale / 0.2f;

            currentScale += changeScale;
            if (currentScale > targetScale)
            {
                currentScale = targetScale;
                startZoom = false;
            }

            gameObject.transform.localScale = new Vector3(currentScale, currentScale, 1f);
        }

        if (startDrop)
        {
            float duration = 0.2f;
            float speed = 2f;
            // Falls at 2 / 0.2 = 10 units per second from 2 units above, arriving in about 0.2 s.
            // Once it passes the target, it snaps to it and plays a sound.
            transform.position += new Vector3(0, -speed / duration, 0) * Time.deltaTime;
            if (transform.position.y < targetPos.y)
            {
                SoundHelper.PlayAudio("luodi");
                startDrop = false;
                transform.position = targetPos;
            }
        }

        if (startMoveUp)
        {
            float duration = 0.3f;
            float speed = 15f;
            // Rises at 15 / 0.3 = 50 units per second from 15 units below, arriving in about 0.3
            // s.
            transform.position += new Vector3(0, speed / duration, 0) * Time.deltaTime;
            if (transform.position.y > targetPos.y)
            {
                startMoveUp = false;
                transform.position = targetPos;
            }
        }

        if (startFly)
        {
            float duration = 0.3f;
            // Covers flyOffset in 0.3 s while spinning one full turn per second, and stops once
            // its y passes the target's y.
            Vector3 v = this.flyOffset / duration * Time.deltaTime;
            transform.position += v;
            transform.Rotate(new Vector3(0, 0, 360 * Time.deltaTime));
            if (transform.position.y > targetPos.y)
            {
                SoundHelper.PlayAudio("luodi");
                startMoveUp = false;
                transform.position = targetPos;
                startFly = false;
            }
        }
    }

    public void BeginZoom()
    {
        // The scale set in the scene becomes the target before the object collapses to zero.
        targetScale = transform.localScale.x;
        gameObject.SetActive(true);
        gameObject.transform.localScale = new Vector3(0, 0, 1);
        startZoom = true;
        SoundHelper.PlayAudio("beng");

    }

    public void BeginFly()
    {
        startFly = true;

        gameObject.SetActive(true);

        targetPos = gameObject.transform.position;
        // A fly always starts from the fixed point (3, 0, -1.21).
        gameObject.transform.position = new Vector3(3, 0, -1.21f);
        flyOffset = targetPos - gameObject.transform.position;
        SoundHelper.PlayAudio("jifei");

    }

    public void BeginMoveUp()
    {
        startMoveUp = true;

        gameObject.SetActive(true);

        targetPos = gameObject.transform.position;
        SoundHelper.PlayAudio("jifei");
        gameObject.transform.position += new Vector3(0, -15, 0);

    }

    public void BeginDrop()
    {
        startDrop = true;

        gameObject.SetActive(true);

        targetPos = gameObject.transform.position;
        gameObject.transform.position += new Vector3(0, 2, 0);

    }
}

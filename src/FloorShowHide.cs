/*
 * Animates a tile's scale by 0.1 per frame, with the mode string d choosing the animation. "s"
 * grows the object to 1, "h" shrinks it to 0, and "f" widens goFog from 0 back to its earlier
 * width. Each mode clears d once it reaches its end value.
 */
using UnityEngine;

public class FloorShowHide : MonoBehaviour {
    public string d = "";
    public GameObject goFog;
    public float targetScale;
    // Use this for initialization
    void Start () {
        transform.localScale = new Vector3(0, 0, 1);
    }
	
	// Update is called once per frame
	void Update () {
		if(d=="s")
        {
            float f = transform.localScale.x;
            if(f<1)
            {
                f += 0.1f;
            }
            if (f > 1)
            {
                f = 1;
                d = "";
            }
            transform.localScale = new Vector3(f, f, 1);
        }
        
        if (d == "h")
        {
            float f = transform.localScale.x;
            if (f > 0)
            {
                f -= 0.1f;
            }
            if (f < 0)
            {
                f = 0;
                d = "";
            }
            transform.localScale = new Vector3(f, f, 1);
        }

        if (d == "f")
        {
            float f = goFog.transform.localScale.x;
            f += 0.1f;
            if (f > targetScale)
            {
                f = targetScale;
                d = "";
            }
            goFog.transform.localScale = new Vector3(f, targetScale, 1);
        }
    }
    public void BeginShow()
    {
        d = "s";
    }
    public void BeginShowFog()
    {
        d = "f";
        targetScale = goFog.transform.localScale.x;
        // The current width becomes the target before the fog collapses to 0, so this must be
        // called while the fog is at full width. For example, a width of 0.5 takes about five
        // frames to grow back.
        goFog.transform.localScale = new Vector3(0, targetScale, 1);
    }
    public void BeginHide()
    {
        // Clearing the monster makes the FloorBlock on the same object drop its monster sprite and
        // value panel on its next Update.
        GetComponent<FloorBlock>().mapUnit.monster = null;
        d = "h";
    }
}

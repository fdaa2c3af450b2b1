/*
 * Fades this object's SpriteRenderer alpha between 0 and 1 at about one unit per second. BeginShow
 * and BeginHide restart the fade from the opposite end, and Update steps it until a bound is
 * reached.
 */
using UnityEngine;

public class BattleBackground : MonoBehaviour
{
    private float alpha = 1.0f;
    private float d = -1;
    private bool ani = false;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (ani)
        {
            alpha += d * Time.deltaTime;//调整渐变速度，设置为1秒1次

            if (alpha < 0)
            {
                alpha = 0;
                ani = false;
            }
            if (alpha > 1)
            {
                alpha = 1;
                ani = false;
            }
        }
        // Written every frame, even when idle, so other colour changes on this sprite are
        // overwritten.
        GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
    }

    public void BeginShow()
    {
        alpha = 0;
        d = 1;
        ani = true;
    }

    public void BeginHide()
    {
        alpha = 1;
        d = -1;
        ani = true;
    }
}

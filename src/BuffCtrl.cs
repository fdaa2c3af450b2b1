/*
 * Colors one buff icon from its word's color and blinks it as the buff runs out. Above 3 turns
 * alpha stays 1; at 3, 2 and 1 turns it moves 0.01, 0.02 and 0.04 per frame, reversing at 0 and 1,
 * so the blink quickens. With no buff set the object destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuffCtrl : MonoBehaviour
{
    public Buff buff;
    float alpha = 1f;
    /// <summary>
    /// Fade direction, -1 or 1.
    /// </summary>
    int d = -1;

    // Start is called before the first frame update
    void Start()
    {
        Update(); 
    }

    // Update is called once per frame
    void Update()
    {
        if(buff == null)
        {
            Destroy(gameObject);
            return;
        }
        if (buff.lastTurns > 3)
        {
            alpha = 1f;
        }
        else
        {
            switch (buff.lastTurns)
            {
                case 3:
                    alpha += 0.01f * d;
                    break;
                case 2:
                    alpha += 0.02f * d;
                    break;
                case 1:
                    alpha += 0.04f * d;
                    break;
            }
            if (alpha < 0)
            {
                alpha = 0;
                d = 1;
            }
            if (alpha > 1)
            {
                alpha = 1;
                d = -1;
            }
        }

        Color color = ColorHelper.main.GetColorByString(WordHelper.GetWordData(buff.wordId).strColor);
        color.a = alpha;
        gameObject.GetComponent<Image>().color = color;
    }
}

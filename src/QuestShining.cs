/*
 * Pulses the alpha of this object's Image while any quest in GameData.main.listQuests can be
 * finished, and holds it fully opaque otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestShining : MonoBehaviour
{

    private float alpha = 1f; // alpha 初始值
    private float d = -1f; // alpha 变化方向
    private float speed = 2f; // alpha 每秒变化速度
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        bool isCanFinish = false;
        foreach (Quest quest in GameData.main.listQuests)
        {
            if (quest.CanFinish())
            {
                isCanFinish = true;
                break;
            }
        }
        if (!isCanFinish)
        {
            alpha = 1f;
            d = -1f;
        }
        else
        {
            // Alpha moves by speed per second in direction d and bounces between 0 and 1, so at
            // speed 2 one fade from opaque to clear takes half a second.
            alpha += d * speed * Time.deltaTime;
            if (alpha < 0f)
            {
                alpha = 0f;
                d = 1f;
            }
            if (alpha > 1f)
            {
                alpha = 1f;
                d = -1f;
            }
        }
        GetComponent<Image>().color = new Color(1f, 1f, 1f, alpha);
    }
}

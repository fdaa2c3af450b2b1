/*
 * Lists, every frame, what is still left in Stage.currentStage before the exit opens. All lines
 * are hidden first, then the title and one line for each nonzero boss, elite, monster or
 * interaction count are shown. When all four counts are zero, only the title shows, with its exit
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageTargetList : MonoBehaviour
{
    public GameObject goTextTitle;
    public GameObject goTextBoss;
    public GameObject goTextElite;
    public GameObject goTextMonster;
    public GameObject goTextInteraction;
    // Start is called before the first frame update

    void Start()
    {
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        // Hiding everything first clears lines whose count dropped to zero, or all lines when
        // there is no current stage.
        goTextTitle.SetActive(false);
        goTextBoss.SetActive(false);
        goTextElite.SetActive(false);
        goTextMonster.SetActive(false);
        goTextInteraction.SetActive(false);
        if (Stage.currentStage!=null)
        {
            Stage stage = Stage.currentStage;
            goTextTitle.SetActive(true);
            // The exit text shows only when all four counts are zero.
            if(stage.bossCount==0 && stage.eliteCount == 0 && stage.monsterCount == 0 && stage.interactionCount == 0)
            {
                goTextTitle.GetComponent<Text>().text = "出口已开启";
            }
            else
            {
                goTextTitle.GetComponent<Text>().text = "还需要解决";
                // Each count gets its own line only while it is above zero.
                if (stage.bossCount > 0)
                {
                    goTextBoss.SetActive(true);
                    goTextBoss.GetComponent<Text>().text = stage.bossCount.ToString() + "个首领";
                }
                if (stage.eliteCount > 0)
                {
                    goTextElite.SetActive(true);
                    goTextElite.GetComponent<Text>().text = stage.eliteCount.ToString() + "个精英";
                }
                if (stage.monsterCount > 0)
                {
                    goTextMonster.SetActive(true);
                    goTextMonster.GetComponent<Text>().text = stage.monsterCount.ToString() + "个杂兵";
                }
                if (stage.interactionCount > 0)
                {
                    goTextInteraction.SetActive(true);
                    goTextInteraction.GetComponent<Text>().text = stage.interactionCount.ToString() + "个机关";
                }
            }
            
        }
       
    }
}

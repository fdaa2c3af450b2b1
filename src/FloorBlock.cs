/*
 * Draws one map tile from its MapData.MapUnit on every frame. While state is "init" every overlay
 * is hidden. Once state is "normal", the fog, monster, interaction, watch and warning sprites are
 * switched on or off and picked from the unit's fogState, monster, interaction, watch and detect
 * fields. An enemy value panel is created under the scene object named "Canvas" when a visible
 * monster appears. Update keeps it over the tile and destroys it once the monster is gone or fully
 * fogged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FloorBlock : MonoBehaviour {
    /// <summary>
    /// Update only reads this unit. FloorShowHide.BeginHide is the one place here that writes to
    /// it, clearing its monster.
    /// </summary>
    public MapData.MapUnit mapUnit;
    public GameObject goBg;
    public GameObject goFog;
    public GameObject goMonster;
    public GameObject goInteraction;
    public Sprite spriteFullFog;
    public Sprite spriteHalfFog;
    public GameObject prefabEnemyValueUI;
    /// <summary>
    /// This tile owns the panel instance: only Update creates or destroys it, and it is null
    /// whenever no panel exists.
    /// </summary>
    public GameObject goEnemyValueUI;
    public GameObject goSkillMask;
    public bool showMask;
    public GameObject goWatch;
    public Sprite spriteWarnMonster;
    public Sprite spriteWarnXianjing;
    public Sprite spriteWarnYingdi;
    public Sprite spriteWarnChukou;
    public GameObject goWarn;
    /// <summary>
    /// Only "init" and "normal" have an effect. Any other value leaves every overlay as it was,
    /// apart from the background and the mask.
    /// </summary>
    public string state = "init";

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // BattleMain.main must exist while this component updates, because the mask reads its
        // target-selection flag every frame.
        goSkillMask.SetActive(showMask && BattleMain.main.bSelectingTarget);
        goBg.SetActive(true);
        if (state == "init")
        {
            goFog.SetActive(false);
            goMonster.SetActive(false);
            goInteraction.SetActive(false);
            goWatch.SetActive(false);
            goWarn.SetActive(false);
        }
        else if (state == "normal")
        {
            // fogState 0 is the fully fogged case (it selects spriteFullFog below). So the panel
            // is removed as soon as the tile is hidden or its monster is cleared.
            if (mapUnit.fogState == 0 || mapUnit.monster == null)
            {
                if (goEnemyValueUI != null)
                {
                    GameObject.Destroy(goEnemyValueUI);
                    goEnemyValueUI = null;
                }
            }
            // This recreates the panel on a later frame if the monster becomes visible again.
            // SetAsFirstSibling puts it first among the Canvas children, so later siblings draw
            // over it.
            if(mapUnit.monster!=null && goEnemyValueUI == null && mapUnit.fogState != 0)
            {
                goEnemyValueUI = GameObject.Instantiate(prefabEnemyValueUI, GameObject.Find("Canvas").transform);
                goEnemyValueUI.transform.SetAsFirstSibling();
                goEnemyValueUI.GetComponent<EnemyValueUI>().monster = mapUnit.monster;
                goEnemyValueUI.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            }
            if (goEnemyValueUI != null)
            {
                // The panel is moved every frame, so it follows the tile when the camera moves.
                goEnemyValueUI.transform.position = Camera.main.WorldToScreenPoint(transform.position);
            }
            // Reset to hidden on each frame and turned back on only when a visible interaction has
            // a sprite to show.
            goInteraction.SetActive(false);
            if(mapUnit.interaction!=null && mapUnit.fogState != 0)
            {
                goInteraction.SetActive(true);
                if(mapUnit.interaction.interactionState == Interaction.InteractionState.beforeinter)
                {
                    // A sprite id of "null" or an empty string means this interaction state has no
                    // picture, so the tile shows none.
                    if(mapUnit.interaction.GetInteractionData().spriteIdBefore=="null"||mapUnit.interaction.GetInteractionData().spriteIdBefore=="")
                    {
                        goInteraction.SetActive(false);
                    }
                    else {
                        goInteraction.GetComponent<SpriteRenderer>().sprite =
                            SpriteHelper.GetSprite(mapUnit.interaction.GetInteractionData().spriteIdBefore);
                    }
                }
                else
                {
                    if (mapUnit.interaction.GetInteractionData().spriteIdAfter == "null" || mapUnit.interaction.GetInteractionData().spriteIdAfter == "")
                    {
                        goInteraction.SetActive(false);
                    }
                    else
                    {
                        goInteraction.GetComponent<SpriteRenderer>().sprite =
                            SpriteHelper.GetSprite(mapUnit.interaction.GetInteractionData().spriteIdAfter);
                    }
                }
            }
            goMonster.SetActive(false);
            if(mapUnit.monster!=null && mapUnit.fogState != 0)
            {
                goMonster.SetActive(true);
                goMonster.GetComponent<SpriteRenderer>().sprite = SpriteHelper.GetSprite(mapUnit.monster.GetMonsterData().spriteId);
                // Boss is checked before elite, so a unit with both flags gets the 1.2 scale.
                if (mapUnit.monster.isBoss)
                {
                    goMonster.transform.localScale = new Vector3(1.2f, 1.2f, 1);
                }
                else if (mapUnit.monster.isElite)
                {
                    goMonster.transform.localScale = new Vector3(1.1f, 1.1f, 1);
                }
                else
                {
                    goMonster.transform.localScale = new Vector3(0.98f, 0.98f, 1);
                }
                
            }
            // 0 shows full fog, 1 half fog and 2 no fog. Any other value leaves goFog as it was.
            switch (mapUnit.fogState)
            {
                case 0:
                    goFog.SetActive(true);
                    goFog.GetComponent<SpriteRenderer>().sprite = spriteFullFog;
                    break;
                case 1:
                    goFog.SetActive(true);
                    goFog.GetComponent<SpriteRenderer>().sprite = spriteHalfFog;
                    break;
                case 2:
                    goFog.SetActive(false);
                    break;
            }
            goWatch.SetActive(false);
            if (mapUnit.watch)
            {
                goWatch.SetActive(true);
            }
            goWarn.SetActive(false);
            // The checks below run in order and each one overwrites the sprite, so when several
            // match the last one wins. For example, a fogged tile with a monster and an
            // interaction id containing "出口" shows spriteWarnChukou.
            if (mapUnit.detect)
            {
                if (mapUnit.monster!=null && mapUnit.fogState==0)
                {
                    goWarn.SetActive(true);
                    goWarn.GetComponent<SpriteRenderer>().sprite = spriteWarnMonster;
                }
                // Unlike the other warnings, a trap id is also flagged on half-fogged tiles, that
                // is any fogState except 2.
                if (mapUnit.interaction != null && mapUnit.interaction.interactionId.IndexOf("陷阱") != -1 && mapUnit.fogState!=2)
                {
                    goWarn.SetActive(true);
                    goWarn.GetComponent<SpriteRenderer>().sprite = spriteWarnXianjing;
                }
                if (mapUnit.interaction != null && (mapUnit.interaction.interactionId.IndexOf("营地") != -1 || mapUnit.interaction.interactionId.IndexOf("泉水") != -1 ))
                {
                    if (mapUnit.fogState == 0)
                    {
                        goWarn.SetActive(true);
                        goWarn.GetComponent<SpriteRenderer>().sprite = spriteWarnYingdi;
                    }
                    
                }
                if (mapUnit.interaction != null && mapUnit.interaction.interactionId.IndexOf("出口") != -1 && mapUnit.fogState == 0)
                {
                    goWarn.SetActive(true);
                    goWarn.GetComponent<SpriteRenderer>().sprite = spriteWarnChukou;
                }
            }
            
        }
    }
}

/*
 * Shows a monster's name, level, portrait, stats, current hp and mp, and its words and buffs in a
 * panel. The whole display is rebuilt every frame from the assigned Monster. Each word entry is an
 * instance of prefabWordCtrl under goWordContainer: plain words come first, then buffs with their
 * remaining turns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MonsterInfoCtrl : MonoBehaviour
{
    public Monster monster;

    public GameObject goTextName;
    public GameObject goTextLevel;
    public GameObject goImage;
    public GameObject goTextAtkp;
    public GameObject goTextAtkm;
    public GameObject goTextDefp;
    public GameObject goTextDefm;
    public GameObject goTextMp;
    public GameObject goTextHp;
    public GameObject goWordContainer;
    public GameObject prefabWordCtrl;

    void Start () {
        // Runs one refresh right away so the panel is filled on its first frame.
        Update();
	}

	void Update () {

        // Layout updates are started every frame, even before a monster is assigned.
        StartCoroutine(GameHelper.UpdateLayout(this.goWordContainer.GetComponent<RectTransform>())); 
        StartCoroutine(GameHelper.UpdateLayout(this.GetComponent<RectTransform>())); 

        if(monster == null){ return; }

        var mdata = monster.GetMonsterData();
        this.goTextName.GetComponent<Text>().text = mdata.name;
        this.goTextLevel.GetComponent<Text>().text = "Lv." + monster.level;
        this.goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(mdata.spriteId);
        this.goTextAtkp.GetComponent<Text>().text = monster.GetAtkp().ToString();
        this.goTextAtkm.GetComponent<Text>().text = monster.GetAtkm().ToString();
        this.goTextDefp.GetComponent<Text>().text = monster.GetDefp().ToString();
        this.goTextDefm.GetComponent<Text>().text = monster.GetDefm().ToString();
        this.goTextHp.GetComponent<Text>().text = monster.hp.ToString();
        this.goTextMp.GetComponent<Text>().text = monster.mp.ToString();


        List<string> words = monster.GetWordsWithoutBuff();
        List<Buff> buffs = monster.GetBuffWords();
        this.goWordContainer.SetActive(words.Count + buffs.Count > 0);
        // Children are recreated only when their count differs from words plus buffs. Otherwise
        // the existing children are reused and reassigned below.
        if(this.goWordContainer.transform.childCount != words.Count + buffs.Count){
            Util.ClearTransformChildren(this.goWordContainer);
            for(int i = 0; i < words.Count; i++){
                GameObject.Instantiate(this.prefabWordCtrl, this.goWordContainer.transform);
            }
            for(int i = 0; i < buffs.Count; i++){
                GameObject.Instantiate(this.prefabWordCtrl, this.goWordContainer.transform);
            }
        }
        // nIndex carries across both loops. With 2 words and 1 buff, children 0 and 1 get words,
        // and child 2 gets the buff id and its turns.
        int nIndex = 0;
        for(int i = 0; i < words.Count; i++){
            this.goWordContainer.transform.GetChild(nIndex).GetComponent<WordCtrl>().word = words[i];
            nIndex++;
        }
        for(int i = 0; i < buffs.Count; i++){
            WordCtrl scr = this.goWordContainer.transform.GetChild(nIndex).GetComponent<WordCtrl>();
            scr.word = buffs[i].wordId;
            scr.turns = buffs[i].lastTurns;
            nIndex++;
        }

    }
}

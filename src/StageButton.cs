/*
 * Drives one stage tile on the map and the farming runs started from it. Every frame, Update
 * redraws the tile's sprite, colour, texts, slider and speed-up button from the stage table and
 * from GameData.main.stageDone. It also re-finds this stage's FarmStatus in
 * GameData.main.listFarmStatus and caches it in stageStatus, which the click and speed-up handlers
 * then read. A click on a stage without a run opens DialogSelect with a choice id, and the dialogs
 * report back through OnSelect, OnYes, OnSpeedUp and OnFormSaodangTeam. A click on a finished run
 * rolls its loot, stores it and removes the run from the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StageButton : MonoBehaviour, IPointerClickHandler, DialogSpeedUp.IDialogSpeedUpHandler, DialogSelect.IDialogSelectHandler, DialogFormTeam.IDialogFormTeamHandler,DialogConfirm.IDialogConfirmYesHandler
{
    /// <summary>
    /// Row id in the stage table. 9999 is a special tile that skips the progress checks, and any
    /// other id is reachable only when it lies between 0 and stageDone+1.
    /// </summary>
    public int stageId;
    /// <summary>
    /// Refreshed by every Update to the matching FarmStatus, or null when there is none. Clicks and
    /// SpeedUp use whatever the latest Update found.
    /// </summary>
    FarmStatus stageStatus = null;

    /// <summary>
    /// colorEnable marks reachable tiles, colorDisable locked ones and colorFinish a run whose time
    /// is up. The two slider colours show whether timeReduce is positive.
    /// </summary>
    public Color colorEnable;
    public Color colorDisable;
    public Color colorFinish;
    public Color colorSliderGoing;
    public Color colorSliderSpeeding;

    public GameObject goTextStageName;
    public GameObject goTextStageNameDetail;
    public GameObject goTextStageStatus;
    public GameObject goTextTime;
    public GameObject goSlider;
    public GameObject goButtonSpeedUp;


    public void OnPointerClick(PointerEventData eventData)
    {
        SoundHelper.PlayAudio("shubiaodianji");
        // The 9999 tile offers one option under the id "wuxian", which OnSelect turns into a
        // kaihuang team form.
        if(stageId == 9999)
        {
            DialogSelect.main.Show(new List<string>() { "挑战混沌枢纽" }, "请选择", "wuxian", this);
            return;
        }
        // With stageDone = 5, ids 0 to 6 respond and 7 or higher are ignored.
        if(stageId<0 || stageId > GameData.main.stageDone +1)
        {
            return;
        }
        if (stageStatus == null)
        {
            // Only the next uncleared stage (stageDone+1) gets the kaihuang choices. Stages that
            // are already cleared get the saodang choices instead.
            if (stageId == GameData.main.stageDone+1)
            {
                // The paid second option appears only when fame is at least 99% of GetFameMax();
                // for example, a maximum of 1000 needs 990.
                if(GameData.main.fame< GameHelper.GetFameMax()*0.99)
                {
                    DialogSelect.main.Show(new List<string>() { "组建开荒队" }, "请选择", "kaihuang", this);
                }
                else
                {
                    DialogSelect.main.Show(new List<string>() { "组建开荒队", "招募代打(" + GameHelper.GetMoneyAdvNeedForKaihuangAuto(stageId) + "黑市券)" }, "请选择", "kaihuang_auto", this);
                }
            }
            else
            {
                // The second option is offered only while fewer runs exist than
                // GetFarmTeamNumMax(). Both dialogs use the id "saodang", so index 0 in OnSelect
                // always means the first option.
                if(GameData.main.listFarmStatus.Count>= GameHelper.GetFarmTeamNumMax())
                {
                    DialogSelect.main.Show(new List<string>() { "组建便当队"}, "请选择", "saodang", this);
                }
                else
                {
                    DialogSelect.main.Show(new List<string>() { "组建便当队" , "扫荡"}, "请选择", "saodang", this);
                }
                
                
            }
        }
        else
        {
            // A click pays out only after the remaining time reaches zero. A click while the run
            // is still going does nothing.
            if(stageStatus.GetLeftTime() <=0)//发放奖励
            {

                Dictionary<string, int> dictLoot = new Dictionary<string, int>();
                // The stage and its sub stages are rolled four full times. Each LootHelper call is
                // a separate roll, and its results are added into dictLoot.
                for (int k = 0; k < 4; k++)
                {
                    int index = -1;
                    // The walk restarts from the main stage on each pass. listSubStages is taken
                    // from the main stage only, so sub stages of sub stages are never followed.
                    StageHelper.StageData stage = StageHelper.GetStageData(stageStatus.stageId + "");
                    List<string> listSubStages = stage.subStages;
                    // Order of the walk: the main stage first, then each id in subStages. index
                    // starts at -1 so that the first increment loads subStages[0]. An unknown sub
                    // stage id returns null and ends the walk early.
                    while (stage != null)
                    {
                        // Parses id-to-count pairs and rolls loot once per single monster, so an
                        // entry with count 3 rolls three times.
                        Dictionary<string, int> dictMonsters = Util.String2DictInt(stage.strMonsterInfos);
                        foreach (string monster in dictMonsters.Keys)
                        {
                            for (int j = 0; j < dictMonsters[monster]; j++)
                            {
                                dictLoot = Util.DictAddInt(dictLoot, LootHelper.GetMonsterLoot(monster, stage.level, stage.id));
                            }
                        }

                        dictMonsters = Util.String2DictInt(stage.strEliteInfos);
                        foreach (string monster in dictMonsters.Keys)
                        {
                            for (int j = 0; j < dictMonsters[monster]; j++)
                            {
                                // This is the same per-monster roll for the elite list, with the
                                // fourth argument set to true.
                                dictLoot = Util.DictAddInt(dictLoot, LootHelper.GetMonsterLoot(monster, stage.level, stage.id, true));
                            }
                        }

                        dictMonsters = Util.String2DictInt(stage.strBossInfos);
                        foreach (string monster in dictMonsters.Keys)
                        {
                            for (int j = 0; j < dictMonsters[monster]; j++)
                            {
                                // This is the same roll for the boss list, with the fifth argument
                                // set to true.
                                dictLoot = Util.DictAddInt(dictLoot, LootHelper.GetMonsterLoot(monster, stage.level, stage.id, false, true));
                            }
                        }
                        Dictionary<string, int> dictInteraction = Util.String2DictInt(stage.strInteractions);
                        foreach (string interaction in dictInteraction.Keys)
                        {
                            // Only the three listed interaction names give loot, as rarity 1, 2
                            // and 3. For any other name, continue skips to the next interaction.
                            // GetBoxLoot runs once per counted box.
                            int rare = 1;
                            switch(interaction)
                            {
                                case "普通的箱子":
                                    rare = 1;
                                    break;
                                case "结实的箱子":
                                    rare = 2;
                                    break;
                                case "华丽的箱子":
                                    rare = 3;
                                    break;
                                default: continue;
                            }
                            for (int j = 0; j < dictInteraction[interaction]; j++)
                            {
                                dictLoot = Util.DictAddInt(dictLoot, LootHelper.GetBoxLoot(stage.level, rare, stage.id));
                            }
                        }

                        index++;
                        if(listSubStages.Count> index)
                        {
                            stage = StageHelper.GetStageData(listSubStages[index]);

                        }
                        else
                        {
                            stage = null;
                        }
                    }
                }
                //加入图纸碎片，在此准备碎片的列表，以免在for in 里边赋值的时候报错
                List<string> listDropKeys = new List<string>();
                // listDropKeys is also used by the later dropOffset loop. It holds only the keys
                // rolled so far, including blueprint keys whose count may be set to 0 below.
                foreach (string key in dictLoot.Keys)
                {
                    listDropKeys.Add(key);
                }
                //碎片的特殊逻辑，需要单独处理，
                foreach (string id in listDropKeys)
                {
                    // Blueprint keys have the form prefix*equipmentId. The id is taken from the
                    // text after the first '*'.
                    if(id.IndexOf("图纸*", StringComparison.Ordinal)==0)
                    {

                        int originCount = dictLoot[id];
                        int pirceCount = 0;
                        string equipmentId = id.Split('*')[1];
                        // If one copy can be taken, or the equipment is already invented, every
                        // copy turns into pieces. Otherwise one copy is kept and the rest become
                        // pieces. For example, 3 copies of an uninvented item that can't be taken
                        // leave 1 copy and add 2 pieces, while 1 copy adds no pieces.
                        if (GameHelper.CanTakeRes(new Dictionary<string, int>() { {id,1}})
                            || GameData.main.listEquipmentInvented.IndexOf(equipmentId)!= -1)
                        {
                            pirceCount = originCount;
                            dictLoot[id] = 0;
                        }
                        else
                        {
                            pirceCount = originCount - 1;
                            dictLoot[id] = 1;
                        }
                        if (pirceCount > 0)
                        {
                            if (dictLoot.ContainsKey("图纸碎片"))
                            {
                                dictLoot["图纸碎片"] += pirceCount;
                            }
                            else
                            {
                                dictLoot["图纸碎片"] = pirceCount;
                            }
                        }
                    }

                }


                // On empty loot, the run stays in the list, so the next click rolls again.
                if (dictLoot.Count == 0)
                {
                    Debug.LogError("计算掉落失败");
                    return;
                }
                // A positive dropOffset adds one item per point to random rolled keys with rarity
                // 2 or lower. The loop stops once enough such hits land or when no rolled key has
                // such a rarity, and a non-positive offset adds nothing.
                while (stageStatus.dropOffset > 0 && listDropKeys.Exists(key => ResHelper.GetResData(key).rare <= 2))
                {
                    // Each hit spends one point of the run's dropOffset; for example, an offset of
                    // 3 gives three extra items. Draws that land on a key with rarity above 2
                    // spend nothing and draw again.
                    int index = UnityEngine.Random.Range(0, listDropKeys.Count);
                    if (ResHelper.GetResData(listDropKeys[index]).rare <=2)
                    {
                        dictLoot[listDropKeys[index]]++;
                        stageStatus.dropOffset--;
                    }

                }
               

                // Removing the status means the next Update finds none, and the tile goes back to
                // its idle state.
                GameHelper.StoreRes(dictLoot);
                DialogGain.main.Show("扫荡完成，但是冒险者分走了一些战利品",dictLoot);
                GameData.main.listFarmStatus.Remove(stageStatus);
                SoundHelper.PlayAudio("tansuowancheng");
            }
            
        }
    }

    /// <summary>
    /// Opens the dialog with the time left on the cached run. Update shows the button only while a
    /// run is going and timeReduce is 0 or less.
    /// </summary>
    public void SpeedUp()
    {
        DialogSpeedUp.main.Show(stageStatus.GetLeftTime(), "saodang",this);
    }

    /// <summary>
    /// Once timeReduce is positive, Update switches the slider to colorSliderSpeeding and hides the
    /// speed-up button, which allows one speed-up per run.
    /// </summary>
    public void OnSpeedUp(int sec)
    {
        stageStatus.timeReduce = sec;
    }
    /// <summary>
    /// Running Update here fills the tile and stageStatus before the first frame or click.
    /// </summary>
    private void Start()
    {

        Update();
    }

    void Update()
    {
        if (stageId == 9999)
        {
            GetComponent<Image>().sprite = SpriteHelper.GetSprite("stage/jitan");
            GetComponent<Image>().color = colorEnable;
            goTextStageName.GetComponent<Text>().text = "";
            goTextStageNameDetail.GetComponent<Text>().text = "混沌枢纽";
            goTextStageStatus.SetActive(false);
            goTextTime.SetActive(false);
            goSlider.SetActive(false);
            goButtonSpeedUp.SetActive(false);
            return;

        }
        StageHelper.StageData stageData = StageHelper.GetStageData(stageId + "");

        // A stage id missing from the table leaves the tile exactly as it was.
        if (stageData == null)
        {
            return;
        }

        // A map type not listed here keeps the sprite the tile already has.
        switch (stageData.strMapType)
        {
            case "草原":
                GetComponent<Image>().sprite = SpriteHelper.GetSprite("stage/caoyuan");
                break;
            case "森林":
                GetComponent<Image>().sprite = SpriteHelper.GetSprite("stage/senlin");
                break;
            case "城堡":
                GetComponent<Image>().sprite = SpriteHelper.GetSprite("stage/chengbao");
                break;
            case "深渊":
                GetComponent<Image>().sprite = SpriteHelper.GetSprite("stage/shenyuan");
                break;
            case "神殿":
                GetComponent<Image>().sprite = SpriteHelper.GetSprite("stage/shendian");
                break;
            case "沙漠":
                GetComponent<Image>().sprite = SpriteHelper.GetSprite("stage/shamo");
                break;
            case "地狱":
                GetComponent<Image>().sprite = SpriteHelper.GetSprite("stage/diyu");
                break;
        }

        // If several runs share this stageId, the last one in the list wins.
        stageStatus = null;
        foreach (FarmStatus farmStatus in GameData.main.listFarmStatus)
        {
            if (farmStatus.stageId == stageId)
            {
                stageStatus = farmStatus;
            }
        }
        goTextStageName.GetComponent<Text>().text = GameHelper.GetStageName(stageId);
        goTextStageNameDetail.GetComponent<Text>().text = stageData.name;
        // A locked tile hides everything and blanks the names that were just set above.
        if (stageId < 0 || stageId > GameData.main.stageDone + 1)
        {
            GetComponent<Image>().color = colorDisable;
            goTextStageStatus.SetActive(false);
            goTextTime.SetActive(false);
            goSlider.SetActive(false);
            goButtonSpeedUp.SetActive(false);
            goTextStageName.GetComponent<Text>().text = "";
            goTextStageNameDetail.GetComponent<Text>().text = "";
        }
        else
        {
            GetComponent<Image>().color = colorEnable;
            if (stageStatus == null)
            {
                goTextStageStatus.SetActive(false);
                goTextTime.SetActive(true);
                // Here stageId > stageDone can only mean stageDone+1, the stage not yet cleared.
                // Cleared stages show their farming duration instead.
                if(stageId> GameData.main.stageDone)
                {
                    goTextTime.GetComponent<Text>().text = "开荒";

                }
                else
                {
                    goTextTime.GetComponent<Text>().text = Util.Time2String(GameHelper.GetFarmTime(stageId));
                }
                
                goSlider.SetActive(false);
                goButtonSpeedUp.SetActive(false);
            }
            else
            {
                if (stageStatus.GetLeftTime() > 0)
                {
                    goTextStageStatus.SetActive(true);
                    goTextStageStatus.GetComponent<Text>().text = "扫荡中";
                    goTextTime.SetActive(true);
                    goTextTime.GetComponent<Text>().text = Util.Time2String(stageStatus.GetLeftTime());
                    goSlider.SetActive(true);
                    ActiveSliderControler slider = goSlider.GetComponent<ActiveSliderControler>();
                    // The slider runs from timeStart to timeStart + timeTotal and is placed at the
                    // current GameData.main.time.
                    slider.InitValue(GameData.main.time, stageStatus.timeStart, stageStatus.timeStart + stageStatus.timeTotal);
                    if (stageStatus.timeReduce <= 0)
                    {
                        slider.borderColor = slider.blockColor = colorSliderGoing;
                    }
                    else
                    {
                        slider.borderColor = slider.blockColor = colorSliderSpeeding;
                    }
                    // The button is hidden first and shown again only when no speed-up has been
                    // applied.
                    goButtonSpeedUp.SetActive(false);
                    if (stageStatus.timeReduce <= 0)
                    {
                        goButtonSpeedUp.SetActive(true);
                    }

                }
                else
                {
                    goTextStageStatus.SetActive(false);
                    goTextTime.SetActive(true);
                    goTextTime.GetComponent<Text>().text = "扫荡完成";
                    goSlider.SetActive(false);
                    goButtonSpeedUp.SetActive(false);
                    GetComponent<Image>().color = colorFinish;
                }
            }

        } 
    }

    /// <summary>
    /// index is the position of the chosen option, and id is the choice id that was passed to
    /// DialogSelect.Show.
    /// </summary>
    public void OnSelect(int index, string id)
    {
        if(id == "kaihuang")
        {
            DialogFormTeam.main.Show(stageId, DialogFormTeam.TeamType.kaihuang,null);
        }
        else if(id == "saodang")
        {
            // Only the saodang form gets this as its handler, so DialogFormTeam can call
            // OnFormSaodangTeam. The other forms get null.
            if(index==0)
            {
                DialogFormTeam.main.Show(stageId, DialogFormTeam.TeamType.biandang, null);
            }
            if (index == 1)
            {
                DialogFormTeam.main.Show(stageId, DialogFormTeam.TeamType.saodang ,this);
            }
        }
        else if (id == "kaihuang_auto")
        {
            if (index == 0)
            {
                DialogFormTeam.main.Show(stageId, DialogFormTeam.TeamType.kaihuang, null);
            }
            if(index ==1)
            {
                // Confirming calls OnYes with the callId "kaihuang_auto".
                DialogConfirm.main.Show("是否花费" + GameHelper.GetMoneyAdvNeedForKaihuangAuto(stageId) + "黑市券自动开荒此关\n这样不会获得战利品", this, "kaihuang_auto", null);
            }
        }
        else if (id == "wuxian")
        {
            DialogFormTeam.main.Show(stageId, DialogFormTeam.TeamType.kaihuang, null);
        }
    }

    /// <summary>
    /// The cost is checked again at confirm time. Because the option is offered only for
    /// stageDone+1, setting stageDone = stageId moves progress forward one stage. Resetting fame to
    /// 0 hides the paid option until fame is back at 99%.
    /// </summary>
    public void OnYes(string callId)
    {
        if(callId == "kaihuang_auto")
        {
            if(GameData.main.moneyAdv< GameHelper.GetMoneyAdvNeedForKaihuangAuto(stageId))
            {
                DialogAlert.main.Show("黑市券不够");
                return;
            }
            GameData.main.moneyAdv -= GameHelper.GetMoneyAdvNeedForKaihuangAuto(stageId);
            GameData.main.stageDone = stageId;
            GameData.main.fame = 0;

        }
    }
    /// <summary>
    /// Each hero's score is hero.level plus, for every non-empty item, levelNeed + (rare-1)*2. That
    /// sum is divided by 1 plus the number of slots and then multiplied by 1 + 0.2*(major level -
    /// 1). For example, level 10 with two slots, one item of levelNeed 12 and rare 3, and major
    /// level 2 gives (10+16)/3*1.2 = 10.4.
    /// </summary>
    public void OnFormSaodangTeam()
    {
        float levelTotal = 0;
        foreach(Hero hero in SceneTransfer.listHerosInTeam)
        {
            float heroLevel = 0;
            foreach(string equipment in hero.listEquipments)
            {
                if(equipment!="")
                {
                    EquipmentHelper.EquipmentData equipmentData = EquipmentHelper.GetEquipmentData(equipment);
                
                    heroLevel += (equipmentData.levelNeed+ (equipmentData.rare-1)*2);
                }

                
            }
            heroLevel += hero.level;
            // Empty slots count in the divisor, so an empty slot lowers the score.
            heroLevel /= (1 + hero.listEquipments.Count);
            heroLevel *= (1+ 0.2f*(hero.GetMajorData().level-1));
            levelTotal += heroLevel;
        }
        // The total is always divided by 4, whatever the team size. Four heroes scoring 10.4 give
        // 10.4.
        levelTotal /= 4;
        // The int cast truncates toward zero: 10.4 - 8 gives 2, and -2.4 gives -2. An offset of 0
        // or less adds no items at payout.
        int offset =(int)(levelTotal - SceneTransfer.stageId);
        GameData.main.listFarmStatus.Add(new FarmStatus()
        {
            stageId = stageId,
            timeStart = GameData.main.time,
            timeTotal = GameHelper.GetFarmTime(stageId),
            dropOffset = offset
        });
    }





}

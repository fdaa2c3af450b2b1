/*
 * Runs the team-forming dialog for one stage: a paid recruiting phase in which candidate heroes
 * arrive on a timer, then a selection phase in which the player fills four team slots before
 * departing. The integer state drives the flow. FormTeam moves it from 0 to 1, and either a full
 * slider or StopCallMember moves it from 1 to 2. Update redraws the panels, the slots and the
 * candidate cards from listHeros and listHeroInTeam every frame. Candidate cards and slot images
 * call back through the handler interfaces, and DialogConfirm answers arrive in OnYes keyed by a
 * call id. DoGo hands the team to SceneTransfer and then either loads the battle scene or, for
 * saodang teams, closes the dialog and notifies cb.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogFormTeam : Dialog, DialogConfirm.IDialogConfirmYesHandler, HeroInfoCtrl.IHeroInfoCtrlHandler, HeroImageCtrl.IHeroImageCtrlHandler
{
    public enum TeamType
    {
        kaihuang,
        biandang,
        saodang
    };

    public interface IDialogFormTeamHandler
    {
        void OnFormSaodangTeam();
    }

    /// <summary>
    /// Set by Show and may be null; it is only called in DoGo after a saodang team has been formed.
    /// </summary>
    IDialogFormTeamHandler cb;

    /// <summary>
    /// Static instance assigned in Start, through which other dialogs reach this one.
    /// </summary>
    public static DialogFormTeam main;
    public GameObject goTextTeamName;
    public GameObject goTextStageDesc;
    public GameObject goPanelSliderFormTeam;
    public GameObject goPanelHint;
    public GameObject goSliderFormTeam;
    public GameObject goButtonFormTeam;
    public GameObject goButtonFormTeamText;
    public GameObject goPanelSliderRenqi;
    public GameObject goSliderRenqi;

    public GameObject goTeamContainer;
    public GameObject goHeroContainer;
    public GameObject prefabHeroImageCtrl;
    public GameObject prefabHeroDetail;
    public GameObject goButtonGo;

    public Color colorGoEnable;
    public Color colorGoDisable;

    public GameObject goContainer;
    public GameObject goTips;
    public GameObject goTextFame;

    /// <summary>
    /// Heroes pre-generated by GameHelper.GenHeros when recruiting starts; Update hands them out as
    /// arrivals, starting from the end of the list.
    /// </summary>
    List<Hero> listGen = new List<Hero>();
    /// <summary>
    /// Candidates shown to the player; entry i must match child i of goHeroContainer, which Update
    /// enforces by rebuilding the children.
    /// </summary>
    List<Hero> listHeros = new List<Hero>();
    /// <summary>
    /// After Show it always holds exactly 4 entries, one per slot, with null marking an empty slot.
    /// </summary>
    List<Hero> listHeroInTeam = new List<Hero>();

    /// <summary>
    /// Number of upcoming frames that still start a layout refresh of goContainer; actions that
    /// change the list add to it.
    /// </summary>
    public int refreshCnt = 5;
    TeamType teamType;
    int stageId;

    /// <summary>
    /// Slot index 0–3 that the next clicked candidate is placed into.
    /// </summary>
    int selectIndex;

    int state; // 0-等待组队 1-正在组队 2-组队完成

    /// <summary>
    /// Candidate index remembered by OnRefresh until DialogConfirm answers "refresh" in OnYes.
    /// </summary>
    int replaceIndex;
    /// <summary>
    /// Seconds left until the next candidate arrives while state is 1.
    /// </summary>
    float arrivalCountdown=-1f;

    /// <summary>
    /// True once the recruiting fee has been paid since the last Show; it gates the half refund on
    /// dismissal.
    /// </summary>
    bool decCost;
    /// <summary>
    /// Replacements bought since Show; passed to the refresh cost so the price can depend on how
    /// many were bought.
    /// </summary>
    int refreshTimes;

    // Start is called before the first frame update
    public override void Start()
    {
        main = this;
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // The layout refresh is spread over several frames, one UpdateLayout coroutine per frame,
        // until the counter runs out.
        if (refreshCnt > 0)
        {
            StartCoroutine(GameHelper.UpdateLayout(goContainer.GetComponent<RectTransform>()));
            refreshCnt--;
        }

        var stageData = StageHelper.GetStageData(stageId.ToString());

        // disposite state
        if (state == 0)
        {
            goPanelSliderFormTeam.SetActive(false);
            goPanelHint.SetActive(false);
            goSliderFormTeam.SetActive(false);
            goButtonFormTeam.SetActive(true);
            // The button stays active even when money is short; only its tint changes, and
            // FormTeam rechecks the money itself.
            goButtonFormTeamText.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetFormTeamCost(stageId, teamType));
            if (GameData.main.money < GameHelper.GetFormTeamCost(stageId, teamType))
            {
                goButtonFormTeam.GetComponent<Image>().color = colorGoDisable;
            }
            else
            {
                goButtonFormTeam.GetComponent<Image>().color = colorGoEnable;
            }
            goTeamContainer.SetActive(false);
            goHeroContainer.SetActive(false);
            goButtonGo.SetActive(false);
        }
        else if (state == 1)
        {
            goPanelSliderFormTeam.SetActive(true);
            goPanelHint.SetActive(true);
            goSliderFormTeam.SetActive(true);

            // The slider advances by real seconds toward the max set in FormTeam (40, 20 or 10),
            // so recruiting ends on its own when it fills.
            goSliderFormTeam.GetComponent<ActiveSliderControler>().value+=Time.deltaTime;
            if (goSliderFormTeam.GetComponent<ActiveSliderControler>().value >=goSliderFormTeam.GetComponent<ActiveSliderControler>().max)
            {
                state = 2;
                SoundHelper.PlayAudio("ding2");
            }

            arrivalCountdown -= Time.deltaTime;
            if (arrivalCountdown < 0)
            {
                // random pick a person
                arrivalCountdown = Random.Range(GameHelper.GetFormTeamTimeSpanMin(), GameHelper.GetFormTeamTimeSpanMax());
                if (stageId > 29)
                {
                    arrivalCountdown *= 0.66f;
                }
                if (teamType == TeamType.biandang)
                {
                    arrivalCountdown /= 2;
                }
                if (teamType == TeamType.saodang)
                {
                    arrivalCountdown /= 4;
                }
                // Pre-generated heroes are taken from the back. With 5 in listGen, index 4 arrives
                // first, then 3, and so on. After all have arrived, new heroes are generated on
                // the fly.
                if (listHeros.Count < listGen.Count)
                {
                    listHeros.Add(listGen[listGen.Count-1 - listHeros.Count]);
                }
                else
                {
                    listHeros.Add(GameHelper.GenRandomHero(stageId, teamType));
                }
                SoundHelper.PlayAudio("ding");

                // Scrolls to the newest arrival at the bottom, and the extra refresh frames let
                // the new card take its size.
                StartCoroutine(ScrollBottom());
                refreshCnt += 4;
            }

            goButtonFormTeam.SetActive(false);
            goTeamContainer.SetActive(false);
            goHeroContainer.SetActive(true);
            goButtonGo.SetActive(false);
        }
        else
        {
            goPanelSliderFormTeam.SetActive(false);
            goPanelHint.SetActive(false);
            goSliderFormTeam.SetActive(false);
            goButtonFormTeam.SetActive(false);
            goTeamContainer.SetActive(true);
            goHeroContainer.SetActive(true);
            goButtonGo.SetActive(true);
            // The Go button is tinted disabled while any slot is empty; Go itself also refuses in
            // that case.
            if (listHeroInTeam.IndexOf(null)!=-1)
            {
                goButtonGo.GetComponent<Image>().color = colorGoDisable;
            }
            else
            {
                goButtonGo.GetComponent<Image>().color = colorGoEnable;
            }
        }

        // The fame bar is shown only for kaihuang teams, but its values and text are refreshed
        // every frame regardless.
        goPanelSliderRenqi.SetActive(teamType == TeamType.kaihuang);
        goSliderRenqi.GetComponent<ActiveSliderControler>().InitValue(GameData.main.fame, 0, GameHelper.GetFameMax());
        goTextFame.GetComponent<Text>().text = "人气(" + Util.FormatPercent(GameData.main.fame / GameHelper.GetFameMax()) + ")";

        // Slot controls are rebound every frame. The limit of 4 matches the size of
        // listHeroInTeam, and the childCount check covers a container with fewer children.
        for (int i = 0; i < 4 && i < goTeamContainer.transform.childCount; i++)
        {
            var ctrl = goTeamContainer.transform.GetChild(i).GetComponent<HeroImageCtrl>();
            ctrl.hero = listHeroInTeam[i];
            ctrl.cb = this;
            ctrl.bHighlight = i == selectIndex;
        }

        // texts
        var strWay = "";
        switch (teamType)
        {
            case TeamType.biandang:
                strWay = "便当";
                break;
            case TeamType.kaihuang:
                strWay = "开荒";
                break;
            case TeamType.saodang:
                strWay = "扫荡";
                break;
        }
        // Stage 9999 gets a fixed title and description, plus the best floor when stageInfinite is
        // not -1, shown as stored value + 1. Other stages use the stage data, with the floor count
        // being subStages + 1.
        if (stageId == 9999)
        {
            goTextTeamName.GetComponent<Text>().text = "混沌枢纽冒险";
            goTextStageDesc.GetComponent<Text>().text = "无尽的探索";
            if (GameData.main.stageInfinite != -1)
            {
                goTextStageDesc.GetComponent<Text>().text = "无尽的探索\n历史最高" + (GameData.main.stageInfinite + 1) + "层";
            }
        }
        else
        {
            goTextTeamName.GetComponent<Text>().text = "\"" + stageData.name + "\"" + strWay + "小队";
            goTextStageDesc.GetComponent<Text>().text = stageData.desc + "\n地下城共" + (stageData.subStages.Count + 1) + "层";
        }

        // 更新容器
        if (listHeros.Count != goHeroContainer.transform.childCount)
        {
            // When the list has shrunk, every card is destroyed and rebuilt, so afterwards cards
            // are only ever appended until the counts match.
            if (listHeros.Count < goHeroContainer.transform.childCount)
            {
                Util.ClearTransformChildren(goHeroContainer);
            }
            while (listHeros.Count != goHeroContainer.transform.childCount)
            {
                Instantiate(prefabHeroDetail, goHeroContainer.transform);
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(goHeroContainer.GetComponent<RectTransform>());
        }
        for (int i = 0; i < listHeros.Count; i++)
        {
            var ctrl = goHeroContainer.transform.GetChild(i).GetComponent<HeroInfoCtrl>();
            // SetHero runs only when the card's hero differs, so cards that already show the right
            // hero are not reset every frame.
            if (ctrl.hero != listHeros[i])
            {
                ctrl.SetHero(listHeros[i]);
            }
            ctrl.cb = this;
            if (listHeroInTeam.IndexOf(listHeros[i]) != -1)
            {
                ctrl.bSelected = true;
            }
            else
            {
                ctrl.bSelected = false;
            }
        }
    }

    // UI Event
    public void FormTeam()
    {
        // Only works from state 0. It pays the fee, then configures the slider, pre-generates
        // heroes and arms the first arrival timer before recruiting runs in Update.
        if (state != 0)
        {
            return;
        }
        if (GameData.main.money < GameHelper.GetFormTeamCost(stageId,teamType))
        {
            DialogAlert.main.Show("钱不够", null);
        }
        else
        {
            GameData.main.money -= GameHelper.GetFormTeamCost(stageId, teamType);
            decCost = true;
            state = 1;
            // 初始化时间条
            var slider = goSliderFormTeam.GetComponent<ActiveSliderControler>();
            // Recruiting duration in seconds: 40 for kaihuang, 20 for biandang, 10 for saodang.
            var tick = 40.0f;
            if (teamType == TeamType.biandang)
            {
                tick = 20;
            }
            if (teamType == TeamType.saodang)
            {
                tick = 10;
            }
            slider.InitValue(0, 0, tick);
            listGen = GameHelper.GenHeros(stageId, teamType);
            arrivalCountdown = Random.Range(GameHelper.GetFormTeamTimeSpanMin(), GameHelper.GetFormTeamTimeSpanMax());
            if (teamType == TeamType.biandang)
            {
                arrivalCountdown /= 2;
            }
            if (teamType == TeamType.saodang)
            {
                arrivalCountdown /= 4;
            }
            SoundHelper.PlayAudio("shubiaodianji");

            // Saves right after paying so the deducted fee persists.
            GameData.Save();
        }
    }
    public void StopCallMember()
    {
        // Ends recruiting early; the candidates that have already arrived remain for selection.
        if (state == 1)
        {
            state = 2;
        }
        SoundHelper.PlayAudio("shubiaodianji");
    }

    public void ShowGuide()
    {
        DialogGuide.main.Show(new List<string>() {
            "guide/guide1_1","guide/guide1_3","guide/guide_shuxing", "guide/guide1_2",  "guide/guide1_4", "guide/guide1_5", "guide/guide1_6"
        });
    }

    public void Show(int stageId, TeamType teamType, IDialogFormTeamHandler cb=null)
    {
        // Resets all per-session state. The four nulls are needed because Update and the click
        // handlers index listHeroInTeam[0..3] directly.
        this.cb = cb;
        refreshTimes = 0;
        // init
        this.teamType = teamType;
        this.stageId = stageId;
        state = 0;
        selectIndex = 0;

        decCost = false;

        listGen.Clear();
        listHeros.Clear();
        listHeroInTeam.Clear();
        for (int i = 0; i < 4; i++)
        {
            listHeroInTeam.Add(null);
        }

        Show(true);
        // The guide is shown automatically only on the first visit, tracked by a saved flag.
        if (GameData.GetFlag("guide_formteam") != 1)
        {
            GameData.SetFlag("guide_formteam", 1);
            ShowGuide();
        }
        // The stage selection dialog is hidden here and reactivated by Hide1.
        DialogSelectStage.main.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closing path back to stage selection. Unlike Hide, it reactivates DialogSelectStage before
    /// clearing the cards.
    /// </summary>
    public void Hide1()
    {
        DialogSelectStage.main.gameObject.SetActive(true);
        Util.ClearTransformChildren(goHeroContainer);
        base.Hide();
    }

    public override void Hide()
    {
        base.Hide();
        Util.ClearTransformChildren(goHeroContainer);
    }

    public void AskHide()
    {
        // The team is only dissolved after confirmation, in OnYes with "callHide".
        DialogConfirm.main.Show("正在组建的队伍将解散，确认返回么？", this, "callHide");
    }

    void DialogConfirm.IDialogConfirmYesHandler.OnYes(string callId)
    {
        if (callId == "callHide")
        {
            // Every candidate card drops its changed equipment before the dialog closes.
            for (int i = 0; i < goHeroContainer.transform.childCount; i++)
            {
                goHeroContainer.transform.GetChild(i).GetComponent<HeroInfoCtrl>().RemoveChangedEquipments();
            }
            Hide1();
            // The refund applies only to stage 9999 and only if the fee was paid in this session;
            // it is half of the cost as GetFormTeamCost reports it now.
            if (stageId == 9999 && decCost)
            {
                // refund half
                var refund = GameHelper.GetFormTeamCost(stageId, teamType) / 2;
                GameData.main.money += refund;
                DialogAlert.main.Show("返还了" + Util.FormatNumber(refund) + "招募费",null);
            }
        }
        if (callId == "refresh")
        {
            var cost = GameHelper.GetFormTeamRefreshCost(stageId, refreshTimes);
            // On insufficient money it returns before refreshTimes++, so the next attempt quotes
            // the same price.
            if (GameData.main.money < cost)
            {
                DialogAlert.main.Show("没有足够的金钱", null);
                return;
            }
            GameData.main.money -= cost;
            refreshTimes++;

            goHeroContainer.transform.GetChild(replaceIndex).GetComponent<HeroInfoCtrl>().RemoveChangedEquipments();
            var hero = listHeros[replaceIndex];
            // The replaced hero is first removed from any team slot so that the team never keeps a
            // hero who is no longer listed.
            if (listHeroInTeam.IndexOf(hero) != -1)
            {
                listHeroInTeam[listHeroInTeam.IndexOf(hero)] = null;
            }
            listHeros[replaceIndex] = GameHelper.GenRandomHero(stageId, teamType);
        }
        if (callId == "confirm_go")
        {
            DoGo();
        }
        // Runs after every answer except a failed refresh, which returns early.
        refreshCnt = 4;
    }

    void HeroInfoCtrl.IHeroInfoCtrlHandler.OnClick(int index)
    {
        // Team picking only works once recruiting is over (state 2). Clicking the hero already in
        // the selected slot empties that slot. Clicking a hero in another slot swaps it with the
        // selected slot's occupant, which may be null. Otherwise the hero fills the selected slot.
        if (state != 2)
        {
            return;
        }
        var hero = listHeros[index];

        if (listHeroInTeam[selectIndex] == hero)
        {
            listHeroInTeam[selectIndex] = null;
            return;
        }

        if (listHeroInTeam.IndexOf(hero) != -1)
        {
            // 交换
            listHeroInTeam[listHeroInTeam.IndexOf(hero)] = listHeroInTeam[selectIndex];
            listHeroInTeam[selectIndex] = hero;
            return;
        }
        // 不然就加入
        listHeroInTeam[selectIndex] = hero;

        // 改变选中
        for (int i = 0; i < 4; i++)
        {
            if (listHeroInTeam[(selectIndex + i) % 4] == null)
            {
                selectIndex = (selectIndex + i) % 4;
                return;
            }
        }
    }

    void HeroInfoCtrl.IHeroInfoCtrlHandler.OnRefresh(int index)
    {
        // The displayed price uses the current refreshTimes, and OnYes recomputes it with the same
        // count.
        replaceIndex = index;
        DialogConfirm.main.Show("替换冒险者需要花费" + GameHelper.GetFormTeamRefreshCost(stageId,refreshTimes) + "金币", this, "refresh");
    }

    void HeroImageCtrl.IHeroImageCtrlHandler.OnClick(int index)
    {
        // The first click on a slot selects it; a second click on the already selected slot
        // empties it. This works in every state.
        if (selectIndex != index)
        {
            selectIndex = index;
        }
        else
        {
            // remove
            listHeroInTeam[index] = null;
        }

        SoundHelper.PlayAudio("shubiaodianji");
    }

    public void Go()
    {
        // Returns without feedback while any slot is empty; the button tint already signals this.
        if (listHeroInTeam.IndexOf(null)!=-1)
        {
            return;
        }
        bool hasUnequip = false;
        foreach (var hero in listHeroInTeam)
        {
            if (hero.listEquipments.IndexOf("") != -1)
            {
                hasUnequip = true;
                break;
            }
        }
        if (hasUnequip)
        {
            // The "confirm_go" answer comes back through OnYes, which then calls DoGo.
            DialogConfirm.main.Show("发现没穿全装备的冒险者 仍然要出发么?", this, "confirm_go");
            return;
        }
        DoGo();
    }
    void DoGo()
    {
        // remove 
        for(int i = 0; i < goHeroContainer.transform.childCount; i++)
        {
            var ctrl = goHeroContainer.transform.GetChild(i).GetComponent<HeroInfoCtrl>();
            if (!ctrl.bSelected)
            {
                ctrl.RemoveChangedEquipments();
            }
        }

        // SceneTransfer receives the slot list itself, not a copy.
        SceneTransfer.listHerosInTeam = listHeroInTeam;
        SceneTransfer.stageId = stageId;
        // The fame cost is 25, doubled to 50 from stage 30, and capped at current fame. Example:
        // fame 30 on stage 35 gives min(50, 30) = 30. Saodang teams lose no fame.
        var fameDelte = 25.0f;
        if (stageId >= 30)
        {
            fameDelte *= 2;
        }
        fameDelte = Mathf.Min(fameDelte, GameData.main.fame);
        if (teamType != TeamType.saodang)
        {
            GameHelper.ChangeFame(-fameDelte);
            SceneTransfer.fameChange = fameDelte;
        }
        if (teamType != TeamType.saodang)
        {
            SceneManager.LoadScene("BattleScene");
        }
        else
        {
            Hide1();
            if (cb != null)
            {
                cb.OnFormSaodangTeam();
            }
        }
        SoundHelper.PlayAudio("shubiaodianji");
        GameData.Save();
    }

    public override void SetUI()
    {
        base.SetUI();

        var tip1 = GameHelper.GetTips();
        var tip2 = "";
        // Draws tips until the second differs from the first.
        do
        {
            tip2 = GameHelper.GetTips();
        } while (tip1 == tip2);

        // For stage 9999 the first tip is replaced by a fixed hint.
        if (stageId == 9999)
        {
            tip1 = "回城卷轴可以避免人气损失哦";
        }

        goTips.GetComponent<Text>().text = "*" + tip1 + "*" + "\n" + "*" + tip2 + "*";
    }

    /// <summary>
    /// Expands the detail on every candidate card and schedules a relayout.
    /// </summary>
    public void Zhan()
    {
        for (int i = 0; i < goHeroContainer.transform.childCount; i++)
        {
            goHeroContainer.transform.GetChild(i).GetComponent<HeroInfoCtrl>().hideDetail = false;
        }
        refreshCnt = 4;
    }
    /// <summary>
    /// Collapses the detail on every candidate card and schedules a relayout.
    /// </summary>
    public void He()
    {
        for (int i = 0; i < goHeroContainer.transform.childCount; i++)
        {
            goHeroContainer.transform.GetChild(i).GetComponent<HeroInfoCtrl>().hideDetail = true;
        }
        refreshCnt = 4;
    }
    /// <summary>
    /// Moves the picked candidates to the top in both the hierarchy and listHeros, keeping index i
    /// aligned with child i. Children are visited in order and each is moved to the front, so the
    /// picked heroes end up in the reverse of their previous order.
    /// </summary>
    public void Pai()
    {
        for (int i = 0; i < goHeroContainer.transform.childCount; i++)
        {
            var ctrl = goHeroContainer.transform.GetChild(i).GetComponent<HeroInfoCtrl>();
            if (!ctrl.bSelected)
            {
                continue;
            }
            ctrl.transform.SetAsFirstSibling();
            var hero = ctrl.hero;
            listHeros.Remove(hero);
            listHeros.Insert(0, hero);
        }
        refreshCnt = 4;
        StartCoroutine(ScrollTop());
    }
    /// <summary>
    /// Waits two frames so the layout can settle, then scrolls the ScrollRect three levels above
    /// the container to the top.
    /// </summary>
    IEnumerator ScrollTop()
    {
        yield return null;
        yield return null;
        goHeroContainer.transform.parent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        yield return null;
    }
    /// <summary>
    /// Same as ScrollTop, but scrolls to the bottom, where newly arrived candidates appear.
    /// </summary>
    IEnumerator ScrollBottom()
    {
        yield return null;
        yield return null;
        goHeroContainer.transform.parent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        yield return null;
    }
}

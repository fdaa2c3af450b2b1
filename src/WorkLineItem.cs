/*
 * Drives one work-line card in the UI, where a work line invents equipment, produces it or
 * upgrades itself. Every frame Update reads the bound WorkLine, turns it into a status key, and
 * shows, hides, colours and fills each child object for that key. Clicks, buttons and dialog
 * callbacks read the same status field to pick an action. Those actions either start a job, which
 * sets startTime, totalTime and reduceTime, or reset it by setting startTime back to -1. After
 * each change they call GameData.Save. Once a job's left time runs out, the player's click
 * collects the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WorkLineItem : MonoBehaviour, IPointerClickHandler, DialogUpgradeConfirm.IDialogUpgradeConfirmYesHandler, DialogConfirm.IDialogConfirmYesHandler, DialogSelectEquipmentDetail.IDialogSelectEquipmentDetailHandler, DialogSpeedUp.IDialogSpeedUpHandler {
    /// <summary>
    /// The data this card shows and edits. Every handler writes to it in place, and Update does
    /// nothing while it is null.
    /// </summary>
    public WorkLine workLine;
    /// <summary>
    /// Frame sprites indexed by rarity minus one, so an item of rare 1 uses element 0 and the array
    /// needs at least as many entries as the highest rare value.
    /// </summary>
    public Sprite[] spriteRares;
    public GameObject goImageBase;
    public GameObject goImageRare;
    public GameObject goImage;
    public GameObject goTextStatus;
    public GameObject goTextWorkContent;
    public GameObject goLevel;
    public GameObject goTextFinish;
    public GameObject goSlider;
    public GameObject goTime;
    public GameObject buttonSpeedUp;
    public GameObject buttonCancel;
    public GameObject buttonUpgrade;
    public GameObject buttonStart;
    public GameObject goTextUpgradeMoney;
    public GameObject goTextUpgradeTime;
    /// <summary>
    /// Card background tints, one for each status group; Update writes them to this object's own
    /// Image.
    /// </summary>
    public Color colorInventIdle;
    public Color colorProduceIdle;
    public Color colorInventing;
    public Color colorProducing;
    public Color colorUpgrading;
    public Color colorInventFinish;
    public Color colorUpgradeFinish;
    public Color colorProduceFinish;
    /// <summary>
    /// Progress slider tints. The SpeedUp variants are used once reduceTime is above zero, so a
    /// sped-up job looks different from a normal one.
    /// </summary>
    public Color colorSliderInventing;
    public Color colorSliderProducing;
    public Color colorSliderUpgrading;
    public Color colorSliderInventSpeedUp;
    public Color colorSliderProduceSpeedUp;
    public Color colorSliderUpgradeSpeedUp;
    /// <summary>
    /// Enable and Disable pairs only tint the button's Image; they do not stop clicks, so Upgrade
    /// and StartWorkLine make their own checks.
    /// </summary>
    public Color colorUpgradeButtonEnable;
    public Color colorUpgradeButtonDisable;
    public Color colorSpeedUpButtonEnable;
    public Color colorSpeedUpButtonDisable;
    public Color colorStartButtonEnable;
    public Color colorStartButtonDisable;
    /// <summary>
    /// Badge shown only when the selected equipment counts as a quest item.
    /// </summary>
    public GameObject goQuestMark;

    /// <summary>
    /// Status key decided by Update and read by every click handler, so handlers act on the state
    /// from the last frame. It starts empty, and only that first empty value triggers the error
    /// path in Update.
    /// </summary>
    private string status = "";

    /// <summary>
    /// Runs one refresh as soon as the component starts, so the card shows its real state instead
    /// of whatever the prefab holds.
    /// </summary>
    void Start() {
        Update();
    }
	
	// Update is called once per frame
	void Update () {
        // An unbound card keeps its prefab appearance and its status stays unchanged.
        if (workLine == null) {
            return;
        }

        // Each child is made active first and each status case then turns off what it doesn't
        // need. The quest badge starts hidden and is shown only when the check below passes.
        goImageBase.SetActive(true);
        goTextStatus.SetActive(true);
        goTextWorkContent.SetActive(true);
        goLevel.SetActive(true);
        goTextFinish.SetActive(true);
        goSlider.SetActive(true);
        goTime.SetActive(true);
        buttonSpeedUp.SetActive(true);
        buttonCancel.SetActive(true);
        buttonUpgrade.SetActive(true);
        goTextUpgradeMoney.SetActive(true);
        goTextUpgradeTime.SetActive(true);
        buttonStart.SetActive(true);
        goQuestMark.SetActive(false);
        if (!string.IsNullOrEmpty(workLine.equitmentId) && GameHelper.IsQuestItem(workLine.equitmentId, false)) {
            goQuestMark.SetActive(true);
        }

        // A negative startTime means no job is running. Cancel and Finish use -1 for this, so the
        // key then depends only on the line type and on whether equipment has been chosen.
        if (workLine.startTime < 0) {
            if (workLine.workLineType == WorkLine.WorkLineType.invent) {
                if (string.IsNullOrEmpty(workLine.equitmentId)) {
                    status = "idle_invent";
                }
                else {
                    status = "idle_selected_invent";
                }
            }
            else if (workLine.workLineType == WorkLine.WorkLineType.produce) {
                if (string.IsNullOrEmpty(workLine.equitmentId)) {
                    status = "idle_produce";
                }
                else {
                    status = "idle_selected_produce";
                }
            }
        }
        else {
            // With a job running, GetLeftTime decides between the running and finished keys, and
            // bUpgrading takes priority over the line type. If the type is neither invent nor
            // produce, no branch sets status and it keeps last frame's value.
            if (workLine.GetLeftTime() > 0) {
                if (workLine.bUpgrading) {
                    status = "upgrading";
                }
                else if (workLine.workLineType == WorkLine.WorkLineType.invent) {
                    status = "inventing";
                }
                else if (workLine.workLineType == WorkLine.WorkLineType.produce) {
                    status = "producing";
                }
            }
            else {
                if (workLine.bUpgrading) {
                    status = "upgrade_finish";
                }
                else if (workLine.workLineType == WorkLine.WorkLineType.invent) {
                    status = "invent_finish";
                }
                else if (workLine.workLineType == WorkLine.WorkLineType.produce) {
                    status = "produce_finish";
                }
            }
        }

        // This guard only triggers while status still holds its initial empty value.
        if (string.IsNullOrEmpty(status)) {
            Debug.LogError("error : cannot decide status");
            return;
        }

        // Both item images are reset to white so the grey tint set by the empty idle cases doesn't
        // stay on when the card changes state.
        goImageRare.GetComponent<Image>().color = Color.white;
        goImage.GetComponent<Image>().color = Color.white;

        switch (status) {
            // Empty invent line: a greyed placeholder icon and a status text, with every button
            // hidden. The player picks equipment by clicking the card.
            case "idle_invent": {
                    GetComponent<Image>().color = colorInventIdle;

                    goImageBase.SetActive(true);
                    goImageRare.GetComponent<Image>().sprite = SpriteHelper.GetSprite("quest2");
                    goImageRare.GetComponent<Image>().color = Color.gray;
                    goImage.GetComponent<Image>().sprite = null;
                    goImage.GetComponent<Image>().color = Color.gray;

                    goTextStatus.SetActive(true);
                    goTextStatus.GetComponent<Text>().text = "空闲中";
                    goTextWorkContent.SetActive(false);
                    goLevel.SetActive(false);
                    goTextFinish.SetActive(false);
                    goSlider.SetActive(false);
                    goTime.SetActive(false);
                    buttonSpeedUp.SetActive(false);
                    buttonCancel.SetActive(false);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(false);
                }
                break;
            // Empty produce line: shows the line's maximum cycle time for its level and the level,
            // plus the upgrade controls.
            case "idle_produce": {
                    GetComponent<Image>().color = colorProduceIdle;

                    goImageBase.SetActive(true);
                    goImageRare.GetComponent<Image>().sprite = SpriteHelper.GetSprite("quest2");
                    goImageRare.GetComponent<Image>().color = Color.gray;
                    goImage.GetComponent<Image>().sprite = null;
                    goImage.GetComponent<Image>().color = Color.gray;

                    goTextStatus.SetActive(true);
                    goTextStatus.GetComponent<Text>().text = "空闲中";
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = Util.Time2String(GameHelper.GetWorkLineMaxTime(workLine.level));
                    goLevel.SetActive(true);
                    goLevel.GetComponent<Text>().text = "Lv." + workLine.level;
                    goTextFinish.SetActive(false);
                    goSlider.SetActive(false);
                    goTime.SetActive(false);
                    buttonSpeedUp.SetActive(false);
                    buttonCancel.SetActive(false);
                    buttonUpgrade.SetActive(true);

                    // At or above the store type's maximum level the upgrade button is hidden, and
                    // the cost and time texts below are still filled in.
                    if (workLine.level >= GameHelper.GetWorkLineMaxLevel(workLine.storeType)) {
                        buttonUpgrade.SetActive(false);
                    }

                    // 升级按钮置灰
                    buttonUpgrade.GetComponent<Image>().color = (GameData.main.money >= GameHelper.GetWorkLineUpgradeCost(workLine)) ? colorUpgradeButtonEnable : colorUpgradeButtonDisable;
                    // The cost is shown even when the player can't pay; only the button tint above
                    // tells the two cases apart.
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeMoney.GetComponent<Text>().text = Util.FormatNumber(GameHelper.GetWorkLineUpgradeCost(workLine));
                    goTextUpgradeTime.SetActive(true);
                    goTextUpgradeTime.GetComponent<Text>().text = Util.Time2String(GameHelper.GetWorkLineUpgradeTime(workLine));

                    buttonStart.SetActive(false);
                }
                break;

            // Equipment chosen but the invent job not started. The card shows the item, its invent
            // time, and Cancel and Start buttons. Start is tinted by CheckInvent, and
            // StartWorkLine repeats the same check.
            case "idle_selected_invent": {
                    GetComponent<Image>().color = colorInventIdle;

                    EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(workLine.equitmentId);

                    goImageBase.SetActive(true);
                    // rare is 1-based, so rare 3 uses spriteRares[2]. An id that GetEquipmentData
                    // cannot resolve makes the data member accesses here fail.
                    goImageRare.GetComponent<Image>().sprite = spriteRares[data.rare - 1];
                    goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(data.spriteId);

                    goTextStatus.SetActive(true);
                    goTextStatus.GetComponent<Text>().text = "空闲";
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = data.name;
                    goLevel.SetActive(true);
                    goLevel.GetComponent<Text>().text = "Lv." + workLine.level;
                    goTextFinish.SetActive(false);
                    goSlider.SetActive(false);
                    goTime.SetActive(true);
                    goTime.GetComponent<Text>().text = Util.Time2String(GameHelper.GetEquipmentInventTime(data.id));
                    buttonSpeedUp.SetActive(false);
                    buttonCancel.SetActive(true);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(true);

                    if (GameHelper.CheckInvent(workLine.equitmentId)) {
                        buttonStart.GetComponent<Image>().color = colorStartButtonEnable;
                    }
                    else {
                        buttonStart.GetComponent<Image>().color = colorStartButtonDisable;
                    }
                }
                break;
            // Same layout as the selected invent case, but the content text includes the quantity,
            // and both the time and the start check scale with workLine.num.
            case "idle_selected_produce": {
                    GetComponent<Image>().color = colorProduceIdle;

                    EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(workLine.equitmentId);

                    goImageBase.SetActive(true);
                    goImageRare.GetComponent<Image>().sprite = spriteRares[data.rare - 1];
                    goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(data.spriteId);

                    goTextStatus.SetActive(true);
                    goTextStatus.GetComponent<Text>().text = "空闲";
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = data.name + "x" + workLine.num;
                    goLevel.SetActive(true);
                    goLevel.GetComponent<Text>().text = "Lv." + workLine.level;
                    goTextFinish.SetActive(false);
                    goSlider.SetActive(false);
                    goTime.SetActive(true);
                    goTime.GetComponent<Text>().text = Util.Time2String(GameHelper.GetProduceTime(data.id, workLine.num));
                    buttonSpeedUp.SetActive(false);
                    buttonCancel.SetActive(true);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(true);

                    if (GameHelper.CheckProduce(workLine.equitmentId, workLine.num)) {
                        buttonStart.GetComponent<Image>().color = colorStartButtonEnable;
                    }
                    else {
                        buttonStart.GetComponent<Image>().color = colorStartButtonDisable;
                    }
                }
                break;
            // Upgrade in progress: no item image, a level range such as Lv.2 - Lv.3, a progress
            // slider and the remaining time.
            case "upgrading": {
                    GetComponent<Image>().color = colorUpgrading;

                    goImageBase.SetActive(false);
                    goImageRare.GetComponent<Image>().sprite = null;
                    goImage.GetComponent<Image>().sprite = null;

                    goTextStatus.SetActive(true);
                    goTextStatus.GetComponent<Text>().text = "升级中";
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = string.Format("Lv.{0} - Lv.{1}", workLine.level, workLine.level + 1);
                    goLevel.SetActive(false);
                    goTextFinish.SetActive(false);

                    goSlider.SetActive(true);
                    ActiveSliderControler sliderControler = goSlider.GetComponent<ActiveSliderControler>();
                    // 加速中修改颜色
                    if (workLine.reduceTime > 0) {
                        // Border and block share one colour, and the space colour below is that
                        // colour with every channel halved, alpha included. For example, (1, 0.6,
                        // 0, 1) gives (0.5, 0.3, 0, 0.5).
                        sliderControler.borderColor = sliderControler.blockColor = colorSliderUpgradeSpeedUp;
                    }
                    else {
                        sliderControler.borderColor = sliderControler.blockColor = colorSliderUpgrading;
                    }
                    sliderControler.spaceColor = sliderControler.blockColor / 2;
                    // The slider runs from startTime to the adjusted end, startTime + totalTime -
                    // reduceTime, against the current game time. For example, start 100, total 60
                    // and reduce 20 give an end at 140.
                    sliderControler.InitValue(GameData.main.time, workLine.startTime, workLine.startTime + workLine.totalTime - workLine.reduceTime);

                    goTime.SetActive(true);
                    goTime.GetComponent<Text>().text = Util.Time2String(workLine.GetLeftTime());
                    // Speed-up is offered once per job. As soon as reduceTime is positive the
                    // button is hidden, since OnSpeedUp replaces reduceTime rather than adding to
                    // it.
                    buttonSpeedUp.SetActive(true);
                    // 加速中隐藏加速按钮
                    if (workLine.reduceTime > 0) {
                        buttonSpeedUp.SetActive(false);
                    }
                    buttonCancel.SetActive(true);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(false);
                }
                break;
            // Inventing: mirrors the upgrading layout, but with the equipment's image and name and
            // the invent slider colours.
            case "inventing": {
                    GetComponent<Image>().color = colorInventing;

                    EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(workLine.equitmentId);

                    goImageBase.SetActive(true);
                    goImageRare.GetComponent<Image>().sprite = spriteRares[data.rare - 1];
                    goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(data.spriteId);

                    goTextStatus.SetActive(true);
                    goTextStatus.GetComponent<Text>().text = "研究中";
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = data.name;
                    goLevel.SetActive(false);
                    goTextFinish.SetActive(false);
    
                    goSlider.SetActive(true);
                    ActiveSliderControler sliderControler = goSlider.GetComponent<ActiveSliderControler>();
                    // 加速中修改颜色
                    if (workLine.reduceTime > 0) {
                        sliderControler.borderColor = sliderControler.blockColor = colorSliderInventSpeedUp;
                    }
                    else {
                        sliderControler.borderColor = sliderControler.blockColor = colorSliderInventing;
                    }
                    sliderControler.spaceColor = sliderControler.blockColor / 2;

                    sliderControler.InitValue(GameData.main.time, workLine.startTime, workLine.startTime + workLine.totalTime - workLine.reduceTime);

                    goTime.SetActive(true);
                    goTime.GetComponent<Text>().text = Util.Time2String(workLine.GetLeftTime());
                    buttonSpeedUp.SetActive(true);
                    // 加速中隐藏加速按钮
                    if (workLine.reduceTime > 0) {
                        buttonSpeedUp.SetActive(false);
                    }
                    buttonCancel.SetActive(true);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(false);
                }
                break;
            // Producing: like inventing, but it also shows the quantity and the line level, and
            // uses the produce slider colours.
            case "producing": {
                    GetComponent<Image>().color = colorProducing;

                    EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(workLine.equitmentId);

                    goImageBase.SetActive(true);
                    goImageRare.GetComponent<Image>().sprite = spriteRares[data.rare - 1];
                    goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(data.spriteId);

                    goTextStatus.SetActive(true);
                    goTextStatus.GetComponent<Text>().text = "生产中";
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = data.name + " x " + workLine.num;
                    goLevel.SetActive(true);
                    goLevel.GetComponent<Text>().text = "Lv." + workLine.level;
                    goTextFinish.SetActive(false);
    
                    goSlider.SetActive(true);
                    ActiveSliderControler sliderControler = goSlider.GetComponent<ActiveSliderControler>();
                    // 加速中修改颜色
                    if (workLine.reduceTime > 0) {
                        sliderControler.borderColor = sliderControler.blockColor = colorSliderProduceSpeedUp;
                    }
                    else {
                        sliderControler.borderColor = sliderControler.blockColor = colorSliderProducing;
                    }
                    sliderControler.spaceColor = sliderControler.blockColor / 2;
                    sliderControler.InitValue(GameData.main.time, workLine.startTime, workLine.startTime + workLine.totalTime - workLine.reduceTime);

                    goTime.SetActive(true);
                    goTime.GetComponent<Text>().text = Util.Time2String(workLine.GetLeftTime());
                    buttonSpeedUp.SetActive(true);
                    // 加速中隐藏加速按钮
                    if (workLine.reduceTime > 0) {
                        buttonSpeedUp.SetActive(false);
                    }
                    buttonCancel.SetActive(true);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(false);
                }
                break;
            // Upgrade time has run out. Only the level range and the finished text remain, and a
            // card click goes to Finish, which applies the level increase.
            case "upgrade_finish": {
                    GetComponent<Image>().color = colorUpgradeFinish;

                    goImageBase.SetActive(false);
                    goImageRare.GetComponent<Image>().sprite = null;
                    goImage.GetComponent<Image>().sprite = null;

                    goTextStatus.SetActive(false);
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = string.Format("Lv.{0} - Lv.{1}", workLine.level, workLine.level + 1);
                    goLevel.SetActive(false);
                    goTextFinish.SetActive(true);
                    goTextFinish.GetComponent<Text>().text = "升级完成";
                    goSlider.SetActive(false);
                    goTime.SetActive(false);
                    buttonSpeedUp.SetActive(false);
                    buttonCancel.SetActive(false);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(false);
                }
                break;
            // Invent time has run out. The item stays visible with the finished text until the
            // player clicks to collect.
            case "invent_finish": {
                    GetComponent<Image>().color = colorInventFinish;

                    EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(workLine.equitmentId);

                    goImageBase.SetActive(true);
                    goImageRare.GetComponent<Image>().sprite = spriteRares[data.rare - 1];
                    goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(data.spriteId);

                    goTextStatus.SetActive(false);
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = data.name;
                    goLevel.SetActive(false);
                    goTextFinish.SetActive(true);
                    goTextFinish.GetComponent<Text>().text = "研究完成";
                    goSlider.SetActive(false);
                    goTime.SetActive(false);
                    buttonSpeedUp.SetActive(false);
                    buttonCancel.SetActive(false);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(false);
                }
                break;
            // Produce time has run out. Item, quantity and level stay visible with the finished
            // text until a click calls Finish.
            case "produce_finish": {
                    GetComponent<Image>().color = colorProduceFinish;

                    EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(workLine.equitmentId);

                    goImageBase.SetActive(true);
                    goImageRare.GetComponent<Image>().sprite = spriteRares[data.rare - 1];
                    goImage.GetComponent<Image>().sprite = SpriteHelper.GetSprite(data.spriteId);

                    goTextStatus.SetActive(false);
                    goTextWorkContent.SetActive(true);
                    goTextWorkContent.GetComponent<Text>().text = data.name + " x " + workLine.num;
                    goLevel.SetActive(true);
                    goLevel.GetComponent<Text>().text = "Lv." + workLine.level;
                    goTextFinish.SetActive(true);
                    goTextFinish.GetComponent<Text>().text = "生产完成";
                    goSlider.SetActive(false);
                    goTime.SetActive(false);
                    buttonSpeedUp.SetActive(false);
                    buttonCancel.SetActive(false);
                    buttonUpgrade.SetActive(false);
                    goTextUpgradeMoney.SetActive(true);
                    goTextUpgradeTime.SetActive(true);
                    buttonStart.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Returns silently when money is short, matching the grey tint. Money is taken only later, in
    /// the dialog's OnYes handler, so opening the dialog changes nothing.
    /// </summary>
    public void Upgrade() {
        if (GameData.main.money < GameHelper.GetWorkLineUpgradeCost(workLine)) {
            return;
        }
    
        // Passes the stats at the current level and at the next level side by side. The call id
        // upgradeWorkline routes the confirmation back to the DialogUpgradeConfirm OnYes
        // implementation below.
        DialogUpgradeConfirm.main.Show(
            workLine.level, 
            GameHelper.GetWorkLineUpgradeCost(workLine),
            new List<string>() { "最大周期", "最大流程" }, 
            new List<string>() { Util.Time2String(GameHelper.GetWorkLineMaxTime(workLine.level)), GameHelper.GetWorkLineMaxJobNum(workLine.level).ToString() },
            new List<string>() { Util.Time2String(GameHelper.GetWorkLineMaxTime(workLine.level + 1)), GameHelper.GetWorkLineMaxJobNum(workLine.level + 1).ToString() },
            this, "upgradeWorkline", null);
    }

    /// <summary>
    /// Opens the speed-up dialog with the current left time. The chosen seconds come back through
    /// OnSpeedUp.
    /// </summary>
    public void SpeedUp() {
        DialogSpeedUp.main.Show(workLine.GetLeftTime(), "workline", this);
    }

    /// <summary>
    /// Asks for confirmation only when a running or finished job would be lost. A mere selection is
    /// cleared at once.
    /// </summary>
    public void AskCancel() {
        // 如果正在选中器材，不需要确认
        if (status == "idle_selected_invent" || status == "idle_selected_produce") {
            Cancel();
            return;
        }

        // The call id cancel_confirm is matched in the DialogConfirm OnYes handler, which then
        // calls Cancel.
        DialogConfirm.main.Show("是否要取消正在进行中的任务?", this, "cancel_confirm", null);
    }

    /// <summary>
    /// Two paths. In a selected idle state only the chosen equipment id is cleared, which turns the
    /// card back into an empty idle state. Otherwise the running job is reset, with a resource
    /// refund when it was not an upgrade.
    /// </summary>
    public void Cancel() {
        // 本来是selected的，取消的时候先将器材id置零
        if (status.IndexOf("selected", System.StringComparison.Ordinal) >= 0) {
            workLine.equitmentId = "";
        }
        else {
            // Upgrades get no refund. Invent and produce jobs get back half their resources,
            // rounded up.
            if (!workLine.bUpgrading) {
                EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(workLine.equitmentId);
                int num = workLine.num;

                if (workLine.workLineType == WorkLine.WorkLineType.invent) {
                    // Invent costs are scaled by 1, so each refund is half of one invent's cost,
                    // rounded up by the +1. For example, 5 gives (5 + 1) / 2 = 3.
                    Dictionary<string, int> refund = Util.DictMultiInt(data.dictInventRes, 1);

                    foreach (string key in data.dictInventRes.Keys) {
                        refund[key] = (refund[key] + 1) / 2;
                        // 对于失败的研发流程，如果地图被没收了，则无法返还。
                        if (key.IndexOf("图纸*") == 0) {
                            if (GameHelper.CanTakeRes(new Dictionary<string, int> { { key, 1 } })) {
                                refund[key] = 0;
                            }
                        }
                    }
                    // 返还资源
                    GameHelper.StoreRes(refund);
                }
                else {
                    // Produce costs are scaled by the job quantity before halving. For example, 3
                    // per unit times 4 units is 12, and (12 + 1) / 2 gives a refund of 6.
                    Dictionary<string, int> refund = Util.DictMultiInt(data.dictProduceRes, num);

                    foreach (string key in data.dictProduceRes.Keys) {
                        // +1来自好人卡，避免去尾误差
                        refund[key] = (refund[key] + 1) / 2;
                    }
                    // 返还资源
                    GameHelper.StoreRes(refund);
                }
            }

            // Setting startTime to -1 is what Update reads as idle. equitmentId and num are kept,
            // so the card goes back to the selected idle state for the same item.
            workLine.totalTime = 0;
            workLine.reduceTime = 0;
            workLine.bUpgrading = false;
            workLine.startTime = -1;
        }

        // Saves on both paths, so a cleared selection is stored as well.
        SoundHelper.PlayAudio("cuowu");
        GameData.Save();
    }

    /// <summary>
    /// Acts only on the three finished keys, which OnPointerClick routes here. Any other status is
    /// logged and nothing changes, but the final sound and save still run.
    /// </summary>
    public void Finish() {
        switch (status) {
            case "upgrade_finish": {
                // The dialog is given the level before it is raised, so it shows the change from
                // the old level to the new one.
                DialogUpgradeConfirm.main.ShowUpgradeFinish(
                    workLine.level, 
                    new List<string>() { "最大周期", "最大流程" }, 
                    new List<string>() { Util.Time2String(GameHelper.GetWorkLineMaxTime(workLine.level)), GameHelper.GetWorkLineMaxJobNum(workLine.level).ToString() },
                    new List<string>() { Util.Time2String(GameHelper.GetWorkLineMaxTime(workLine.level + 1)), GameHelper.GetWorkLineMaxJobNum(workLine.level + 1).ToString() });

                // The level is raised before GameData.CheckAll runs, so those checks see the new
                // level. The whole line is then cleared to its empty idle state.
                workLine.level++;
                GameData.CheckAll();
                workLine.equitmentId = "";
                workLine.num = 0;
                workLine.startTime = -1;
                workLine.totalTime = 0;
                workLine.reduceTime = 0;
                workLine.bUpgrading = false;
                SoundHelper.PlayAudio("shengchanwancheng");
            }
            break;
            case "invent_finish": {
                EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(workLine.equitmentId);

                DialogAlert.main.Show("可以制造" + data.name + "了", null, "");

                // The equipment is marked as invented, and the line is cleared so a new item can
                // be picked.
                GameHelper.MakeEquipmentInventedStatus(workLine.equitmentId);
                workLine.equitmentId = "";
                workLine.num = 0;
                workLine.startTime = -1;
                workLine.totalTime = 0;
                workLine.reduceTime = 0;
                workLine.bUpgrading = false;
                SoundHelper.PlayAudio("shengchanwancheng");
            }
            break;
            case "produce_finish": {
                // The result is computed from the line before the timing fields are reset, then
                // stored, shown and logged. equitmentId and num are left in place, so the card
                // comes back as selected produce, ready to run the same batch again.
                Dictionary<string, int> result = GameHelper.GetProduceResult(workLine);
                GameHelper.StoreEquipment(result);

                DialogGain.main.Show("生产完成", result, 0, null);
                GameHelper.AddProduceLog(result);
                SoundHelper.PlayAudio("shengchanwancheng");
                workLine.startTime = -1;
                workLine.totalTime = 0;
                workLine.reduceTime = 0;
                workLine.bUpgrading = false;
            }
            break;
            default: {
                Debug.LogError("error status:" + status);
            }
            break;
        }
        // This sound plays after whichever case ran, on top of the sound that case played.
        SoundHelper.PlayAudio("shengjiwancheng");
        GameData.Save();
    }

    /// <summary>
    /// Opens the picker for this line. The choice comes back through OnSelectedEquipment.
    /// </summary>
    public void Select() {
        DialogSelectEquipmentDetail.main.Show(workLine, this);
    }

    /// <summary>
    /// Starts the selected job only if its check passes; when the check fails the click does
    /// nothing beyond the save. The start time is taken from the game clock, which Update later
    /// compares against totalTime.
    /// </summary>
    public void StartWorkLine() {
        // 开始生产
        if (status == "idle_selected_produce") {
            if (GameHelper.CheckProduce(workLine.equitmentId, workLine.num)) {
                // Produce takes only resources, scaled by num, and no money.
                GameHelper.TakeRes(GameHelper.GetProduceRes(workLine.equitmentId, workLine.num));
                workLine.startTime = GameData.main.time;
                workLine.totalTime = GameHelper.GetProduceTime(workLine.equitmentId, workLine.num);
                workLine.reduceTime = 0;
                SoundHelper.PlayAudio("tiejiangqiaoda");
            }
        }
        // 开始研究
        else if (status == "idle_selected_invent") {
            if (GameHelper.CheckInvent(workLine.equitmentId)) {
                // Invent takes both resources and money. Cancel later refunds only the resources.
                GameHelper.TakeRes(GameHelper.GetInventRes(workLine.equitmentId));
                GameData.main.money -= GameHelper.GetInventCost(workLine.equitmentId);
                workLine.startTime = GameData.main.time;
                workLine.totalTime = GameHelper.GetInventTime(workLine.equitmentId);
                workLine.reduceTime = 0;
                SoundHelper.PlayAudio("tiejiangqiaoda");
            }
        }
        else {
            Debug.LogError("error status:" + status);
        }

        GameData.Save();
    }

    /// <summary>
    /// Clicks matter only in idle states, which open the picker, and in finished states, which
    /// collect. Clicks during a running job are ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (status.IndexOf("idle_", System.StringComparison.Ordinal) == 0) {
            Select();
        }
        else if (status.IndexOf("finish", System.StringComparison.Ordinal) >= 0) {
            Finish();
        }
    }

    // 确认升级
    void DialogUpgradeConfirm.IDialogUpgradeConfirmYesHandler.OnYes(string callId) {
        if (callId == "upgradeWorkline") {
            workLine.startTime = GameData.main.time;
            workLine.totalTime = GameHelper.GetWorkLineUpgradeTime(workLine);
            workLine.bUpgrading = true;
            GameData.main.money -= GameHelper.GetWorkLineUpgradeCost(workLine);
            SoundHelper.PlayAudio("tiejiangqiaoda");
        }
        // Saves whatever the call id, including ids that match nothing.
        GameData.Save();
    }

    // 确认取消
    void DialogConfirm.IDialogConfirmYesHandler.OnYes(string callId) {
        if (callId == "cancel_confirm") {
            Cancel();
        }
    }

    /// <summary>
    /// Stores the chosen item and quantity, which moves the card into a selected idle state on the
    /// next Update. Nothing starts until StartWorkLine is called.
    /// </summary>
    public void OnSelectedEquipment(string id, int num) {
        // 保证数量大于0
        if (num <= 0) {
            return;
        }

        workLine.equitmentId = id;
        workLine.num = num;
        GameData.Save();
    }

    /// <summary>
    /// Replaces any earlier reduction. The end time is startTime + totalTime - reduceTime, so for
    /// example 30 seconds makes a 60-second job end 30 seconds sooner. A positive value also hides
    /// the speed-up button.
    /// </summary>
    public void OnSpeedUp(int sec) {
        workLine.reduceTime = sec;
        SoundHelper.PlayAudio("shubiaodianji");
        GameData.Save();
    }
}

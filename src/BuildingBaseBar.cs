/*
 * Drives one building's UI row: each frame it copies the BuildingData into a LevelBar and an
 * UpgradeButton, and it answers that button and three dialogs through explicitly implemented
 * interfaces. Pressing upgrade when no timer is running opens DialogUpgradeConfirm with the cost
 * and per-building stat rows for the current and next level. Confirming with "confirmUpgrade"
 * calls BuildingData.Upgrade, which starts the timer. Pressing it while a timer runs calls Upgrade
 * directly, which completes the level. Cancel and speed-up go through DialogConfirm and
 * DialogSpeedUp, and most handlers save GameData afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static DialogConfirm;
using static DialogSpeedUp;
using static DialogUpgradeConfirm;
using static UpgradeButton;

/// <summary>
/// The handler interfaces are implemented explicitly, so those methods are reached only through the
/// interfaces, by the button and dialogs that are given this object.
/// </summary>
public class BuildingBaseBar : MonoBehaviour, IUpgradeButtonClickHandler, IDialogConfirmYesHandler, IDialogUpgradeConfirmYesHandler, IDialogSpeedUpHandler
{
    /// <summary>
    /// Building shown; null hides both widgets. SetData stores the reference itself, so Upgrade,
    /// Cancel and SpeedUp change that shared record.
    /// </summary>
    public BuildingData data;

    /// <summary>
    /// These widgets need LevelBar and UpgradeButton components for the GetComponent calls in
    /// Update.
    /// </summary>
    public GameObject levelBar;
    public GameObject upgradeButton;

    // Start is called before the first frame update
    void Start()
    {
        // Runs one Update so the widgets reflect data before the first frame.
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        // A null building hides both widgets and skips all button setup; the next non-null data
        // shows them again.
        if (data == null)
        {
            levelBar.SetActive(false);
            upgradeButton.SetActive(false);
            return;
        }
        else
        {
            levelBar.SetActive(true);
            upgradeButton.SetActive(true);
            // Copied every frame, so level and title follow data without any event.
            LevelBar levelBarScript = levelBar.GetComponent<LevelBar>();
            levelBarScript.level = data.level;
            levelBarScript.title = data.name;

            // Cost, time and stage come from GameHelper for the current level each frame; cb =
            // this routes the button's clicks to the handlers below.
            var ub = upgradeButton.GetComponent<UpgradeButton>();
            ub.level = data.level;
            // Upgrade controls show only below the building's max level; at max the button is
            // hidden and its other fields keep their last values.
            if(ub.level < GameHelper.GetBuildingMaxLevel(data.id))
            {
                upgradeButton.SetActive(true);
                ub.moneyNeed = GameHelper.GetBuildingUpgradeCost(data.id, data.level);
                ub.secondNeed = GameHelper.GetBuildingUpgradeTime(data.id, data.level);
                ub.stageNeed = GameHelper.GetBuildingUpgradeNeedStage(data.id, data.level);
                ub.cb = this;
                // Reset every frame, so once Cancel sets startUpgradeTime to -1 the button leaves
                // the upgrading state on the next frame.
                ub.upgrading = false;
                // Any start time of 0 or more counts as running, since -1 marks none.
                if (data.startUpgradeTime >= 0)
                {
                    ub.upgrading = true;
                    ub.startTime = data.startUpgradeTime;
                    // startTime, upgradeTime and upgradeReduce are the same three inputs that
                    // BuildingData.GetLeftTime uses.
                    ub.upgradeTime = GameHelper.GetBuildingUpgradeTime(data.id, data.level);
                    ub.upgradeReduce = data.reduceUpgradeTime;
                }
            }else
            {
                upgradeButton.SetActive(false);
            }
        }
    }


    public void SetData(BuildingData bd)
    {
        // The widgets refresh on the next Update, not here.
        data = bd;
    }

    void IUpgradeButtonClickHandler.OnUpgrade()
    {
        // The click has two meanings keyed on the timer: with none running it opens a confirm
        // dialog, and with one running it completes the level at once.
        if (data == null) return;

        // Every case passes the current level, the cost from it, a label list, and two value lists
        // for the current and next level. The value lists must follow the label order, and
        // "confirmUpgrade" is the call id that OnYes checks.
        if (data.startUpgradeTime < 0)
        {
            switch (data.id)
            {
                // Stat rows read the level from GameData.GetBuildingData with the case's own id
                // rather than from data, so they describe data only when both name the same
                // building record.
                case "juyuan":
                    // One row: GetAdvertisementSpeedUpTime at this and the next level, formatted
                    // by Util.Time2String.
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "广告加速" },
                        new List<string> { Util.Time2String(GameHelper.GetAdvertisementSpeedUpTime(GameData.GetBuildingData("juyuan").level)) },
                        new List<string> { Util.Time2String(GameHelper.GetAdvertisementSpeedUpTime(GameData.GetBuildingData("juyuan").level + 1)) },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "lvdian":
                    // Two rows: income with a "/s" suffix, and GetHeroLevelMax as text; an income
                    // of 5 shows as "5/s".
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "收入", "冒险者等级" },
                        new List<string> { GameHelper.GetLvdianEarnPerSecond(GameData.GetBuildingData("lvdian").level) + "/s", 
                            GameHelper.GetHeroLevelMax(GameData.GetBuildingData("lvdian").level).ToString() },
                        new List<string> { GameHelper.GetLvdianEarnPerSecond(GameData.GetBuildingData("lvdian").level + 1) + "/s",
                            GameHelper.GetHeroLevelMax(GameData.GetBuildingData("lvdian").level + 1).ToString() },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                // Cases from mine through food share one shape: per-second output with "/s" and a
                // storage cap, from the matching GameHelper EarnPerSecond and Max pair.
                case "mine":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "金属产量", "库存上限" },
                        new List<string> { GameHelper.GetMineEarnPerSecond(GameData.GetBuildingData("mine").level) + "/s",
                            GameHelper.GetMineMax(GameData.GetBuildingData("mine").level).ToString() },
                        new List<string> { GameHelper.GetMineEarnPerSecond(GameData.GetBuildingData("mine").level + 1) + "/s",
                            GameHelper.GetMineMax(GameData.GetBuildingData("mine").level + 1).ToString() },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                // Cloth, leather, herb and food below repeat this shape with their own pair of
                // functions; only the labels and function names differ.
                case "wood":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "木材产量", "库存上限" },
                        new List<string> { GameHelper.GetWoodEarnPerSecond(GameData.GetBuildingData("wood").level) + "/s",
                            GameHelper.GetWoodMax(GameData.GetBuildingData("wood").level).ToString() },
                        new List<string> { GameHelper.GetWoodEarnPerSecond(GameData.GetBuildingData("wood").level + 1) + "/s",
                            GameHelper.GetWoodMax(GameData.GetBuildingData("wood").level + 1).ToString() },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "cloth":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "布料产量", "库存上限" },
                        new List<string> { GameHelper.GetClothEarnPerSecond(GameData.GetBuildingData("cloth").level) + "/s",
                            GameHelper.GetClothMax(GameData.GetBuildingData("cloth").level).ToString() },
                        new List<string> { GameHelper.GetClothEarnPerSecond(GameData.GetBuildingData("cloth").level + 1) + "/s",
                            GameHelper.GetClothMax(GameData.GetBuildingData("cloth").level + 1).ToString() },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "leather":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "皮革产量", "库存上限" },
                        new List<string> { GameHelper.GetLeatherEarnPerSecond(GameData.GetBuildingData("leather").level) + "/s",
                            GameHelper.GetLeatherMax(GameData.GetBuildingData("leather").level).ToString() },
                        new List<string> { GameHelper.GetLeatherEarnPerSecond(GameData.GetBuildingData("leather").level + 1) + "/s",
                            GameHelper.GetLeatherMax(GameData.GetBuildingData("leather").level + 1).ToString() },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "herb":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "药材产量", "库存上限" },
                        new List<string> { GameHelper.GetHerbEarnPerSecond(GameData.GetBuildingData("herb").level) + "/s",
                            GameHelper.GetHerbMax(GameData.GetBuildingData("herb").level).ToString() },
                        new List<string> { GameHelper.GetHerbEarnPerSecond(GameData.GetBuildingData("herb").level + 1) + "/s",
                            GameHelper.GetHerbMax(GameData.GetBuildingData("herb").level + 1).ToString() },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "food":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "食物产量", "库存上限" },
                         new List<string> { GameHelper.GetFoodEarnPerSecond(GameData.GetBuildingData("food").level) + "/s",
                            GameHelper.GetFoodMax(GameData.GetBuildingData("food").level).ToString() },
                        new List<string> { GameHelper.GetFoodEarnPerSecond(GameData.GetBuildingData("food").level + 1) + "/s",
                            GameHelper.GetFoodMax(GameData.GetBuildingData("food").level + 1).ToString() },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "workshop":
                    // Four rows in label order: line count, points per second with "/s", hours per
                    // idea with a text suffix after the number, and the idea cap.
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "研究流程", "研究效率", "灵感产生", "灵感上限" },
                        new List<string> { GameHelper.GetInventLineNum(GameData.GetBuildingData("workshop").level).ToString(),
                            GameHelper.GetInventPointPerSecond(GameData.GetBuildingData("workshop").level).ToString() + "/s",
                            GameHelper.GetInventIdeaGeneralHours(GameData.GetBuildingData("workshop").level).ToString() + "时1个",
                            GameHelper.GetInventIdeaMax(GameData.GetBuildingData("workshop").level).ToString()
                        },
                        new List<string> { GameHelper.GetInventLineNum(GameData.GetBuildingData("workshop").level+1).ToString(),
                            GameHelper.GetInventPointPerSecond(GameData.GetBuildingData("workshop").level+1).ToString() + "/s",
                            GameHelper.GetInventIdeaGeneralHours(GameData.GetBuildingData("workshop").level + 1).ToString() + "时1个",
                            GameHelper.GetInventIdeaMax(GameData.GetBuildingData("workshop").level + 1).ToString() 
                        },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                // The production cases weapon, armor, jewelry and grocery find their building with
                // GetBuildingDataByStoreType instead of by id, and show line count and points per
                // second for that store type.
                case "weapon":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "生产线", "生产效率" },
                        new List<string> {
                            GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.weapon, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.weapon).level).ToString(),
                            GameHelper.GetProducePointPerSecond(EquipmentHelper.StoreType.weapon, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.weapon).level).ToString() + "/s" },
                        new List<string> {
                            GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.weapon, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.weapon).level + 1).ToString(),
                            GameHelper.GetProducePointPerSecond(EquipmentHelper.StoreType.weapon, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.weapon).level + 1).ToString() + "/s"},
                        this,
                        "confirmUpgrade"
                    );
                    break;
                // Armor, jewelry and grocery repeat the weapon rows, passing their own StoreType
                // both to the building lookup and to the two production functions.
                case "armor":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "生产线", "生产效率" },
                        new List<string> {
                            GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.armor, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.armor).level).ToString(),
                            GameHelper.GetProducePointPerSecond(EquipmentHelper.StoreType.armor, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.armor).level).ToString() + "/s" },
                        new List<string> {
                            GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.armor, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.armor).level + 1).ToString(),
                            GameHelper.GetProducePointPerSecond(EquipmentHelper.StoreType.armor, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.armor).level + 1).ToString() + "/s"},
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "jewelry":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "生产线", "生产效率" },
                        new List<string> {
                             GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.jewelry, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.jewelry).level).ToString(),
                            GameHelper.GetProducePointPerSecond(EquipmentHelper.StoreType.jewelry, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.jewelry).level).ToString() + "/s" },
                        new List<string> {
                             GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.jewelry, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.jewelry).level + 1).ToString(),
                            GameHelper.GetProducePointPerSecond(EquipmentHelper.StoreType.jewelry, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.jewelry).level + 1).ToString() + "/s"},
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "grocery":
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "生产线", "生产效率" },
                        new List<string> {
                             GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.grocery, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.grocery).level).ToString(),
                            GameHelper.GetProducePointPerSecond(EquipmentHelper.StoreType.grocery, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.grocery).level).ToString() + "/s" },
                        new List<string> {
                            GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.grocery, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.grocery).level + 1).ToString(),
                            GameHelper.GetProducePointPerSecond(EquipmentHelper.StoreType.grocery, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.grocery).level + 1).ToString() + "/s"},
                        this,
                        "confirmUpgrade"
                    );
                    break;
                case "shop":
                    // Four rows in label order: sale value per second with "/s", sell rack count,
                    // store rack count and per-stack cap.
                    DialogUpgradeConfirm.main.Show(
                        data.level,
                        GameHelper.GetBuildingUpgradeCost(data.id, data.level),
                        new List<string> { "销售速度", "货架数", "库房容量", "每堆上限" },
                        new List<string>{
                            GameHelper.GetShopSellValuePerSecond(GameData.GetBuildingData("shop").level) + "/s",
                            GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level).ToString(),
                            GameHelper.GetShopStoreRackNum(GameData.GetBuildingData("shop").level).ToString(),
                            GameHelper.GetShopStackMax(GameData.GetBuildingData("shop").level).ToString(),
                        },
                        new List<string> {
                            GameHelper.GetShopSellValuePerSecond(GameData.GetBuildingData("shop").level + 1) + "/s",
                            GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level + 1).ToString(),
                            GameHelper.GetShopStoreRackNum(GameData.GetBuildingData("shop").level + 1).ToString(),
                            GameHelper.GetShopStackMax(GameData.GetBuildingData("shop").level + 1).ToString()
                        },
                        this,
                        "confirmUpgrade"
                    );
                    break;
                // Ids without a case open no dialog, yet the click sound below still plays.
                default:
                    break;
            }
            // Nothing is saved on this path, because no state changes until the dialog is
            // confirmed.
            SoundHelper.PlayAudio("shubiaodianji");
        }else
        {
            // With a timer running, Upgrade raises the level, runs GameData.CheckAll and clears
            // the timer; the result is saved at once.
            data.Upgrade();
            SoundHelper.PlayAudio("jianzhushengji");
            GameData.Save();
        }
    }

    void IDialogConfirmYesHandler.OnYes(string callId)
    {
        // Only "confirmCancel", sent from OnCancel, changes anything; every call id still saves.
        if (callId == "confirmCancel")
        {
            data.Cancel();
        }
        GameData.Save();
    }

    void IDialogUpgradeConfirmYesHandler.OnYes(string callId)
    {
        // Confirmation from OnUpgrade's dialog. This Upgrade call takes the money and starts the
        // timer, or shows an alert and returns when money is short; the save runs either way.
        if (callId == "confirmUpgrade")
        {
            data.Upgrade();
            SoundHelper.PlayAudio("qianghuazhuangbei");
        }
        GameData.Save();
    }

    void IDialogSpeedUpHandler.OnSpeedUp(int sec)
    {
        // Stores the chosen seconds as the building's reduction, replacing rather than adding to
        // any earlier one.
        data.SpeedUp(sec);
        GameData.Save();
    }

    void IUpgradeButtonClickHandler.OnCancel()
    {
        if (data == null) return;

        // Only opens the question; the timer is cleared later in the confirm OnYes, so the save
        // below records the state as it was before the answer.
        DialogConfirm.main.Show("是否取消升级?", this, "confirmCancel");
        GameData.Save();
    }

    void IUpgradeButtonClickHandler.OnSpeedUp()
    {
        if (data == null) return;

        // Passes the seconds left from GetLeftTime and the "building" key, with this bar as the
        // handler whose OnSpeedUp(int) stores the reduction.
        DialogSpeedUp.main.Show(data.GetLeftTime(), "building", this);
    }
}

/*
 * Holds the game's balance formulas and the operations that move money, resources and equipment in
 * and out of the shared GameData state. The formulas turn a building or work-line level into a
 * cost, a time, a cap or a rate. Each Take method re-runs its matching CanTake check and changes
 * nothing if that check fails. Store methods add without a check, but resource stocks are clamped
 * to GetResMax. The shop, quest, hero and reward generators read the same state (stageDone, fame,
 * the invented list and the quest list) and draw from UnityEngine.Random, so their results depend
 * on the current save; within this class only RefreshQuests calls GameData.Save.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public static class GameHelper
{
    /// <summary>
    /// Returns true for exactly six resource ids. These are the same six that GetResMax caps
    /// through per-building formulas and that RefeshBuyList removes from the buy pool. Any other id
    /// returns false.
    /// </summary>
    public static bool IsBaseRes(string rid){
        if (rid == "金属" || rid == "木材" || rid == "布料" || rid == "皮革" || rid == "药材" || rid == "食物"){
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the production-line list field for the store type. Because a List is a reference
    /// type, callers get the same list object held in GameData.main, not a copy. A store type
    /// outside the four cases returns null.
    /// </summary>
    public static List<WorkLine> GetListWorkLinesByStoreType(EquipmentHelper.StoreType st){
        List<WorkLine> listWorkLine = null;
        switch(st){
            case EquipmentHelper.StoreType.weapon:
                listWorkLine = GameData.main.listProduceLinesWeapon;
                break;
            case EquipmentHelper.StoreType.armor:
                listWorkLine = GameData.main.listProduceLinesArmor;
                break;
            case EquipmentHelper.StoreType.jewelry:
                listWorkLine = GameData.main.listProduceLinesJewelry;
                break;
            case EquipmentHelper.StoreType.grocery:
                listWorkLine = GameData.main.listProduceLinesGrocery;
                break;
        }
        return listWorkLine;
    }

    public static int GetStoreLevelByStoreType(EquipmentHelper.StoreType st){
        // Reads .level straight from the lookup below, which returns null for any store type
        // outside its four cases. GetStoreLevel gives the same level but falls back to 0.
        return GetBuildingDataByStoreType(st).level;
    }

    /// <summary>
    /// Maps each store type to the building whose id is spelled like the enum member, and gives
    /// null for any other value.
    /// </summary>
    public static BuildingData GetBuildingDataByStoreType(EquipmentHelper.StoreType st){
        BuildingData bd = null;
        switch(st){
            case EquipmentHelper.StoreType.weapon:
                bd = GameData.GetBuildingData("weapon");
                break;
            case EquipmentHelper.StoreType.armor:
                bd = GameData.GetBuildingData("armor");
                break;
            case EquipmentHelper.StoreType.jewelry:
                bd = GameData.GetBuildingData("jewelry");
                break;
            case EquipmentHelper.StoreType.grocery:
                bd = GameData.GetBuildingData("grocery");
                break;
        }
        return bd;
    }

    /// <summary>
    /// Gives an empty string when the store type matches none of the cases.
    /// </summary>
    public static string GetStoreName(EquipmentHelper.StoreType st){
        string strStName = "";
        switch(st){
            case EquipmentHelper.StoreType.weapon:
                strStName = "武器铺";
                break;
            case EquipmentHelper.StoreType.armor:
                strStName = "防具铺";
                break;
            case EquipmentHelper.StoreType.jewelry:
                strStName = "珠宝铺";
                break;
            case EquipmentHelper.StoreType.grocery:
                strStName = "杂货铺";
                break;
        }
        return strStName;
    }

    public static int GetBuildingUpgradeCost(string building, int lv){
        if (building == "lvdian"){
            // This building skips the level bands and the MakeNumberG2 step below uses the same
            // formula, 100·lv². For example lv 3 gives 100·10−100 = 900 before rounding.
            return Util.MakeNumberG2(100 * (1 + (int)Mathf.Pow(lv, 2)) - 100);
        }
        int num = 0;
        // Each band multiplies (1+lv²), so the cost jumps at each band edge. For example lv 4
        // gives 100·17−100 = 1600, while lv 5 gives 300·26−100 = 7700.
        if (lv < 5){
            num = 100 * (1 + (int)Mathf.Pow(lv, 2)) - 100;
        } else if (lv < 10){
            num = 300 * (1 + (int)Mathf.Pow(lv, 2)) - 100;
        } else if (lv < 15){
            num = 400 * (1 + (int)Mathf.Pow(lv, 2)) - 100;
        } else {
            num = 500 * (1 + (int)Mathf.Pow(lv, 2)) - 100;
        }

        // The six resource buildings pay a flat 50 on top of the band formula. For example "mine"
        // at lv 6 gives 300·37−100+50 = 11050.
        if (building == "mine" || building == "wood" || building == "cloth" || building == "leather" || building == "herb" || building == "food"){
            // 资源的成本增加
            num += 50;
        }

        // Applied after the band formula, so lv 2 gives (400+1000)·3 = 4200 before the
        // MakeNumberG2 step.
        if (building == "juyuan"){
            // 聚缘升级贵三倍
            num = (num + 1000) * 3;
        }
        // Every non-"lvdian" cost passes through Util.MakeNumberG2 as its final step, after all
        // the building-specific extras.
        num = Util.MakeNumberG2(num);
        return num;
    }

    /// <summary>
    /// Returns an upgrade time that the rest of the class treats as seconds; GetSpeedUpCost divides
    /// such values by 60.
    /// </summary>
    public static int GetBuildingUpgradeTime(string building, int lv){
        // 点的时间较短 第0级特殊设置为10s
        if (building == "lvdian" && lv == 0){
            // This level-0 case returns before the formula, so the halving below never applies to
            // it.
            return 10;
        }
        // The first term, 60·(1+lv²), grows quadratically, and the second is a linear cap of
        // 14400·(lv+1). For levels 0 to 40 (the building max) the first term is the smaller. For
        // example lv 10 gives 6060 against 158400.
        int num = Mathf.Min(60 * (1 + (int)Mathf.Pow(lv, 2)), ( lv + 1) * 3600 * 4);
        // lv/5 is integer division, so levels 0–4 keep ×1, levels 5–9 get ×2 and levels 10–14 get
        // ×3. For example lv 10 turns 6060 into 18180.
        num *= 1 + Mathf.Max(0, lv / 5);
        // The halving is integer division. "juyuan" is multiplied by ten instead. The two ids are
        // different, so at most one of these two steps applies.
        if (building == "lvdian"){
            num /= 2;
        }
        if (building == "juyuan"){
            num *= 10;
        }
        return num;
    }

    public static int GetBuildingUpgradeNeedStage(string building, int lv){
        // 点升级的关卡需求和别的不同
        if (building == "lvdian"){
            // Three rules apply. "lvdian" needs stage lv−1; the six listed buildings need 2·lv−1;
            // every other building needs 2·lv−2. For example lv 3 gives 2 for "lvdian", 5 for
            // "mine" and 4 for "wood". Level 0 yields −1 or −2.
            return lv - 1;
        } else if (building == "workshop" || building == "mine" || building == "cloth" || building == "herb" || building == "weapon" || building == "grocery"){
            return lv * 2 - 1;
        } else {
            return lv * 2 - 2;
        }
    }

    /// <summary>
    /// Integer (lv+4)/5 rounds lv/5 up for non-negative levels. Levels 1–5 give 1, levels 6–10 give
    /// 2, and level 0 gives 0.
    /// </summary>
    public static long GetLvdianEarnPerSecond(int lv){
        return (lv + 4) / 5;
    }

    /// <summary>
    /// For lv 0 the Min picks lv, giving 0. From lv 1 up it picks 0.1+0.03·lv, rounded to two
    /// decimals, so lv 1 gives 0.13 and lv 10 gives 0.4. The five methods below use the identical
    /// formula.
    /// </summary>
    public static double GetMineEarnPerSecond(int lv){
        return Math.Round(Mathf.Min(lv, 0.1f + 0.03f * lv), 2);
    }

    public static double GetWoodEarnPerSecond(int lv){
        return Math.Round(Mathf.Min(lv, 0.1f + 0.03f * lv), 2);
    }

    public static double GetClothEarnPerSecond(int lv){
        return Math.Round(Mathf.Min(lv, 0.1f + 0.03f * lv), 2);
    }

    public static double GetLeatherEarnPerSecond(int lv){
        return Math.Round(Mathf.Min(lv, 0.1f + 0.03f * lv), 2);
    }

    public static double GetHerbEarnPerSecond(int lv){
        return Math.Round(Mathf.Min(lv, 0.1f + 0.03f * lv), 2);
    }

    public static double GetFoodEarnPerSecond(int lv){
        return Math.Round(Mathf.Min(lv, 0.1f + 0.03f * lv), 2);
    }

    /// <summary>
    /// The cap grows by 300 a level up to lv 10, which gives 3300. After that it grows by 600 a
    /// level, so lv 12 gives 4500. Both branches agree at lv 10, and the five methods below repeat
    /// this curve.
    /// </summary>
    public static int GetMineMax(int lv){
        if (lv > 10){
            return 3300 + (lv - 10) * 600;
        }
        return 300 + lv * 300;
    }

    public static int GetWoodMax(int lv){
        if (lv > 10){
            return 3300 + (lv - 10) * 600;
        }
        return 300 + lv * 300;
    }

    public static int GetClothMax(int lv){
        if (lv > 10){
            return 3300 + (lv - 10) * 600;
        }
        return 300 + lv * 300;
    }

    public static int GetLeatherMax(int lv){
        if (lv > 10){
            return 3300 + (lv - 10) * 600;
        }
        return 300 + lv * 300;
    }

    public static int GetHerbMax(int lv){
        if (lv > 10){
            return 3300 + (lv - 10) * 600;
        }
        return 300 + lv * 300;
    }

    public static int GetFoodMax(int lv){
        if (lv > 10){
            return 3300 + (lv - 10) * 600;
        }
        return 300 + lv * 300;
    }

    public static float GetFameMax(){
        // The cap rises by 10 for each stage cleared. With stageDone 4 it is 100 + 5·10 = 150.
        return 100 + (GameData.main.stageDone + 1) * 10;
    }

    /// <summary>
    /// Adds the value first and then clamps the result to the range 0 to GetFameMax, so any gain
    /// past the cap is lost. TakeRes and StoreRes route the "人气" key through here, so that key is
    /// clamped the same way.
    /// </summary>
    public static void ChangeFame(float value){
        GameData.main.fame += value;
        GameData.main.fame = Mathf.Min(GameData.main.fame, GetFameMax());
        GameData.main.fame = Mathf.Max(0, GameData.main.fame);
    }
    
    /// <summary>
    /// Takes a building level and returns 1 + lv. The parameterless overload further down returns a
    /// fixed 60 instead.
    /// </summary>
    public static int GetHeroLevelMax(int lv){
        // 英雄的等级应和几级点有关
        return 1 + lv;
    }

    /// <summary>
    /// Turns a zero-based stage index into a "group-stage" label with ten stages per group. For
    /// example 23 gives "3-4".
    /// </summary>
    public static string GetStageName(int stage){
        return (stage / 10 + 1) + "-" + (stage % 10 + 1);
    }

    /// <summary>
    /// Ignores the id, so every building shares the cap of 40.
    /// </summary>
    public static int GetBuildingMaxLevel(string id){
        return 40;
    }

    /// <summary>
    /// (lv+5)/6, capped at 3. Level 0 gives 0, levels 1–6 give 1, levels 7–12 give 2, and level 13
    /// and up give 3.
    /// </summary>
    public static int GetInventLineNum(int lv){
        // 发明线路数量
        return Mathf.Min((lv + 5) / 6, 3);
    }
    
    /// <summary>
    /// The store type is not read. Levels of 0 or less give 0 lines, 1–3 give 1, 4–8 give 2, 9–14
    /// give 3, and 15 and up give 4.
    /// </summary>
    public static int GetProduceLineNum(EquipmentHelper.StoreType st, int lv){
        if (lv >= 15){
            return 4;
        } else if (lv >= 9){
            return 3;
        } else if (lv >= 4){
            return 2;
        } else if (lv > 0){
            return 1;
        }
        return 0;
    }

    public static double GetInventPointPerSecond(int lv){
        // Used as a divisor for invent times. Level 0 gives 0.9 and level 10 gives 1.9.
        return 0.9 + 0.1 * lv;
    }

    public static int GetInventIdeaGeneralHours(int lv){
        // Integer arithmetic. Level 0 gives 12, level 2 gives 11, level 6 gives 10, and level 40
        // gives 2.
        return 12 - (lv + 2) / 4;
    }

    public static int GetInventIdeaMax(int lv){
        // GetResMax also uses this value as the stock cap for "灵感", taking the "workshop" level.
        return 10 + lv;
    }

    public static double GetProducePointPerSecond(EquipmentHelper.StoreType st, int level){
        // The store type is not read, so every store shares the workshop-style rate 0.9 +
        // 0.1·level.
        return 0.9 + 0.1 * level;
    }

    public static int GetAdvertisementSpeedUpTime(int level=-1){
        int lv = level;
        // The default of −1 means "read the current juyuan building level". With level 3 the
        // result is 1200 + 1800 = 3000.
        if (lv == -1){
            lv = GameData.GetBuildingData("juyuan").level;
        }
        return 1200 + 600 * lv;
    }

    public static int GetSpeedUpCost(int num, bool half=false, string type=""){
        if (!half){
            // The time is turned into whole minutes, then into 30-minute blocks, plus 1, all with
            // integer division. 3600 gives 60/30+1 = 3, and anything under 1800 costs 1. The half
            // variant uses 90-minute blocks, so 3600 costs 1. The type argument is not read.
            return (num / 60)/ 30 + 1;
        }
        return (num / 60)/ 90 + 1;
    }

    public static int GetWorkLineUpgradeCost(WorkLine wl){
        // 工位升级成本
        if (wl.level < 5){
            // The bands scale lv² by 1, 5 and 10, and from level 15 up the formula switches to
            // lv³. Level 4 gives 1700, level 5 gives 12600, and level 15 gives 337600, all before
            // MakeNumberG2.
            return Util.MakeNumberG2(100 + 100 * wl.level * wl.level);
        } else if (wl.level < 10){
            return Util.MakeNumberG2(100 + 100 * wl.level * wl.level * 5);
        } else if (wl.level < 15){
            return Util.MakeNumberG2(100 + 100 * wl.level * wl.level * 10);
        } 
        return Util.MakeNumberG2(100 + 100 * wl.level * wl.level * wl.level);
    }

    /// <summary>
    /// Takes the smaller of a cubic curve, 30·(1+lv³), and a linear cap, 3600·(lv+2). Level 11
    /// gives 39960 from the cubic. At level 12 the cap, 50400, becomes the smaller value.
    /// </summary>
    public static int GetWorkLineUpgradeTime(WorkLine wl){
        // 工位升级时间
        return Mathf.Min(30 * (1 + (int)Mathf.Pow(wl.level, 3)), 3600 * (wl.level + 2));
    }

    /// <summary>
    /// Divides the equipment's inventLoad by the workshop's points per second and truncates. For
    /// example a load of 100 at workshop level 1 (1.0 a second) gives 100. GetInventTime below
    /// computes the same value.
    /// </summary>
    public static int GetEquipmentInventTime(string equipmentId){
        return (int)(EquipmentHelper.GetEquipmentData(equipmentId).inventLoad 
        / GetInventPointPerSecond(GameData.GetBuildingData("workshop").level));
    }

    public static int GetEquipmentProduceTime(string equipmentId){
        int lv = 0;
        EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(equipmentId);
        // The level comes from the store type named in the equipment data, not from any argument.
        // For example a produceLoad of 60 at store level 4 gives 60/1.3 = 46 after truncation.
        lv = GetStoreLevel(ed.storeType);
        return (int)(EquipmentHelper.GetEquipmentData(equipmentId).produceLoad 
        / GetProducePointPerSecond(ed.storeType, lv));
    }

    public static int GetWorkLineMaxLevel(EquipmentHelper.StoreType st){
        return 20;
    }

    public static int GetWorkLineMaxJobNum(int Lv){
        // Each level adds two jobs to a base of five.
        return 5 + Lv * 2;
    }

    /// <summary>
    /// Three linear pieces that meet at their ends. Levels up to 5 give 600 a level (3000 at lv 5).
    /// Levels 6–10 add 1200 a level (9000 at lv 10). Beyond that each level adds 3420, so lv 20
    /// gives 43200.
    /// </summary>
    public static int GetWorkLineMaxTime(int lv){
        if (lv <= 5){
            return lv * 10 * 60;
        } else if (lv <=10){
            return 3000 + (lv - 5) * 20 * 60;
        } else {
            return 9000 + 3420 * (lv - 10);
        }
        
    }

    /// <summary>
    /// Checks money against the invent cost, then checks the invent resources. It takes nothing;
    /// the caller must still pay.
    /// </summary>
    public static bool CheckInvent(string equipmentId){
        int costMoney = GetInventCost(equipmentId);
        if (GameData.main.money < costMoney){
            return false;
        }
        if (!CanTakeRes(GetInventRes(equipmentId))){
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only resources are checked, and the per-item requirement is scaled by num.
    /// </summary>
    public static bool CheckProduce(string equipmentId, int num){
        if (!CanTakeRes(GetProduceRes(equipmentId, num))){
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the dictionary held by the equipment data itself, so changing the result changes the
    /// stored requirement.
    /// </summary>
    public static Dictionary<string, int> GetInventRes(string equipmentId){
        return EquipmentHelper.GetEquipmentData(equipmentId).dictInventRes;
    }

    public static Dictionary<string, int> GetProduceRes(string equipmentId, int num){
        // The per-item resource requirement is scaled by num through Util.DictMultiInt.
        return Util.DictMultiInt(EquipmentHelper.GetEquipmentData(equipmentId).dictProduceRes, num);
    }

    public static int GetInventCost(string equipmentId){
        return EquipmentHelper.GetEquipmentData(equipmentId).inventCost;
    }

    public static int GetInventTime(string equipmentId){
        return (int)(EquipmentHelper.GetEquipmentData(equipmentId).inventLoad
         / GetInventPointPerSecond(GameData.GetBuildingData("workshop").level));
    }

    public static int GetProduceTime(string equipmentId, int num){
        // The per-item time is already truncated before it is multiplied. For example 46.15
        // seconds per item becomes 46, so num 3 gives 138.
        return num * GetEquipmentProduceTime(equipmentId);
    }

    /// <summary>
    /// Collects stocked equipment (count 1 or more) of the given slot type and orders it by
    /// levelReal, highest first. An item is inserted before the first entry with a strictly lower
    /// levelReal, so entries with equal levelReal keep the order in which the dictionary yields
    /// them.
    /// </summary>
    public static List<string> GetAllEquipmentIdInStorageBySlot(string slotType){
        List<EquipmentHelper.EquipmentData> list = new List<EquipmentHelper.EquipmentData>();
        List<string> listId = new List<string>();
        foreach(string eid in GameData.dictEquipment.Keys){
            if (GameData.dictEquipment[eid] >= 1){
                EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(eid);
                if (ed.equipmentType != slotType){
                    continue;
                }
                bool inserted = false;
                for (int i = 0; i < list.Count; i++){
                    if (ed.levelReal > list[i].levelReal){
                        list.Insert(i, ed);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted){
                    list.Add(ed);
                }
            }
        }
        foreach(EquipmentHelper.EquipmentData ed in list){
            listId.Add(ed.id);
        }
        return listId;
    }

    /// <summary>
    /// Wraps a single id and amount so it goes through the dictionary overload.
    /// </summary>
    public static bool CanTakeRes(string rid, int num){
        return CanTakeRes(new Dictionary<string, int>{
            {rid, num}
        });
    }

    /// <summary>
    /// "金币", "黑市券" and "人气" are compared with the main money, moneyAdv and fame fields. Every other
    /// key is compared with GetResNum, which truncates the stored double, so a stock of 2.9 cannot
    /// cover 3. An empty dictionary passes.
    /// </summary>
    public static bool CanTakeRes(Dictionary<string, int> dict){
        foreach(string rid in dict.Keys){
            if (rid == "金币"){
                if (GameData.main.money < dict[rid]){
                    return false;
                }
            } else if (rid == "黑市券"){
                if (GameData.main.moneyAdv < dict[rid]){
                    return false;
                }
            } else if (rid == "人气"){
                if (GameData.main.fame < dict[rid]){
                    return false;
                }
            } else if (GetResNum(rid) < dict[rid]){
                    return false;                
            }
        }
        return true;
    }

    public static int GetResNum(string id){
        if (GameData.dictRes.ContainsKey(id)){
            // The cast truncates toward zero. A fractional stock such as 5.7 reads as 5, and a
            // missing key reads as 0.
            return (int)GameData.dictRes[id];
        } else {
            return 0;
        }
    }

    public static int GetEquipmentNum(string id){
        if (GameData.dictEquipment.ContainsKey(id)){
            return GameData.dictEquipment[id];
        } else {
            return 0;
        }
    }

    public static void TakeRes(string resId, int num){
        TakeRes(new Dictionary<string, int>{
            {resId, num}
        });
    }

    public static void TakeRes(Dictionary<string, int> dict){
        // Re-runs the full check first, so either every entry is taken or nothing changes and only
        // an error is logged.
        if (!CanTakeRes(dict)){
            Debug.LogError("cannot take res from storate :" + Util.Dict2StringInt(dict));
            return;
        }

        foreach(string resId in dict.Keys){
            if (resId == "金币"){
                GameData.main.money -= dict[resId];
            } else if (resId == "黑市券"){
                GameData.main.moneyAdv -= dict[resId];
            } else if (resId == "人气"){
                // Fame goes through ChangeFame, so a deduction can't push it below 0.
                ChangeFame(- dict[resId]);
            } else {
                GameData.dictRes[resId] -= dict[resId];
            }  
            // Runs for every key after its deduction. A resource left at or below 1e-8 loses its
            // entry, and GetResNum then reads it as 0.
            if (GameData.dictRes.ContainsKey(resId) && GameData.dictRes[resId] <= 0.00000001){
                GameData.dictRes.Remove(resId);
            }
        }
    }

    public static void StoreRes(string resId, int num){
        // The value goes into a double-valued dictionary, so this call reaches the double overload
        // below, not the int one.
        StoreRes(new Dictionary<string, double>{
            {resId, num}
        });
    }

    /// <summary>
    /// Adds with no check. A resource key missing from dictRes is created at 0 first. The new total
    /// is clamped to GetResMax, so with a cap of 3300 a stock of 3200 plus 500 ends at 3300.
    /// </summary>
    public static void StoreRes(Dictionary<string, int> dict){
        foreach(string resId in dict.Keys){
            if (resId == "金币"){
                GameData.main.money += dict[resId];
            } else if (resId == "黑市券"){
                GameData.main.moneyAdv += dict[resId];
            } else if (resId == "人气"){
                ChangeFame(dict[resId]);
            } else {
                if (!GameData.dictRes.ContainsKey(resId)){
                    GameData.dictRes[resId] = 0;
                }
                GameData.dictRes[resId] += dict[resId];
                // The cap is read at the moment of storing, from the current building levels. Ids
                // that GetResMax does not list get its default of 10000.
                GameData.dictRes[resId] = Math.Min(GameData.dictRes[resId], GetResMax(resId));
            }
        }
    }

    /// <summary>
    /// Double variant. Money is cast to long and "黑市券" to int, both truncating. Other resources
    /// keep their fractions in dictRes, clamped like the int version.
    /// </summary>
    public static void StoreRes(Dictionary<string, double> dict){
        foreach(string resId in dict.Keys){
            if (resId == "金币"){
                GameData.main.money += (long)dict[resId];
            } else if (resId == "黑市券"){
                GameData.main.moneyAdv += (int)dict[resId];
            } else if (resId == "人气"){
                ChangeFame((float)dict[resId]);
            } else {
                if (!GameData.dictRes.ContainsKey(resId)){
                    GameData.dictRes[resId] = 0;
                }
                GameData.dictRes[resId] += dict[resId];
                GameData.dictRes[resId] = Math.Min(GameData.dictRes[resId], GetResMax(resId));
            }
        }
    }

    public static int GetResMax(string resId){
        // 10000 is the cap for any id not in the switch. The six base resources and "灵感" read
        // their cap from the current level of their building.
        int resMax = 10000;
        switch(resId){
            case "金属":
                resMax = GetMineMax(GameData.GetBuildingData("mine").level);
                break;
            case "木材":
                resMax = GetWoodMax(GameData.GetBuildingData("wood").level);
                break;
            case "布料":
                resMax = GetClothMax(GameData.GetBuildingData("cloth").level);
                break;
            case "皮革":
                resMax = GetLeatherMax(GameData.GetBuildingData("leather").level);
                break;
            case "药材":
                resMax = GetHerbMax(GameData.GetBuildingData("herb").level);
                break;
            case "食物":
                resMax = GetFoodMax(GameData.GetBuildingData("food").level);
                break;
            case "灵感":
                resMax = GetInventIdeaMax(GameData.GetBuildingData("workshop").level);
                break;
        }
        return resMax;
    }

    public static bool CanTakeEquipment(string equipmentId, int num = 1){
        return CanTakeEquipment(new Dictionary<string, int>{
            {equipmentId, num}
        });
    }

    /// <summary>
    /// A missing equipment id counts as 0. An empty dictionary passes.
    /// </summary>
    public static bool CanTakeEquipment(Dictionary<string, int> dict){
        foreach(string eid in dict.Keys){
            int num = 0;
            if (GameData.dictEquipment.ContainsKey(eid)){
                num = GameData.dictEquipment[eid];
            }
            if (num < dict[eid]){
                return false;
            } 
        }
        return true;
    }

    public static void TakeEquipment(string equipmentId, int num = 1){
        TakeEquipment(new Dictionary<string, int>{
            {equipmentId, num}
        });
    }

    public static void TakeEquipment(Dictionary<string, int> dict){
        // All-or-nothing like TakeRes. Counts may drop to 0 but their entries stay, and the stock
        // readers in this class skip entries below 1.
        if (!CanTakeEquipment(dict)){
            Debug.LogError("can not take euipment :" + Util.Dict2StringInt(dict));
            return;
        }

        foreach(string eid in dict.Keys){
            GameData.dictEquipment[eid] -= dict[eid];
        }
    }

    public static void StoreEquipment(string equipmentid, int num = 1){
        StoreEquipment(new Dictionary<string, int>{
            {equipmentid, num}
        });
    }

    /// <summary>
    /// Adds to an existing count or creates the entry. No cap applies to equipment.
    /// </summary>
    public static void StoreEquipment(Dictionary<string, int> dict){
        foreach(string eid in dict.Keys){
            if (GameData.dictEquipment.ContainsKey(eid)){
                GameData.dictEquipment[eid] += dict[eid];
            } else {
                GameData.dictEquipment[eid] = dict[eid];
            }
        }
    }

    public static void MakeEquipmentInventedStatus(string equipmentId){
        // Inventing the same id twice is refused with a logged error, so the invented list has no
        // duplicates through this path.
        if (GameData.main.listEquipmentInvented.IndexOf(equipmentId) >= 0){
            Debug.LogError("equipment had invented:" + equipmentId);
            return;
        }
        GameData.main.listEquipmentInvented.Add(equipmentId);
    }

    /// <summary>
    /// Lists equipment that can be invented now. An item qualifies if it is not yet invented, its
    /// stage is reached, every prerequisite is invented, and at least one unit of each "图纸"-type
    /// resource in its invent cost is on hand. Quest items go to the front, and the rest follow
    /// ordered by levelNeed.
    /// </summary>
    public static List<string> GetAvailableInvent(){
        List<string> allE = EquipmentHelper.GetAllEquipmentId();
        List<string> list = new List<string>();

        foreach(string eid in allE){
            if (GameData.main.listEquipmentInvented.IndexOf(eid) >= 0){
                // 已经发明的 不能再发明
                continue;
            }
            EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(eid);
            // An item becomes available once stageDone is at least its stage value.
            if (GameData.main.stageDone < ed.stage){
                continue;
            }

            bool flag = false;
            // A single prerequisite missing from the invented list is enough to skip the item.
            foreach(string preEid in ed.listPreConditions){
                if (GameData.main.listEquipmentInvented.IndexOf(preEid) == -1){
                    flag = true;
                    break;
                }
            }
            if (flag){
                continue;
            }

            flag = false;
            foreach(string rid in ed.dictInventRes.Keys){
                // Only resources whose type is "图纸" are checked here. The rest of the invent cost
                // is left to CheckInvent.
                if (ResHelper.GetResData(rid).resType != "图纸"){
                    continue;
                }
                // Only one unit is required, not the amount listed in the cost.
                if (!CanTakeRes(new Dictionary<string, int>{
                    {rid, 1}
                })){
                    flag = true;
                    break;
                }
            }

            if (flag){
                continue;
            }

            // With acc false, an item counts as a quest item if a quest needs this id or any
            // "id-N" variant of it. Each later quest item is put ahead of earlier ones.
            if (IsQuestItem(eid, false)){
                list.Insert(0, eid);
                continue;
            }

            flag = false;
            // 个性化排序
            for (int i = 0; i < list.Count; i++){
                // The list is sorted by levelNeed, highest first, after the quest items. With
                // "<=", a later item with equal level goes ahead of earlier ones.
                if (IsQuestItem(list[i], false)){
                    continue;
                }
                // Quest items at the front are stepped over, so ordinary items never go in front
                // of them.
                if (EquipmentHelper.GetEquipmentData(list[i]).levelNeed <= ed.levelNeed){
                    list.Insert(i, eid);
                    flag = true;
                    break;
                }
            }

            if (!flag){
                list.Add(eid);
            }
        }
        return list;
    }

    /// <summary>
    /// Records a finished batch. Keys are produced names, either "eid" or "eid-rare", and each
    /// value is a unit count. Experience accrues to the base id, and each entry is appended to the
    /// log as "name:count".
    /// </summary>
    public static void AddProduceLog(Dictionary<string, int> dict){
        foreach(string name in dict.Keys){
            string eid = name.Split('-')[0];
            // Each unit is worth 0.001 before the level scaling below.
            float sp = dict[name] * 0.001f;
            // The next line divides by 1 + lv/10 with integer lv/10. At levelNeed 5 the factor is
            // 3, so 100 units add 0.3. At levelNeed 25 the factor is 1, so the same 100 add 0.1.
            int lv = EquipmentHelper.GetEquipmentData(eid).levelNeed;
            // 分数和level相关
            sp *= (3f / (1 + lv / 10));
            if (!GameData.dictEquipmentExp.ContainsKey(eid)){
                GameData.dictEquipmentExp[eid] = 0;
            }
            GameData.dictEquipmentExp[eid] += sp;
            // Experience is capped at 1, the full weight used by RandomRare.
            GameData.dictEquipmentExp[eid] = Mathf.Min(1, GameData.dictEquipmentExp[eid]);
            GameData.main.listEquipmentProduceLogs.Add(name + ":" + dict[name]);
        }
        // Trims the log right after appending, so it keeps only recent entries.
        AdjustLog();
    }

    public static void AddSellLog(string eid){
        if (!GameData.dictSellLog.ContainsKey(eid)){
            GameData.dictSellLog[eid] = 0;
        }
        GameData.dictSellLog[eid] += 1;
    }

    public static void DecSellLog(string eid){
        if (GameData.dictSellLog.ContainsKey(eid) && GameData.dictSellLog[eid] > 0){
            GameData.dictSellLog[eid] -= 1;
        } else {
            Debug.LogError("error when dec sell log");
        }
    }

    /// <summary>
    /// Returns 0 for a store type outside the four cases, where GetStoreLevelByStoreType would
    /// dereference null.
    /// </summary>
    public static int GetStoreLevel(EquipmentHelper.StoreType st){
        int lv = 0;
        switch(st){
            case EquipmentHelper.StoreType.weapon:
                lv = GameData.GetBuildingData("weapon").level;
                break;
            case EquipmentHelper.StoreType.armor:
                lv = GameData.GetBuildingData("armor").level;
                break;
            case EquipmentHelper.StoreType.jewelry:
                lv = GameData.GetBuildingData("jewelry").level;
                break;
            case EquipmentHelper.StoreType.grocery:
                lv = GameData.GetBuildingData("grocery").level;
                break;
        }
        return lv;
    }

    /// <summary>
    /// Builds the producible list for a store in two passes. Quest items come first, ordered among
    /// themselves by levelNeed, highest first. Then the other items are placed after them in the
    /// same order. An item needs a matching store type and a store level of at least its
    /// factoryLevel.
    /// </summary>
    public static List<string> GetAvailableProduce(EquipmentHelper.StoreType st){
        List<string> list = new List<string>();

        foreach(string eid in GameData.main.listEquipmentInvented){
            if (!IsQuestItem(eid, false)){
                continue;
            }
            EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(eid);
            if (ed == null){
                continue;
            }
            if (ed.storeType != st){
                continue;
            }
            if (GetStoreLevel(st) < ed.factoryLevel){
                continue;
            }
            bool inserted = false;
            for (int i = 0; i < list.Count; i++){
                // A strictly greater levelNeed goes in front, so items with equal levelNeed keep
                // the order of listEquipmentInvented.
                if (ed.levelNeed > EquipmentHelper.GetEquipmentData(list[i]).levelNeed){
                    list.Insert(i, eid);
                    inserted = true;
                    break;
                }
            }
            if (!inserted){
                list.Add(eid);
            }
        }

        foreach(string eid in GameData.main.listEquipmentInvented){
            if (IsQuestItem(eid, false)){
                continue;
            }
            EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(eid);
            if (ed == null){
                continue;
            }
            if (ed.storeType != st){
                continue;
            }
            if (GetStoreLevel(st) < ed.factoryLevel){
                continue;
            }
            bool inserted = false;
            for (int i = 0; i < list.Count; i++){
                // Skipping quest entries keeps the non-quest items behind every quest item from
                // the first pass.
                if (IsQuestItem(list[i], false)){
                    continue;
                }
                if (ed.levelNeed > EquipmentHelper.GetEquipmentData(list[i]).levelNeed){
                    list.Insert(i, eid);
                    inserted = true;
                    break;
                }
            }
            if (!inserted){
                list.Add(eid);
            }
        }
        return list;
    }

    public static void AdjustLog(){
        int sum = 0;
        int pos = -1;
        // Walks back from the newest log entry and sums the counts until the total reaches 1000.
        // pos ends at the oldest entry still needed.
        for (int i = GameData.main.listEquipmentProduceLogs.Count - 1; i >=0; i--){
            int num = Util.C2Int(GameData.main.listEquipmentProduceLogs[i].Split(':')[1], false, -1);
            sum += num;
            pos = i;
            if (sum >= 1000){
                break;
            }
        }
        // Removes every entry older than pos. For counts [500, 300, 400, 700], oldest first, the
        // newest 700 alone doesn't reach 1000; adding 400 makes 1100, so pos stops there and the
        // two oldest entries go. If the whole log sums below 1000, pos ends at 0 and nothing is
        // removed.
        while (pos > 0){
            GameData.main.listEquipmentProduceLogs.RemoveAt(0);
            pos -= 1;
        }
    }

    public static float GetEquipmentExp(string equipmentId){
        // 根据这个装备的制作日志
        // 如果有log，分数和制作的产品的等级有关
        // 但是每种装备只采用一次（1000）
        if (GameData.dictEquipmentExp.ContainsKey(equipmentId.Split('-')[0])){
            // Looks up by base id, so a "sword-2" style name reads the experience of its base
            // item. The value lies between 0 and 1.
            return GameData.dictEquipmentExp[equipmentId.Split('-')[0]];
        }
        return 0;
    }

    /// <summary>
    /// Returns one rarity bonus per item. Each slot of the rate array is a chance, ordered from the
    /// largest bonus down, and the last slot takes whatever chance is left.
    /// </summary>
    public static List<int> RandomRare(int baseRare, int num, float exp){
        List<int> ret = new List<int>();
        float[] rate = null;
        if (baseRare == 1){
            // With baseRare 1 and exp 1, the chances are 1% for +3, 10% for +2, 40% for +1 and 49%
            // for +0. With exp 0 the first three chances are zero, so a draw almost always lands
            // on +0.
            rate = new float[]{0.01f * exp, 0.1f * exp, 0.4f * exp, 1 - 0.01f * exp - 0.1f * exp - 0.4f * exp};
        } else if (baseRare == 2) {
            rate = new float[]{0.1f * exp, 0.4f * exp, 1 - 0.1f * exp - 0.4f * exp};
        } else if (baseRare == 3) {
            rate = new float[]{0.4f * exp, 1 - 0.4f * exp};
        } else if (baseRare >= 4) {
            // At baseRare 4 or above there is a single slot, so the bonus is 0.
            rate = new float[]{1f};
        }

        for (int i = 0; i < num; i++){
            float v = UnityEngine.Random.Range(0f, 1f);
            float cur = 0;
            for (int j = 0; j < rate.Length; j++){
                cur += rate[j];
                if (v <= cur){
                    // Slot j maps to a bonus of rate.Length−1−j. For example a draw of 0.3 at
                    // baseRare 2 with exp 1 passes 0.1 and stops at cumulative 0.5 (j 1), giving
                    // +1.
                    ret.Add(rate.Length - 1 - j);
                    break;
                }
            }
        }
        return ret;
    }

    public static Dictionary<string, int> GetProduceResult(WorkLine wl){
        // Refuses a line that still has time left. It logs the error and returns null instead of a
        // result.
        if (wl.GetLeftTime() > 0){
            Debug.LogError("error  workline seems not finished");
            return null;
        }
        Dictionary<string, int> ret = new Dictionary<string, int>();
        string eid = wl.equitmentId;
        int num = wl.num;
        EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(eid);
        // The rarity rolls use the experience of this item, so items produced more often roll
        // higher bonuses.
        List<int> listRare = RandomRare(ed.rare, num, GetEquipmentExp(eid));
        foreach(int rare in listRare){
            string cname = eid;
            // Grocery items never get a rarity suffix. For example rolls [0, 1, 0] give {"eid": 2,
            // "eid-1": 1} for a weapon, but {"eid": 3} for a grocery item.
            if (rare > 0 && ed.storeType != EquipmentHelper.StoreType.grocery){
                cname = eid + "-" + rare;
            }
            if (!ret.ContainsKey(cname)){
                ret[cname] = 0;
            }
            ret[cname]++;
        }
        return ret;
    }

    public static double GetShopSellValuePerSecond(int lv){
        // Selling progress per second. Level 5 gives 2.9.
        return 0.9 + lv * 0.4;
    }

    public static int GetShopSellRackNum(int lv){
        // Active sell racks. Level 0 has 1, levels 1–4 have 2, level 5 has 3, and the cap of 6 is
        // reached at level 17.
        return Mathf.Min(6, 1 + (3 + lv) / 4);
    }

    public static int GetShopStoreRackNum(int lv){
        // Queue slots beyond the active racks. Level 0 has 4, and the cap of 18 is reached at
        // level 14.
        return Mathf.Min(18, 4 + lv);
    }

    /// <summary>
    /// lv·2 is evaluated before the division by 3, so level 4 gives 5 + 8/3 = 7.
    /// </summary>
    public static int GetShopStackMax(int lv){
        // 升级:上架数量增加
        return 5 + lv * 2 / 3;       
    }


    public static void ShopAddToSellList(string equipmentId, int num){
        // Both checks run before anything is taken, so a full shop or too little stock leaves the
        // inventory untouched.
        if (!CanTakeEquipment(equipmentId, num)){
            return;
        }
        // The listing holds at most active racks plus queue slots entries. Only the first
        // GetShopSellRackNum entries make progress in ShopAutoRunSellList.
        if (GameData.main.listShopSell.Count >= GetShopSellRackNum(GameData.GetBuildingData("shop").level)
            + GetShopStoreRackNum(GameData.GetBuildingData("shop").level)){
            return;
        }
        TakeEquipment(equipmentId, num);
        // Each call adds a new entry, even when the same id is already listed. The countdown
        // starts at the item's sellTime.
        GameData.main.listShopSell.Add(new ItemInShopInfo{
            id = equipmentId,
            num = num,
            isEquipment = true,
            leftSellTimeEach = EquipmentHelper.GetEquipmentData(equipmentId).sellTime
        });
    }

    /// <summary>
    /// Puts the whole remaining stack back into storage. An index out of range is ignored.
    /// </summary>
    public static void ShopRemoveFromSellList(int index){
        if (index < 0 || index >= GameData.main.listShopSell.Count){
            return;
        }
        ItemInShopInfo ii = GameData.main.listShopSell[index];
        StoreEquipment(ii.id, ii.num);
        GameData.main.listShopSell.RemoveAt(index);
    }

    /// <summary>
    /// Advances the shop by sec seconds. Each entry's countdown is measured in sell value, which
    /// drops by GetShopSellValuePerSecond each second, and only the first rack-count entries are
    /// counted down.
    /// </summary>
    public static void ShopAutoRunSellList(int sec){
        // 售卖
        // 随着时间推移售出
        double sv = GetShopSellValuePerSecond(GameData.GetBuildingData("shop").level);
        // Entries past this index wait. After a removal in AdjustShopSellList they move up into
        // the active range.
        int num = GetShopSellRackNum(GameData.GetBuildingData("shop").level);
        double sa = sec;
        List<ItemInShopInfo> list = GameData.main.listShopSell;
        while (sa > 0 && list.Count > 0){
            double mt = Double.MaxValue;
            // Finds the smallest remaining countdown among the active entries. That is the first
            // point at which something sells.
            for (int i = 0; i < num && i < list.Count; i++){
                if (list[i].leftSellTimeEach < mt){
                    mt = list[i].leftSellTimeEach;
                }
            }
            double tv = sv * sa;
            // If the remaining time can't finish any active item, every active countdown drops by
            // the same amount and the loop ends.
            if (tv <= mt){
                for (int i = 0; i < num && i < list.Count; i++){
                    list[i].leftSellTimeEach -= tv;
                }
                sa = 0;
                AdjustShopSellList();
            } else {
                // Otherwise time jumps to the next sale. For example with a rate of 2, 10 seconds,
                // and countdowns 6 and 30, both drop by 6, the first item sells, and 10 − 6/2 = 7
                // seconds remain for the next round.
                for (int i = 0; i < num && i < list.Count; i++){
                    list[i].leftSellTimeEach -= mt;
                }
                AdjustShopSellList();
                // Converts the sell value just used back into seconds, at the same rate.
                sa -= mt / sv;
            }
        }
    }

    public static void AdjustShopSellList(){
        bool mods = false;
        // Repeats whole passes until one changes nothing. A removal shifts later entries, and
        // selling resets countdowns, so a single pass may not settle the list.
        do {
            mods = false;
            List<ItemInShopInfo> list = GameData.main.listShopSell;
            // Walking backward keeps the remaining indices valid after RemoveAt.
            for (int i = list.Count - 1; i >= 0; i--){
                // A countdown under 0.0001 counts as finished. It sells one unit at the item
                // price, logs the sale and adds fame, then restarts the countdown from sellTime
                // for the rest of the stack.
                if (list[i].leftSellTimeEach < 0.0001){
                    list[i].leftSellTimeEach = EquipmentHelper.GetEquipmentData(list[i].id).sellTime;
                    list[i].num -= 1;
                    // 售价
                    AddSellLog(list[i].id);
                    GameData.main.money += EquipmentHelper.GetEquipmentData(list[i].id).price;
                    ShopSellAddFame(list[i].id);
                    mods = true;
                }
                // The entry is dropped once its stack is empty.
                if (list[i].num < 1){
                    list.RemoveAt(i);
                    mods = true;
                }
            }
        } while (mods);
    }

    public static void ShopSellAddFame(string eid){
        EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(eid);
        // The fame gain shrinks as the item falls behind progress. With stageDone 10, levelNeed 5
        // gives sr 7 and +0.3, while levelNeed 15 gives sr −3 and +1.3.
        int sr = GameData.main.stageDone + 2 - ed.levelNeed;
        // Capping sr at 10 keeps the change at 0 or above. With stageDone 20, an item of levelNeed
        // 1 adds exactly 0.
        sr = Mathf.Min(sr, 10);
        ChangeFame(1 - 0.1f * sr);
    }
    
    /// <summary>
    /// Rebuilds the buy list only once more than 3600 of GameData.main.time have passed since the
    /// last rebuild.
    /// </summary>
    public static void ShopRefreshBuyList(){
        // 刷新
        if (GameData.main.time - GameData.main.lastRefreshBuyListTime > 3600){
            RefeshBuyList();
        }
    }

    private static void RefeshBuyList(){
        // 刷新购买 
        GameData.main.lastRefreshBuyListTime = (int)GameData.main.time;
        // The time is stamped before the old list is cleared and redrawn, so the next rebuild
        // waits another 3600 from now.
        GameData.main.listShopBuy.Clear();
        // Draws 5 + 4·(stageDone+1) units. With stageDone 4 that is 25 units.
        int num = 5 + (1 + GameData.main.stageDone) * 4;
        Dictionary<string, int> dict = new Dictionary<string, int>();

        // The pool is "材料"-type resources, minus the base resources and the ids listed below, so
        // those can't be bought here.
        List<string> listRes = ResHelper.GetResIdByType("材料");
        listRes.Remove("图纸碎片");
        listRes.Remove("金属");
        listRes.Remove("木材");
        listRes.Remove("布料");
        listRes.Remove("皮革");
        listRes.Remove("药材");
        listRes.Remove("食物");
        listRes.Remove("灵感");
        
        // Each unit rolls the tiers in turn: 0.1% for rare 4, then 3% for rare 3, then 30% for
        // rare 2, each with a fresh draw. Within a tier only resources of that rarity and a level
        // at or below the current stage level count.
        while (num > 0){
            num -= 1;
            float rv;
            int rare, level;
            List<string> listCur;
            rv = UnityEngine.Random.Range(0f, 1f);
            if (rv < 0.001f){
                rare = 4;
                level = Mathf.Max(0, GameData.main.stageDone);
                level = StageHelper.GetStageData(level.ToString()).level;
                level = Mathf.Max(level, 1);
                listCur = new List<string>();
                foreach(string rid in listRes){
                    ResHelper.ResData rd = ResHelper.GetResData(rid);
                    if (rd.rare == rare && rd.level <= level){
                        listCur.Add(rid);
                    }
                }
                // A tier with no candidate falls through to the next tier's roll, not to an empty
                // unit.
                if (listCur.Count > 0){
                    string selectRid = listCur[UnityEngine.Random.Range(0, listCur.Count)];
                    if (!dict.ContainsKey(selectRid)){
                        dict[selectRid] = 0;
                    }
                    dict[selectRid]++;
                    continue;
                }
            }

            rv = UnityEngine.Random.Range(0f, 1f);
            if (rv < 0.03f){
                rare = 3;
                level = Mathf.Max(0, GameData.main.stageDone);
                level = StageHelper.GetStageData(level.ToString()).level;
                level = Mathf.Max(level, 1);
                listCur = new List<string>();
                foreach(string rid in listRes){
                    ResHelper.ResData rd = ResHelper.GetResData(rid);
                    if (rd.rare == rare && rd.level <= level){
                        listCur.Add(rid);
                    }
                }
                if (listCur.Count > 0){
                    string selectRid = listCur[UnityEngine.Random.Range(0, listCur.Count)];
                    if (!dict.ContainsKey(selectRid)){
                        dict[selectRid] = 0;
                    }
                    dict[selectRid]++;
                    continue;
                }
            }

            rv = UnityEngine.Random.Range(0f, 1f);
            if (rv < 0.3f){
                rare = 2;
                level = Mathf.Max(0, GameData.main.stageDone);
                level = StageHelper.GetStageData(level.ToString()).level;
                level = Mathf.Max(level, 1);
                listCur = new List<string>();
                foreach(string rid in listRes){
                    ResHelper.ResData rd = ResHelper.GetResData(rid);
                    if (rd.rare == rare && rd.level <= level){
                        listCur.Add(rid);
                    }
                }
                if (listCur.Count > 0){
                    string selectRid = listCur[UnityEngine.Random.Range(0, listCur.Count)];
                    if (!dict.ContainsKey(selectRid)){
                        dict[selectRid] = 0;
                    }
                    dict[selectRid]++;
                    continue;
                }
            }
            
            // 如果都不满足就放白色的
            rare = 1;
            
            // The rare-1 fallback shares the level limit of the other tiers. If the pool has no
            // candidate at all, the unit is dropped.
            level = Mathf.Max(0, GameData.main.stageDone);
            level = StageHelper.GetStageData(level.ToString()).level;
            level = Mathf.Max(level, 1);
            listCur = new List<string>();
            foreach(string rid in listRes){
                ResHelper.ResData rd = ResHelper.GetResData(rid);
                if (rd.rare == rare && rd.level <= level){
                    listCur.Add(rid);
            }
                }
            if (listCur.Count > 0){
                string selectRid = listCur[UnityEngine.Random.Range(0, listCur.Count)];
                if (!dict.ContainsKey(selectRid)){
                    dict[selectRid] = 0;
                }
                dict[selectRid]++;
            }
        }
        // Units of the same id have already been merged, so the list gets one entry per id with
        // the summed count.
        foreach(string key in dict.Keys){
            GameData.main.listShopBuy.Add(new ItemInShopInfo{
                id = key,
                num = dict[key],
                isEquipment = false
            });
        }
    }

    public static void ShopBuyResFromShop(string resId, int num = 1){
        ResHelper.ResData rd = ResHelper.GetResData(resId);
        // Affordability is checked for the full requested amount, even if fewer units are listed.
        if (rd.price * num > GameData.main.money){
            return;
        }
        int n = num;
        foreach(ItemInShopInfo ii in GameData.main.listShopBuy){
            if (ii.id == resId){
                // Takes from matching entries in order, paying per unit actually taken, until n is
                // met or the entries run out. Stored amounts pass through the GetResMax clamp.
                int addv = Math.Min(n, ii.num);
                GameData.main.money -= rd.price * addv;
                ii.num -= addv;
                n -= addv;
                StoreRes(resId, addv);
                if (n <= 0){
                    break;
                }
            }
        }
        // Removes entries that were bought empty.
        AdjustShopBuyList(); 
    }

    public static void AdjustShopBuyList(){
        for (int i = GameData.main.listShopBuy.Count - 1; i >= 0; i--){
            if (GameData.main.listShopBuy[i].num <= 0){
                GameData.main.listShopBuy.RemoveAt(i);
            }
        }
    }
   
    /// <summary>
    /// Counts distinct equipment ids with at least one in stock. When type is not empty, only ids
    /// whose store-type name equals it are counted.
    /// </summary>
    public static int GetEquipmentTypeNumInStorage(string type = ""){
        int ret = 0;
        foreach(string eid in GameData.dictEquipment.Keys){
            if (GameData.dictEquipment[eid] >= 1){
                if (type == ""){
                    ret += 1;
                } else if (EquipmentHelper.GetStoreTypeName(EquipmentHelper.GetEquipmentData(eid).storeType) == type){
                    ret += 1;
                }
            }
        }
        return ret;
    }

    public static int GetResTypeNumInStorage(){
        int ret = 0;
        foreach(string rid in GameData.dictRes.Keys){
            // Counts distinct resources with at least one whole unit. A fractional stock below 1
            // doesn't count.
            if (GameData.dictRes[rid] >= 1){
                ret += 1;
            }
        }
        return ret;
    }

    public static int GetFarmTeamNumMax(){
        // The count rises every 20 stages cleared. stageDone 0 gives 1, 9 gives 2, and 29 gives 3.
        return (GameData.main.stageDone + 11) / 20 + 1;
    }
    public static int GetFarmTeamNum(){
        return GameData.main.listFarmStatus.Count;
    }

    public static int GetFarmTime(int stageId){
        // One hour for every ten stages. stageId 0–9 gives 3600, and 10–19 gives 7200.
        return (stageId + 10) / 10 * 3600;
    }

    public static int GetHeroLevelMax(){
        return 60;
    }

    public static int GetFormTeamCost(int stageId, DialogFormTeam.TeamType tt){
        // Stage id 9999 is priced from stageInfinite (at least 1) instead of the bands. For
        // example stageInfinite 3 gives 12000 before rounding.
        if (stageId == 9999){
            return Util.MakeNumberG2(Mathf.Max(1, GameData.main.stageInfinite) * 4000);
        }
        int cost = 0;
        // Three bands. Stage 3 costs 30, stage 10 costs 1050, and stage 30 costs 6000.
        if (stageId < 5){
            cost = stageId * 10;
        } else if (stageId < 30){
            cost = stageId * 100 + 50;
        } else {
            cost = stageId * 200;
        }
        // "saodang" runs pay a quarter, with integer division, before MakeNumberG2.
        if (tt == DialogFormTeam.TeamType.saodang){
            // 扫荡时候便宜一些
            cost /= 4;
        }
        cost = Util.MakeNumberG2(cost);
        return cost;
    }

    public static List<string> GetAvailableMajorIdByType(string type){
        // 职业已经买了的才能招募到
        List<string> list = MajorHelper.GetMajorIdByType(type);
        // Walks backward so that RemoveAt doesn't skip entries. A major stays only if it is bought
        // and its unlockStage is at most stageDone.
        for (int i = list.Count - 1; i>= 0; i--){
           if (GameData.main.listMajorBought.IndexOf(list[i]) == -1){
                list.RemoveAt(i);
           } else if (MajorHelper.GetMajorData(list[i]).unlockStage > GameData.main.stageDone){
                list.RemoveAt(i);
           }
        }
        return list;
    }

    public static string GetRandomEquipment(string eType, int level, DialogFormTeam.TeamType tt){
        // 随机获得装备
        List<string> list = new List<string>();
        // Candidates are invented items of the requested slot whose batch flag is set. They are
        // ordered by levelNeed, highest first. The level argument is not read.
        foreach(string eid in GameData.main.listEquipmentInvented){
            if (EquipmentHelper.GetEquipmentData(eid) == null){
                continue;
            }
            if (EquipmentHelper.GetEquipmentData(eid).equipmentType != eType){
                continue;
            }
            if (!EquipmentHelper.GetEquipmentData(eid).batch){
                continue;
            }
            bool inserted = false;
            for (int i = 0; i < list.Count; i++){
                if (EquipmentHelper.GetEquipmentData(eid).levelNeed > EquipmentHelper.GetEquipmentData(list[i]).levelNeed){
                    list.Insert(i, eid);
                    inserted = true;
                    break;
                }
            }
            if (!inserted){
                list.Add(eid);
            }
        }
        // A single candidate is returned as is, with no tier cut and no rarity suffix.
        if (list.Count == 1){
            return list[0];
        } else if (list.Count > 1){
            // 人气越高，冒险者装备越好
            int fr = (int)(100 * GameData.main.fame / GetFameMax()) / 30;  // 0,1,2
            // The fame percentage, in whole numbers, is divided by 30. That gives 0 below 30%, 1
            // below 60%, 2 below 90% and 3 at 90% or above, so full fame ends with fr 0. Low fame
            // thus means a large fr.
            fr = 3 - fr; // 3,2,1
            // The cut below keeps this many of the top levelNeed tiers. "kaihuang" teams add fr,
            // so low fame widens the pool down into lower-level gear.
            int tiersLeft = 2;
            if (tt == DialogFormTeam.TeamType.kaihuang){
                // 只有普通模式才会增加等级的层次
                tiersLeft += fr;
                for (int i = list.Count - 1; i >= 0; i--){
                    if (!EquipmentHelper.GetEquipmentData(list[i]).batch){
                        list.RemoveAt(i);
                    }
                }
            }

            // This keeps the items from the top distinct levelNeed tiers only. The entry where tiersLeft
            // turns negative, and every entry after it, is cut.
            int last = -10;
            int keepCount = list.Count;
            for (int i = 0; i < list.Count; i++){
                EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(list[i]);
                if (ed.levelNeed != last){
                    last = ed.levelNeed;
                    tiersLeft -= 1;
                }
                if (tiersLeft < 0){
                    keepCount = i;
                    break;
                }
            }
            while (list.Count > keepCount){
                list.RemoveAt(keepCount);
            }
            if (list.Count == 0){
                return "";
            }
            string eid = list[UnityEngine.Random.Range(0, list.Count)];
            // Items below rarity 3 get a "-1" suffix when a 0–3 draw is at least fr. That means 3
            // in 4 at fr 1, 1 in 4 at fr 3, and always at fr 0.
            if ((EquipmentHelper.GetEquipmentData(eid).rare < 3) && UnityEngine.Random.Range(0, 4) >= fr){
                eid = eid + "-1";
            }
            return eid;
        }
        return "";
    }

    public static Hero GenRandomHero(int stageId, DialogFormTeam.TeamType tt, string majorType = ""){
        // Uses the same fame-to-fr mapping as GetRandomEquipment, where a high fame gives a small
        // fr.
        int fr = (int)(100 * GameData.main.fame / GetFameMax()) / 30;  // 0,1,2
        fr = 3 - fr; // 3,2,1
        // Outside "kaihuang" the spread is halved: 3 or 2 become 1, and 1 becomes 0.
        if (tt != DialogFormTeam.TeamType.kaihuang){
            fr /= 2;
        }
        // Stage id 9999 forces fr 0. That gives the highest major level, the top hero level and a
        // full equipment set.
        if (stageId == 9999){
            fr = 0;
        }

        Hero ret = new Hero();
                
        string type = majorType;
        // With no type given, one of four types is picked through Util.RandomList with equal
        // weights.
        if (string.IsNullOrEmpty(type)){
            int ti = Util.RandomList(new List<float>{
                1f,
                1f,
                1f,
                1f
            });
            switch(ti){
                case 0:
                    type = "坦克";
                    break;
                case 1:
                    type = "近战";
                    break;
                case 2:
                    type = "远程";
                    break;
                case 3:
                    type = "治疗";
                    break;
            }
        }
        // 根据属性摇奖
        List<string> listMajor = GetAvailableMajorIdByType(type);
        // Collects the distinct major levels available for the type, ordered highest first.
        List<int> majorLevels = new List<int>();
        foreach(string mid in listMajor){
            MajorHelper.MajorData md = MajorHelper.GetMajorData(mid);
            if (majorLevels.IndexOf(md.level) == -1){
                bool inserted = false;
                for (int i = 0; i < majorLevels.Count; i++){
                    if (md.level > majorLevels[i]){
                        majorLevels.Insert(i, md.level);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted){
                    majorLevels.Add(md.level);
                }
            }
        }
        int fn = 2;
        // The number of top levels kept. It is 2, or for "kaihuang" 2 + fr/2: 3 when fr is 2 or 3.
        if (tt == DialogFormTeam.TeamType.kaihuang){
            fn += fr / 2;
        }
        while (majorLevels.Count > fn){
            majorLevels.RemoveAt(majorLevels.Count - 1);
        }
        // If listMajor is empty, majorLevels is empty and this index throws.
        int selectLevel = majorLevels[0];
        if (fr > 0){
            // fr 0 keeps the highest level. At fr 1 a 40% Util.RandomRate check also keeps it.
            // Otherwise one of the kept levels is drawn at random.
            if (fr == 1 && Util.RandomRate(0.4f)){

            } else {
                selectLevel = majorLevels[UnityEngine.Random.Range(0, Mathf.Min(fn, majorLevels.Count))];
            }
        }
        // Narrows the majors to the chosen level. The hero's major is then drawn from what
        // remains.
        for (int i = listMajor.Count - 1; i >= 0; i--){
            if (MajorHelper.GetMajorData(listMajor[i]).level != selectLevel){
                listMajor.RemoveAt(i);
            }
        }

        ret.name = GetRandomHeroName();
        ret.majorId = listMajor[UnityEngine.Random.Range(0, listMajor.Count)];
        // 最大级别是 1 + lv
        int mlvl = GetHeroLevelMax(GameData.GetBuildingData("lvdian").level);
        // The integer Range excludes its upper bound, so the level runs from max(1, mlvl−fr) to
        // mlvl inclusive. For example "lvdian" 5 gives mlvl 6, and fr 2 gives 4 to 6.
        ret.level = UnityEngine.Random.Range(Math.Max(1, (mlvl - fr)), mlvl + 1);

        // 随机装备和强化
        ret.listEquipments.Clear();
        // Every slot gets an entry, so listEquipments stays aligned with the major's slot list.
        // "消耗品" slots are filled with "".
        foreach(string eType in ret.GetMajorData().listEquipmentSlots){
            if (eType == "消耗品"){
                ret.listEquipments.Add("");
                continue;
            }
            if (fr == 0){
                ret.listEquipments.Add(GetRandomEquipment(eType, ret.level, tt));
            } else {
                // With fr above 0, each slot is filled through an 85% Util.RandomRate check, and
                // otherwise left empty.
                if (Util.RandomRate(0.85f)){
                    ret.listEquipments.Add(GetRandomEquipment(eType, ret.level, tt));
                } else {
                    ret.listEquipments.Add("");
                }
            }
        }
        
        // 随机属性
        float r = UnityEngine.Random.Range((float)(0 - fr), (3 - fr));
        // r is drawn from fr below 0 up to 3−fr. At fr 0 it lies between 0 and 3, so a buff comes
        // when r > 1. At fr 3 it lies between −3 and 0, so no buff is possible, and a debuff needs
        // r < −1, a "kaihuang" team and stageId 5 or more.
        string strWord = "";
        if (r > 1){
            strWord = GetRandomBornBuff();
        } else if (r < -1 && tt == DialogFormTeam.TeamType.kaihuang && stageId >= 5){
            strWord = GetRandomBornDeBuff();
        }
        // Only a non-empty word is added. Heroes with no buff or debuff keep an empty extra-word
        // list from this method.
        if (strWord != ""){
            ret.listAdditionWords.Add(strWord);
        }
        return ret;
    }

    public static string GetRandomBornBuff(){
        List<string> listAll = WordHelper.GetAllWordOrigin();
        
        List<string> list = new List<string>();
        foreach(string word in listAll){
            WordHelper.WordData wd = WordHelper.GetWordData(word);
            if (!wd.isBorn){
                continue;
            }
            if (wd.strColor == "debuff" || wd.strColor == "dot"){
                continue;
            }
            list.Add(word);
        }
        if (list.Count == 0){
            return "";
        }
        // Birth words other than "debuff" or "dot" colours, with a strength suffix. The integer
        // Range upper bound is exclusive, so stageDone 19 gives 1 to 3.
        return list[UnityEngine.Random.Range(0, list.Count)] + "-" + UnityEngine.Random.Range(1, 2 + (GameData.main.stageDone + 1) / 10);
    }

    public static string GetRandomBornDeBuff(){
        List<string> listAll = WordHelper.GetAllWordOrigin();
        
        List<string> list = new List<string>();
        foreach(string word in listAll){
            WordHelper.WordData wd = WordHelper.GetWordData(word);
            if (!wd.isBorn){
                continue;
            }
            if (wd.strColor == "buff" || wd.strColor == "hot"){
                continue;
            }
            list.Add(word);
        }
        if (list.Count == 0){
            return "";
        }
        // The mirror of GetRandomBornBuff. It keeps birth words that are not "buff" or "hot" and
        // uses the same strength range.
        return list[UnityEngine.Random.Range(0, list.Count)] + "-" + UnityEngine.Random.Range(1, 2 + (GameData.main.stageDone + 1) / 10);
    }
    
    public static List<Hero> GenHeros(int stageId, DialogFormTeam.TeamType tt){
        List<Hero> list = new List<Hero>();
        // Eight heroes. The first four have fixed types, while indices 4–7 leave the type empty,
        // so GenRandomHero picks each of them at random.
        for (int i = 0; i < 8; i++){
            string type = "";
            switch (i){
                case 0:
                    type = "坦克";
                    break;
                case 1:
                    type = "治疗";
                    break;
                case 2:
                    type = "近战";
                    break;
                case 3:
                    type = "远程";
                    break;
            }
            list.Add(GenRandomHero(stageId, tt, type));
        }
        return list;
    }

    public static string GetRandomHeroName(){
        // 姓列表
        List<string> listLastName = new List<string>{
            "赵", "钱", "孙", "李", "王", "张", 
            "章", "孔", "罗", "刘", "欧阳", "公孙", "金", "吴", 
            "蔡", "武", "宋", "朱", "高", "戴", "何", "马", "于", "余"
        };
        List<string> listFirstName = new List<string>{
            "一", "二", "三", "四", "大", "宇", "广", "亮", "光",
            "静", "亭", "方", "房", "龙", "志", "菊", "比", "前",
            "元", "智", "朝", "超", "东", "洞", "冬", "夏", "秋",
            "春", "雨", "玉", "丞", "诚", "白", "百", "合", "锡", 
            "铁", "刚", "峰", "越"
        };
        string name = "";
        // One surname, one given character, and with about even odds a second given character.
        name += listLastName[UnityEngine.Random.Range(0, listLastName.Count)];
        name += listFirstName[UnityEngine.Random.Range(0, listFirstName.Count)];
        if (UnityEngine.Random.Range(0f, 1f) > 0.5f){
            name += listFirstName[UnityEngine.Random.Range(0, listFirstName.Count)];
        }
        return name;
    }

    public static float GetFormTeamTimeSpanMin(){
        return 3;
    }

    public static float GetFormTeamTimeSpanMax(){
        return 5 ;
    }

    public static int GetFormTeamRefreshCost(int stageId, int times){
        if (stageId == 9999){
            // The cost grows with the square of refreshes so far. Stage 4 after 2 refreshes gives
            // 5·5·9 = 225. Stage id 9999 uses stageInfinite (at least 1) in place of stageId+1.
            return Util.MakeNumberG2(Mathf.Max(1, GameData.main.stageInfinite) * 5 * (int)Mathf.Pow(times + 1, 2));
        }
        return Util.MakeNumberG2((stageId + 1) * 5 * (int)Mathf.Pow(times + 1, 2));
    }

    public static int GetMonsterDropMoney(int level, bool isElite, bool isBoss){
        // The elite and boss factors stack. A level-5 elite boss gives 50·2·4 = 400.
        int res = level * 10;
        if (isElite){
            res *= 2;
        }
        if (isBoss){
            res *= 4;
        }
        return res;
    }

    public static void RebuildLayout(RectTransform rect){
        if (rect == null){
            return;
        }
        // Forces the layout of this rect to be recomputed now instead of at the next layout pass.
        // A null rect is ignored.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
    }

    /// <summary>
    /// A coroutine; it does nothing unless run through StartCoroutine. It rebuilds once, then keeps
    /// rebuilding at the end of each frame while the rect still has zero width.
    /// </summary>
    public static IEnumerator UpdateLayout(RectTransform rect){
        RebuildLayout(rect);
        yield return new WaitForEndOfFrame();
        while(rect.rect.width == 0){
            RebuildLayout(rect);
            yield return new WaitForEndOfFrame();
        }
    }

    public static List<string> GetMajorsInStore(){
        // 买了的不能买 注意！地图上开出来的才可以买
        List<string> list = new List<string>();
        // Offers majors that aren't bought yet, are unlocked by stageDone, and have every
        // listPreMajor entry bought.
        foreach(string mid in MajorHelper.GetAllMajors()){
            if (GameData.main.listMajorBought.IndexOf(mid) >= 0){
                // 已经买了
                continue;
            }
            MajorHelper.MajorData md = MajorHelper.GetMajorData(mid);
            if (md.unlockStage > GameData.main.stageDone){
                // 还没解锁
                continue;
            }
            bool missingPre = false;
            foreach(string m in md.listPreMajor){
                if (GameData.main.listMajorBought.IndexOf(m) == -1){
                    // 前提没买
                    missingPre = true;
                }
            }
            if (missingPre){
                continue;
            }
            list.Add(mid);
        }
        return list;
    }

    public static int GetMajorBoughtCost(int level, int type = 1){
        // 金币 0，点 1，心愿 2
        if (type == 0){
            // Gold prices for levels 1–6. Level 1 costs 1, and level 2 costs 10000. Any other
            // level falls out of the switch and ends at the final return.
            switch(level){
                case 1:
                    return level;
                case 2:
                    return level * 5000;
                case 3:
                    return 100000;
                case 4:
                    return 500000;
                case 5:
                    return 1000000;
                case 6:
                    return 3000000;
            }
        }
        // Level 1 costs 0 and level 3 costs 98.
        if (type == 1){
            return (level - 1) * 49;
        }
        // Any type other than 0 or 1, and type 0 at an unlisted level, returns the level itself.
        return level;
    }

    public static List<Monster> GetAllMonsterShown(){
        // 所有展示的怪物
        List<Monster> list = new List<Monster>();
        // Reads Stage.currentStage, so a stage must be loaded. A map unit counts when its fogState
        // is non-zero and it holds a monster.
        foreach(MapData.MapUnit mu in Stage.currentStage.mapData.listData){
            if (mu.fogState != 0 && mu.monster != null){
                list.Add(mu.monster);
            }
        }
        return list;
    }

    public static bool IsBuildingEnable(string id){
        if (id == "wood" || id == "mine" || id == "cloth" || id == "leather" || id == "herb" || id == "food"){
            // Each building unlocks when a building earlier in the chain has a level above 0 or a
            // startUpgradeTime of 0 or more. Resource buildings follow "lvdian", the workshop
            // follows any resource building, and the stores follow the workshop.
            return GameData.GetBuildingData("lvdian").level > 0 || GameData.GetBuildingData("lvdian").startUpgradeTime >= 0;
        } else if (id == "workshop"){
            return GameData.GetBuildingData("mine").level > 0  || GameData.GetBuildingData("mine").startUpgradeTime >= 0 || 
            GameData.GetBuildingData("wood").level > 0  || GameData.GetBuildingData("wood").startUpgradeTime >= 0 ||
            GameData.GetBuildingData("cloth").level > 0  || GameData.GetBuildingData("cloth").startUpgradeTime >= 0 ||
            GameData.GetBuildingData("leather").level > 0  || GameData.GetBuildingData("leather").startUpgradeTime >= 0 ||
            GameData.GetBuildingData("herb").level > 0  || GameData.GetBuildingData("herb").startUpgradeTime >= 0 ||
            GameData.GetBuildingData("food").level > 0  || GameData.GetBuildingData("food").startUpgradeTime >= 0;
        } else if (id == "weapon" || id == "armor" || id == "jewelry" || id == "grocery"){
            if (id == "jewelry"){
                // "jewelry" ignores the workshop and unlocks once stageDone reaches 9.
                return GameData.main.stageDone >= 9;
            }
            return GameData.GetBuildingData("workshop").level > 0  || GameData.GetBuildingData("workshop").startUpgradeTime >= 0;
        } else if (id == "store"){
            return GameData.GetBuildingData("weapon").level > 0  || GameData.GetBuildingData("weapon").startUpgradeTime >= 0 ||
            GameData.GetBuildingData("armor").level > 0  || GameData.GetBuildingData("armor").startUpgradeTime >= 0 ||
            GameData.GetBuildingData("jewelry").level > 0  || GameData.GetBuildingData("jewelry").startUpgradeTime >= 0 ||
            GameData.GetBuildingData("grocery").level > 0  || GameData.GetBuildingData("grocery").startUpgradeTime >= 0 ;
        } else if (id == "zhiye"){
            return GameData.GetBuildingData("shop").level > 0 || GameData.GetBuildingData("shop").startUpgradeTime >= 0;
        }
        // Ids not named in the chain are always enabled.
        return true;
    }
    
    public static int GetCurrentStageMonsterLevel(){
        // Negative stageDone is raised to 0, so the level of the first stage is read.
        return StageHelper.GetStageData(Mathf.Max(GameData.main.stageDone, 0).ToString()).level;
    }

    /// <summary>
    /// Builds one order for a tier. Tiers 0–3 draw from invented items near or below the stage
    /// level, and tiers 4 and up draw from items not yet invented. Odd tiers, and half of tier 6,
    /// may ask for a higher rarity.
    /// </summary>
    public static Quest GenQuest(int level){
        // level 0 1 2 3(普通)  4 5(困难) 6 7(地狱) 8 9(噩梦)
        // 有概率从0 - 3通关了以后随机出1或2或3
        if (level > 3 && UnityEngine.Random.Range(0f, 1f) > 0.6f){
            // Above tier 3 there is a 40% chance of falling back to a random tier from 0 to 3. The
            // result then carries the lower tier.
            return GenQuest(UnityEngine.Random.Range(0, 4));
        }
        string[] arAdj = new string[]{"东方的", "西方的", "南方的", "北方的", "遥远的", "国王的", "公爵的", "侯爵的"};
        string[] arNoun = new string[]{"军备","战争", "商队", "婚礼", "危机", "进军", "战役", "叛乱"};
        string[] arDesc = new string[]{
            "战争一触即发，现在需要大量军备提升军力，不要放过这个发财的机会", 
            "大炮一响，黄金万两。战争已经打响，直到一方屈。这是个发战争财的好机会", 
            "商队往来各地交易特产品...包括军火", 
            "盛大的贵族婚礼将要举行，这是个不错的发财机会", 
            "战争一触即发，现在需要大量军备提升军力，不要放过这个发财的机", 
            "战争一触即发，现在需要大量军备提升军力，不要放过这个发财的机", 
            "大炮一响，黄金万两。战争已经打响，直到一方屈。这是个发战争财的好机会", 
            "大炮一响，黄金万两。战争已经打响，领主正在平叛，叛军也需要更多武器。"};
        int nameAdjIndex = UnityEngine.Random.Range(0, arAdj.Length);
        int nameNounIndex = UnityEngine.Random.Range(0, arNoun.Length);
        string need = "";

        // 获得所有装备的id
        List<string> allEquip = EquipmentHelper.GetAllEquipmentId();

        // 删除稀有度差距过大的
        for (int i = allEquip.Count - 1; i >= 0; i--){
            // Items with rarity above 4 are never requested.
            if (EquipmentHelper.GetEquipmentData(allEquip[i]).rare > 4){
                allEquip.RemoveAt(i);
            }
        }

        // Finds the stage index that matches the current monster level and uses it as the level
        // scale for levelNeed.
        int clevel = GetLevelByMonsterLevel(GetCurrentStageMonsterLevel());
        int levelNeed = 0;

        // 根据level 选取等级需求段
        if (level == 0 || level == 1){
            // Tiers 0–1 ask for invented items at or below max(5, clevel−5).
            levelNeed = Mathf.Max(5, clevel - 5);
            for (int i = allEquip.Count - 1; i >= 0; i--){
                if (GameData.main.listEquipmentInvented.IndexOf(allEquip[i]) < 0){
                    // 没有发明的
                    allEquip.RemoveAt(i);
                } else if(EquipmentHelper.GetEquipmentData(allEquip[i]).levelNeed > levelNeed){
                    allEquip.RemoveAt(i);
                }
            }
        } else if (level == 2 || level == 3){
            // Tiers 2–3 ask for invented items within 3 levels of clevel either way. For example
            // clevel 10 allows levelNeed 7 to 13.
            levelNeed = clevel;
            for (int i = allEquip.Count - 1; i >= 0; i--){
                if (GameData.main.listEquipmentInvented.IndexOf(allEquip[i]) < 0){
                    // 没有发明的 
                    allEquip.RemoveAt(i);
                } else {
                    EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(allEquip[i]);
                    if (ed.levelNeed > (levelNeed + 3) || ed.levelNeed < (levelNeed - 3)){
                        allEquip.RemoveAt(i);
                    }
                }
            }
        } else if (level == 4 || level == 5){
            // Tiers 4–5 ask for items not yet invented whose levelNeed is at or below clevel. Tier
            // 6 and up ask for uninvented items above clevel.
            levelNeed = clevel;
            // 困难需求是没有的东西
            for (int i = allEquip.Count - 1; i >= 0; i--){
                if (GameData.main.listEquipmentInvented.IndexOf(allEquip[i]) >= 0){
                    allEquip.RemoveAt(i);
                } else if(EquipmentHelper.GetEquipmentData(allEquip[i]).levelNeed > levelNeed){
                    allEquip.RemoveAt(i);
                }
            }
        } else {
            levelNeed = clevel;
            // 噩梦级需求是没有的东西
            for (int i = allEquip.Count - 1; i >= 0; i--){
                if (GameData.main.listEquipmentInvented.IndexOf(allEquip[i]) >= 0){
                    allEquip.RemoveAt(i);
                } else if(EquipmentHelper.GetEquipmentData(allEquip[i]).levelNeed <= levelNeed){
                    allEquip.RemoveAt(i);
                }
            }
        }

        if (allEquip.Count == 0){
            // When no candidate fits, the tier is lowered by one, down to level 0, where there is
            // no order to give.
            if (level == 0){
                return null;
            }
            return GenQuest(Mathf.Max(0, level - 1));
        }
        
        string selectEid = allEquip[UnityEngine.Random.Range(0, allEquip.Count)];

        // 是不是要加级
        int curRare = 0;
        // The selected id has no dash here, so the bonus is always measured from the base item.
        if (selectEid.IndexOf('-') == -1){
        EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(selectEid);
            // The target rarity is 4 with 5% odds, otherwise 3 with 20% of the rest, otherwise 2.
            // A suffix is added only when the target beats the base rarity and the item is not
            // grocery. For example base rare 1 with target 3 becomes "id-2" with curRare 2.
            if (level == 1 || level == 3 || level == 5 || (level == 6 && UnityEngine.Random.Range(0f, 1f) > 0.5)){
                int selectRare = 2;
                if (UnityEngine.Random.Range(0f, 1f) < 0.05f){
                    selectRare = 4;
                } else if (UnityEngine.Random.Range(0f, 1f) < 0.2f){
                    selectRare = 3;
                }
                if (selectRare > ed.rare && ed.storeType != EquipmentHelper.StoreType.grocery){
                    curRare = selectRare - ed.rare;
                    selectEid = selectEid + "-" + curRare;
                }
            }
        }
        
        // 获得装备数量 根据价格 和级别 和level 随机
        int selectNum = 20 + GameData.main.stageDone * 2;
        // The count starts at 20 + 2·stageDone and is divided by (1+curRare), then by (1+level).
        // For example stageDone 10, curRare 0 and tier 2 give 40/3 = 13.
        selectNum /= (1 + curRare);
        selectNum /= (1 + level);
        EquipmentHelper.EquipmentData selectData = EquipmentHelper.GetEquipmentData(selectEid);
        if (selectData.rate > 1){
            selectNum = (int)(selectNum / selectData.rate);
        }
        selectNum = Mathf.Max(1, selectNum);

        // 级别调整数量
        int rare = selectData.rare;
        // Scales by the rarity read for the selected id. 13 at rarity 2 becomes 10.
        switch(rare){
            case 2:
                selectNum = selectNum * 4 / 5;
                break;
            case 3:
                selectNum /= 2;
                break;
            case 4:
                selectNum /= 5;
                break;
            default:
                break;
        }

        // The integer Range excludes its upper bound, so this adds rare−1 to rare+2. At rarity 2
        // that is 1 to 4.
        selectNum += UnityEngine.Random.Range(rare - 1, rare + 3);
        // Rarity-4 orders are halved and then passed through Util.FixValue with 3 and 6 before the
        // final MakeNumberG2.
        if (rare == 4){
            // 要求过低
            selectNum /= 2;
            selectNum = Util.FixValue(selectNum, 3, 6);
        }

        selectNum = Util.MakeNumberG2(selectNum);

        need = selectEid + ":" + selectNum;

        string rewardStr = "";
        // The base reward is the unit price times the count. Each rarity step adds a factor of 4,
        // and the tier multiplier follows: 1.1 up to 4.0 for tiers 1–6, with tiers 0 and 7 and up
        // unchanged.
        int reward = EquipmentHelper.GetEquipmentData(selectEid).price * selectNum;
        // 加价和折扣
        reward = (int)(reward * Mathf.Pow(4f, curRare));
        switch(level){
            case 1:
                reward = (int)(1.1f * reward);
                break;
            case 2:
                reward = (int)(1.2f * reward);
                break;
            case 3:
                reward = (int)(1.5f * reward);
                break;
            case 4:
                reward = (int)(2f * reward);
                break;
            case 5:
                reward = (int)(2.7f * reward);
                break;
            case 6:
                reward = (int)(4.0f * reward);
                break;
            default:
                break;
        }

        string rewardName = "";
        int rewardNum = 0;

        // 一定没有装备
        int ind = UnityEngine.Random.Range(0, 3);
        // ind 0 or 1 each come with a 1 in 3 chance. A 2 is redrawn from 4–7, or from 4–11 for
        // tier 3 and up, where the larger boxes and posters sit.
        if (ind == 2){
            int indMax = 8;
            if (level >= 3){
                indMax = 12;
            }
            ind = UnityEngine.Random.Range(4, indMax);
        }

        switch(ind){
            case 0:
                rewardName = "黑市券";
                // "黑市券" scales with reward and is divided by the stage factor stageDone/12 (at
                // least 1), then held between 10 and 120. A reward of 600000 at stageDone 24 gives
                // 200/2 = 100.
                rewardNum = Mathf.Max(10, reward / 3000 / Mathf.Max(1, GameData.main.stageDone / 12));
                rewardNum = Mathf.Min(rewardNum, 120);
                break;
            case 1:
                rewardName = "金币";
                rewardNum = (int)(reward * 1.5f);
                break;
            case 2:
            case 3:
                break;
            case 4:
                rewardName = "小人气箱";
                rewardNum = Util.FixValue(reward / 15000, 2, 20);
                break;
            case 5:
                rewardName = "小冒险祭海报";
                rewardNum = Util.FixValue(reward / 15000, 2, 20);
                break;
            case 6:
                rewardName = "优秀图纸宝箱";
                rewardNum = Util.FixValue(reward / 5000, 2, 30);
                break;
            case 7:
                rewardName = "优秀装备宝箱";
                rewardNum = Util.FixValue(reward / 15000, 2, 20);
                break;
            case 8:
                rewardName = "精良图纸宝箱";
                rewardNum = Util.FixValue(reward / 15000, 2, 30);
                break;
            case 9:
                rewardName = "精良装备宝箱";
                rewardNum = Util.FixValue(reward / 25000, 2, 30);
                break;
            case 10:
                rewardName = "中人气箱";
                rewardNum = Util.FixValue(reward / 80000, 2, 20);
                break;
            case 11:
                rewardName = "中冒险祭海报";
                rewardNum = Util.FixValue(reward / 30000, 2, 20);
                break;
        }
        rewardNum = Util.MakeNumberG2(rewardNum);
        // A missing reward name or a count of 0 or less throws the draw away. The order is
        // regenerated at a random tier from 0 to 6.
        if (rewardName == "" || rewardNum <= 0 || selectNum <= 0){
            return GenQuest(UnityEngine.Random.Range(0, 7));
        }
        rewardStr = rewardName + ":" + rewardNum;
        // Expiry is 24 hours times (0.75 + 0.25·tier) from now. Tier 0 lasts 64800 and tier 3
        // lasts 129600.
        return new Quest{
            questLevel = level,
            ExpireTime = (int)(GameData.main.time + 24 * 3600 * (0.75 + 0.25 * level)),
            name = arAdj[nameAdjIndex] + arNoun[nameNounIndex],
            desc = arDesc[nameNounIndex],
            strNeed = need,
            strReward = rewardStr
        };
    }

    public static void RefreshQuests(){
        // 首先删除过期的

        for (int i = GameData.main.listQuests.Count - 1; i >= 0; i--){
            // Drops orders whose expiry is already behind GameData.main.time before any new order
            // is counted.
            if (GameData.main.listQuests[i].ExpireTime < GameData.main.time){
                GameData.main.listQuests.RemoveAt(i);
            }
        }

        // The number of order slots grows by one every five stages cleared. stageDone 10 gives 4
        // slots, for tiers 0–3.
        int qmax = Mathf.Max(1, 2 + GameData.main.stageDone / 5);

        if (GameData.main.listQuests.Count >= qmax){
            return;
        }
        // Fills the lowest missing tier first. It adds at most one order per call and saves right
        // after adding it.
        for (int i = 0; i < qmax; i++){
            bool found = false;
            foreach(Quest q in GameData.main.listQuests){
                if (q.questLevel == i){
                    found = true;
                    break;
                }
            } 
            if (!found){
                // GenQuest may fall back to a lower tier, so the stored questLevel can differ from
                // i. A later call may then find tier i still missing.
                Quest q = GameHelper.GenQuest(i);
                if (q != null){
                    GameData.main.listQuests.Add(q);
                    GameData.Save();
                    return;
                } else {
                    Debug.LogError("generate quest fail, level:" + i);
                }
            
            }
        }
    }

    public static string GetTips(){
        List<string> listTips = new List<string>{
            "不喜欢的冒险者可以长按更换",
            "高人气可以吸引高水平的冒险者",
            "长按冒险者查看冒险者的详情",
            "人气通过卖装备获得",
            "注意给混子换好点装备",
            "坦克职业为团队提供更多地防御", 
            "坦克和治疗的伤害较低", 
            "有些属性是无法叠加的哦", 
            "首领精英受有害状态的时间较短", 
            "冒险者会私下买研究过的装备", 
            "人气越高冒险者等级越高", 
            "清光所有的敌人会得到额外宝箱", 
            "人气越高冒险者装备越好", 
            "战斗打不过还可以跑哦", 
            "注意甄别应征者中的混子",
            "不做美工的策划不是好程序员",
            "出售低级商品得到的人气较少"
            };
        // Tips unlock two at a time as stages are cleared. stageDone 0 shows the first 2, and the
        // limit stops at the list size.
        int itipsEnd = 2 + 2 * Mathf.Max(0, GameData.main.stageDone);
        itipsEnd = Mathf.Min(listTips.Count, itipsEnd);
        return listTips[UnityEngine.Random.Range(0, itipsEnd)];
    }

    public static bool IsQuestItem(string id, bool acc = true){
        // Each order's strNeed is "id:count", so the part before the colon is compared.
        foreach(Quest q in GameData.main.listQuests){
            string eid = (q.strNeed.Split(':'))[0];
            // The exact mode matches only the full id. The loose mode also matches an order for
            // any "id-N" rarity variant of a base id.
            if (acc){
                if (eid == id){
                    return true;
                }
            } else {
                if (eid == id){
                    return true;
                } else if (eid.IndexOf(id + "-") == 0){
                    return true;
                }
            }
        }
        return false;
    }

    public static string GenAnEquipment(int levelMin, int levelMax){
        List<EquipmentHelper.EquipmentData> list = new List<EquipmentHelper.EquipmentData>();
        List<string> allE = EquipmentHelper.GetAllEquipmentId();
        // Candidates are non-grocery items with levelNeed between levelMin and levelMax inclusive.
        for (int i = allE.Count - 1; i>= 0; i--){
            EquipmentHelper.EquipmentData ed = EquipmentHelper.GetEquipmentData(allE[i]);
            if (ed.levelNeed >= levelMin && ed.levelNeed <= levelMax 
            && ed.storeType != EquipmentHelper.StoreType.grocery){
                list.Add(ed);
            }
        }
        if (list.Count == 0){
            Debug.LogError("can not gen avaliable equipment");
            return list[0].id;
        }
        EquipmentHelper.EquipmentData eSelect = list[UnityEngine.Random.Range(0, list.Count)];
        float r = UnityEngine.Random.Range(0f, 1f);
        // 装备的稀有度等级
        if (eSelect.rare > 4){
            // 神器几率1%
            if (r < 0.01f){
                // Rarity above 4 is given with 1% odds. Otherwise the result is "", which
                // GetStageReward treats as a retry.
                return eSelect.id;
            } else {
                return "";
            }
        } else if (eSelect.rare == 4){
            return eSelect.id;
        } else {
            // 获得装备的稀有度
            int rr = 1;
            // Draws a target rarity: 4 with 2%, 3 with 8%, and otherwise 2.
            if (r < 0.02f){
                rr = 4;  // 2%
            } else if (r < 0.1f){
                rr = 3; // 8%
            } else {
                rr = 2; // 90%
            }
            // Only a lower base rarity gets the difference as a suffix. Base rare 1 with target 2
            // becomes "id-1", while base rare 3 with target 2 stays plain.
            if (eSelect.rare < rr){
                return eSelect.id + "-" + (rr - eSelect.rare);
            }
            return eSelect.id;
        }
    }

    public static Dictionary<string, int> GetStageReward(int level, int count){
        Dictionary<string, int> dict = new Dictionary<string, int>();
        while (count > 0){
            count--;
            // The level window runs from max(level−2, 1) to level+1. Level 5 gives 3 to 6.
            int rlow = Mathf.Max(level - 2, 1);
            int rhigh = level + 1;
            string eid = GenAnEquipment(rlow, rhigh);
            // An empty draw gives its count back and draws again, so the result always holds count
            // items.
            if (eid == ""){
                count++;
                continue;
            }
            if (!dict.ContainsKey(eid)){
                dict[eid] = 0;
            }
            dict[eid]++;
        }
        return dict;
    }

    public static int GetMoneyAdvNeedForKaihuangAuto(int stageId){
        // 开荒祭的时候，可以使用黑市券自动完成
        int cost = ((stageId + 1) / 10 + 1) * 12;
        // Stage 5 costs 12 coupons. A stage index ending in 9 triples the cost, so stage 9 costs
        // (10/10+1)·12·3 = 72.
        if (stageId % 10 == 9){
            cost *= 3;
        }
        return cost;
    }

    public static int GetLevelByMonsterLevel(int lv){
        // 至少会启动倒数第2关
        for (int i = 0; i < 40; i++){
            // Returns the index just before the first of stages 0–39 whose monster level exceeds
            // lv, at least 1. If stage 7 is the first to exceed it, the result is 6. If none does,
            // the result is 40.
            if (StageHelper.GetStageData(i + "").level > lv){
                return Mathf.Max(1, i - 1);
            }
        }
        return 40;
    }

    public static bool CanGetSalary(){
        // The date is saved without a time, so it parses as midnight of the claim day. More than
        // one full day has passed from the following midnight on. Stage 4 must also be cleared.
        if ((DateTime.Now - Convert.ToDateTime(GameData.main.lastSalaryDate)).TotalDays > 1 && GameData.main.stageDone >= 4){
            return true;
        }
        return false;
    }
    
    public static void RecieveSalary(){
        Dictionary<string, int> dict = GetSalary(GameData.main.stageInfinite);
        StoreRes(dict);
        DialogGain.main.Show("来自混沌枢纽的签到奖励", dict);
        // The date is stamped after the rewards are stored and shown. CanGetSalary reads only this
        // date.
        GameData.main.lastSalaryDate = DateTime.Now.ToString("yyyy-MM-dd");
    }

    public static Dictionary<string, int> GetSalary(int stage){
        Dictionary<string, int> dict = new Dictionary<string, int>();
        // Scales from stageInfinite plus 1. For stage 29 (st 30) this gives "小冒险祭海报" 3, "金币"
        // 22000, "黑市券" 11, "小人气箱" 5, "图纸碎片" 13, "精良图纸宝箱" 1, "精良装备宝箱" 3 and "精良材料宝箱" 2. Gold stays
        // at 1000 until st reaches 9.
        int st = stage + 1;
        int ka = st / 10;
        int gold = Mathf.Max(1000, (-8 + st) * 1000);
        int market = 5 + st / 5;
        int small = 2 + st / 10;
        int plan = 3 + st / 3;
        int plan2 = st / 30;
        int gift = st / 10;
        int gift2 = st / 15;
        dict["小冒险祭海报"] = ka;
        dict["金币"] = gold;
        dict["黑市券"] = market;
        dict["小人气箱"] = small;
        dict["图纸碎片"] = plan;
        dict["精良图纸宝箱"] = plan2;
        dict["精良装备宝箱"] = gift;
        dict["精良材料宝箱"] = gift2;
        // "底力券" is added only while fewer than 3 are held. Entries computed as 0 are still put in
        // the dictionary.
        if (GetResNum("底力券") < 3){
            dict["底力券"] = 1;
        }
        return dict;
    }
}

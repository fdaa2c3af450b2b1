/*
 * Holds the whole save state in one static instance, main, and advances the idle economy in real
 * time. Go measures wall-clock seconds since its last call and passes whole seconds to AddSeconds.
 * AddSeconds adds money and resources based on building levels, runs the shop and refreshes
 * quests. While the game runs, resources, equipment, the sell log and flags live in static
 * dictionaries. Save flattens them into string fields because JsonUtility writes only main's
 * public instance fields, and Load rebuilds them. Init or a successful Load must set main before
 * Go, CheckAll or any lookup runs.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

[System.Serializable]//序列化
public class GameData {
    public bool superInit;

    public static GameData main;
    public string userid;

    /// <summary>
    /// Uses the same seconds as time. Shop progress counts double for any seconds before this
    /// point.
    /// </summary>
    public double speedUpTime;
    /// <summary>
    /// Holds the value of time at the start of the current Go step. AddSeconds uses it to split a
    /// step around speedUpTime.
    /// </summary>
    public double preCalculateTime;
    /// <summary>
    /// Wall-clock seconds since the fixed epoch used by Go and the constructor.
    /// </summary>
    public double time;
    public long money;
    public int moneyAdv;
    public float fame;




    public int stageDone;
    public int stageInfinite;

    public string lastSalaryDate;
    public List<Quest> listQuests;


    public List<WorkLine> listInventLines;
    public List<WorkLine> listProduceLinesWeapon;
    public List<WorkLine> listProduceLinesArmor;
    public List<WorkLine> listProduceLinesJewelry;
    public List<WorkLine> listProduceLinesGrocery;
    public List<BuildingData> listBuildings;


    /// <summary>
    /// strRes, strEquipment, strEquipmentExp, strSellLog and strFlag hold the static dictionaries
    /// in string form, only for saving. Save writes them and Load reads them.
    /// </summary>
    public string strRes;

    public string strEquipment;
    public string strEquipmentExp;

    public string strSellLog;

    public string strFlag;

    public List<string> listEquipmentProduceLogs;
    public List<string> listEquipmentInvented;

    public List<ItemInShopInfo> listShopSell;
    public List<ItemInShopInfo> listShopBuy;
    public int lastRefreshBuyListTime = -3600;

    public List<FarmStatus> listFarmStatus;

    public List<string> listMajorBought;

    /// <summary>
    /// Carries fractional seconds between Go calls, so no time is lost when only whole seconds are
    /// applied.
    /// </summary>
    private static double tempTime = 0;
    /// <summary>
    /// Runtime lookup keyed by building id. Save rebuilds listBuildings from it, so changes made
    /// through GetBuildingData are the ones that get saved.
    /// </summary>
    public static Dictionary<string, BuildingData> dictBuildingData = new Dictionary<string, BuildingData>();
    public static Dictionary<string, double> dictRes = new Dictionary<string, double>() {
        ["金属"] = 300,
        ["木材"] = 300,
        ["布料"] = 300,
        ["皮革"] = 300,
        ["药材"] = 300,
        ["食物"] = 300
    };
    public static Dictionary<string, int> dictEquipment = new Dictionary<string, int>();
    public static Dictionary<string, float> dictEquipmentExp = new Dictionary<string, float>();
    public static Dictionary<string, int> dictSellLog = new Dictionary<string, int>();
    public static Dictionary<string, int> dictFlag = new Dictionary<string, int>();



    /// <summary>
    /// Creates a fresh game only when no state exists, so calling it after Load keeps the loaded
    /// data. The building lookup is filled from the constructor's default building list.
    /// </summary>
    public static void Init()
    {
        

        if (main == null) //先执行一次初始化
        {
            main = new GameData();
            tempTime = 0;
            dictRes.Clear();
            dictSellLog.Clear();
            dictEquipment.Clear();
            dictEquipmentExp.Clear();
            dictFlag.Clear();
            dictBuildingData.Clear();
            foreach(BuildingData bd in main.listBuildings)
            {
                dictBuildingData[bd.id] = bd;
            }
        }
        GameOption.Init();
       

    }

    //中心点推演
    public static void Go(float deltaTime)
    {
        // Recorded before time moves on, so AddSeconds can tell how much of this step falls before
        // speedUpTime.
        main.preCalculateTime = main.time;

        double dTimeNow = (DateTime.Now - new DateTime(2019, 1, 1)).TotalMilliseconds / 1000;
        // After a load, main.time still holds the saved time, so the first call applies the whole
        // gap since saving in one step.
        tempTime += (dTimeNow - main.time);
        main.time = dTimeNow;

        // Whole seconds are applied and the remainder is kept. For example, tempTime 2.7 gives
        // AddSeconds(2) and leaves 0.7 for the next call.
        if (tempTime > 1)
        {
            AddSeconds((int)tempTime);
            tempTime -= (int)tempTime;

        }

    }
    public static BuildingData GetBuildingData(string id)
    {
        // A missing id is logged and shown in an alert if DialogAlert.main exists. The indexer
        // below still throws KeyNotFoundException.
        if(dictBuildingData.ContainsKey(id)==false)
        {
            Debug.LogError(id);
        }
        if(dictBuildingData.ContainsKey(id) == false)
        {
            if (DialogAlert.main != null)
                DialogAlert.main.Show("not found bd:" + id, null, "");
        }
        return dictBuildingData[id];
    }
    public static void AddSeconds(int sec)
    {
        
        // Each building's rate per second is multiplied by sec and collected here, then stored in
        // one StoreRes call.
        Dictionary<string, double> dictResGot = new Dictionary<string, double>();

        long moneyBefore = main.money;
        main.money += sec * GameHelper.GetLvdianEarnPerSecond(GetBuildingData("lvdian").level);//旅店的固定效果
        dictResGot["金属"] = 1.0 * sec * GameHelper.GetMineEarnPerSecond(GetBuildingData("mine").level);
        dictResGot["木材"] = 1.0 * sec * GameHelper.GetWoodEarnPerSecond(GetBuildingData("wood").level);
        dictResGot["布料"] = 1.0 * sec * GameHelper.GetClothEarnPerSecond(GetBuildingData("cloth").level);
        dictResGot["皮革"] = 1.0 * sec * GameHelper.GetLeatherEarnPerSecond(GetBuildingData("leather").level);
        dictResGot["药材"] = 1.0 * sec * GameHelper.GetHerbEarnPerSecond(GetBuildingData("herb").level);
        dictResGot["食物"] = 1.0 * sec * GameHelper.GetFoodEarnPerSecond(GetBuildingData("food").level);
        // 灵感 builds up one unit per GetInventIdeaGeneralHours hours. For example, 2 hours and sec
        // 3600 add 0.5.
        dictResGot["灵感"] = sec * 1f / GameHelper.GetInventIdeaGeneralHours(GetBuildingData("workshop").level) / 3600f;

        GameHelper.StoreRes(dictResGot);

        //商店
        if(GameData.main.speedUpTime < GameData.main.preCalculateTime)
        {
            // The speed-up ended before this step began, so every second runs at the normal rate.
            GameHelper.ShopAutoRunSellList(sec);
        }
        else if (GameData.main.preCalculateTime + sec < GameData.main.speedUpTime)
        {
            // The whole step lies before speedUpTime, so all of it counts double.
            GameHelper.ShopAutoRunSellList(sec*2);
        }
        else
        {
            // The step straddles speedUpTime. With preCalculateTime 100, speedUpTime 104 and sec
            // 10, this runs 8 doubled seconds and then 6 normal ones.
            GameHelper.ShopAutoRunSellList( (int)(GameData.main.speedUpTime - GameData.main.preCalculateTime) * 2);
            GameHelper.ShopAutoRunSellList((int)(GameData.main.preCalculateTime + sec - GameData.main.speedUpTime));
        }
        GameHelper.ShopRefreshBuyList();

        GameHelper.RefreshQuests();

        // The notice appears only in MainScene and only for steps over 600 seconds. It reports
        // just this step's money, measured against moneyBefore.
        if (SceneManager.GetActiveScene().name == "MainScene" && sec > 600)
        {
            long moneyGot = main.money - moneyBefore;
            if (moneyGot > 0)
            {
                DialogAlert.main.Show("离线期间获得" + Util.FormatNumber(moneyGot) + "金币", null, "");
            }
        }

        

    }
    public static void CheckAll()
    {
        // Each list is padded with new idle lines until it reaches the count allowed by the
        // building level. Lines are never removed if the allowed count drops.
        while (main.listInventLines.Count < GameHelper.GetInventLineNum(GetBuildingData("workshop").level))
        {
            main.listInventLines.Add(new WorkLine() { workLineType = WorkLine.WorkLineType.invent });
        }
        while (main.listProduceLinesWeapon.Count < GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.weapon, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.weapon).level))
        {
            main.listProduceLinesWeapon.Add(new WorkLine() { workLineType = WorkLine.WorkLineType.produce, storeType = EquipmentHelper.StoreType.weapon });
        }
        while (main.listProduceLinesArmor.Count < GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.armor, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.armor).level))
        {
            main.listProduceLinesArmor.Add(new WorkLine() { workLineType = WorkLine.WorkLineType.produce, storeType = EquipmentHelper.StoreType.armor });
        }
        while (main.listProduceLinesJewelry.Count < GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.jewelry, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.jewelry).level))
        {
            main.listProduceLinesJewelry.Add(new WorkLine() { workLineType = WorkLine.WorkLineType.produce, storeType = EquipmentHelper.StoreType.jewelry });
        }
        while (main.listProduceLinesGrocery.Count < GameHelper.GetProduceLineNum(EquipmentHelper.StoreType.grocery, GameHelper.GetBuildingDataByStoreType(EquipmentHelper.StoreType.grocery).level))
        {
            main.listProduceLinesGrocery.Add(new WorkLine() { workLineType = WorkLine.WorkLineType.produce, storeType = EquipmentHelper.StoreType.grocery });
        }

    }
    public static void Save()
    {

        main.strEquipment = Util.Dict2StringInt(dictEquipment);
        main.strEquipmentExp = Util.Dict2String(dictEquipmentExp);
        main.strRes = Util.Dict2StringDouble(dictRes);
        main.strSellLog = Util.Dict2StringInt(dictSellLog);
        main.strFlag = Util.Dict2StringInt(dictFlag);
        // listBuildings is rebuilt from dictBuildingData, so the saved list matches the runtime
        // objects.
        main.listBuildings.Clear();
        foreach(string id in dictBuildingData.Keys)
        {
            main.listBuildings.Add(dictBuildingData[id]);
        }
        // JsonUtility skips static fields, which is why the dictionaries were flattened into
        // string fields above.
        string json = JsonUtility.ToJson(main);//序列化
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
        // File.Create replaces any earlier save file.
        Stream stream = System.IO.File.Create(Application.persistentDataPath + "/gamesave.save");//打开文件，写入参数是地址
        stream.Write(bytes, 0, bytes.Length);
        stream.Close();


        GameOption.Save();
    }
    public static void Load()
    {
        Application.targetFrameRate = 30;
        GameOption.Load();

        string filePath = Application.persistentDataPath + "/gamesave.save";
        // With no save file nothing is read, and main is left unchanged.
        if (!File.Exists(filePath))
            return;
        StreamReader sr = new StreamReader(filePath, System.Text.Encoding.UTF8);
        string line;
        string json = "";
        while ((line = sr.ReadLine()) != null)
        {
            // Lines are joined without separators, which suits the single-line JSON that Save
            // writes.
            json += line;
        }
        sr.Close();

        main = JsonUtility.FromJson<GameData>(json);//反序列化   
        dictBuildingData.Clear();
        foreach (BuildingData bd in main.listBuildings)
        {
            dictBuildingData[bd.id] = bd;
        }
        dictEquipment = Util.String2DictInt(main.strEquipment);
        dictEquipmentExp = Util.String2Dict(main.strEquipmentExp);
        dictRes = Util.String2DictDouble(main.strRes);
        dictSellLog = Util.String2DictInt(main.strSellLog);
        dictFlag = Util.String2DictInt(main.strFlag);
     
        // AdjustDraw needs the rebuilt dictRes and listEquipmentInvented, so it runs after the
        // restore.
        AdjustDraw();
        Dialog.HideAllDialogs();

    }
    private static void AdjustDraw()
    {
        // Keys are copied first because the loop below writes to dictRes, which would break
        // enumeration over its live key collection.
        List<string> listKeysRes = new List<string>();

        foreach(string key in dictRes.Keys)
        {
            listKeysRes.Add(key);
        }
        foreach(string key in listKeysRes)
        {

            // Only keys starting with "图纸*" are handled, and the text after the star is taken as
            // the item name. Ordinal keeps the prefix match exact.
            if(key.IndexOf( "图纸*", StringComparison.Ordinal) == 0)
            {

                string name = key.Split(new char[] { '*' })[1];
                int count = (int)dictRes[key];
                int fragmentCount = 0;
                // At most one copy is kept and extras become fragments. Count 3 leaves 1 copy and
                // 2 fragments. If the name is already invented, the last copy is converted too,
                // giving 0 copies and 3 fragments.
                if (count>1)
                {
                    dictRes[key] = 1;
                    fragmentCount = count - 1;
                }
                if(main.listEquipmentInvented.IndexOf(name)!=-1 && count > 0)
                {
                    dictRes[key] = 0;
                    fragmentCount++;
                }
                if(fragmentCount > 0)
                {
                    GameHelper.StoreRes("图纸碎片",fragmentCount);
                }
            }
            
        }
    }
    public static int GetFlag(string id)
    {
        if(dictFlag.ContainsKey(id))
        {
            return dictFlag[id];
        }
        // -1 is returned for an unset flag, so a stored -1 reads the same as no flag.
        return -1;
    }
    public static void SetFlag(string id,int value)
    {
        dictFlag[id] = value;
    }
    public static bool RemoveFlag(string id)
    {
        return dictFlag.Remove(id);
    }

    public GameData()
    {
        // A new random id in 32 hex digits with no hyphens.
        userid = System.Guid.NewGuid().ToString("N");
        time = (DateTime.Now - new DateTime(2019, 1, 1)).TotalMilliseconds / 1000;
        money = 5000;
        moneyAdv = 20;
        stageDone = -1;
        stageInfinite = -1;
        DateTime date = DateTime.Now;
        // lastSalaryDate starts one day in the past, as a yyyy-MM-dd string.
        date = date.AddDays(-1);
        lastSalaryDate = date.ToString("yyyy-MM-dd");
        listQuests = new List<Quest>();

        listInventLines = new List<WorkLine>();
        listProduceLinesWeapon = new List<WorkLine>();
        listProduceLinesArmor = new List<WorkLine>();
        listProduceLinesJewelry = new List<WorkLine>();
        listProduceLinesGrocery = new List<WorkLine>();
        // These ids must include every id passed to GetBuildingData, such as lvdian, mine and
        // workshop, or lookups throw.
        listBuildings = new List<BuildingData>()
        {
            new BuildingData(){id="juyuan",name="剧院"},
            new BuildingData(){id="lvdian",name="旅店"},
            new BuildingData(){id="workshop",name="研究工坊"},
            new BuildingData(){id="mine",name="矿场"},
            new BuildingData(){id="wood",name="林场"},
            new BuildingData(){id="cloth",name="亚麻场"},
            new BuildingData(){id="leather",name="皮革场"},
            new BuildingData(){id="herb",name="药园"},
            new BuildingData(){id="food",name="农场"},
            new BuildingData(){id="weapon",name="武器铺"},
            new BuildingData(){id="armor",name="防具铺"},
            new BuildingData(){id="jewelry",name="首饰铺"},
            new BuildingData(){id="grocery",name="杂货铺"},
            new BuildingData(){id="shop",name="商店"},
        };

        strRes = "";
        strEquipment = "";
        strEquipmentExp = "";
        strSellLog = "";
        strFlag = "";

        listEquipmentProduceLogs = new List<string>();
        // Items listed here start as invented, so on load AdjustDraw turns any 图纸* entry for them
        // into fragments.
        listEquipmentInvented = new List<string>() { "木剑", "木杖", "小刀", "木弓", "小圆盾", "肮脏皮衣", "治疗药1", "破布衣", "硬面包" };

        listShopSell = new List<ItemInShopInfo>();
        listShopBuy = new List<ItemInShopInfo>();
        listFarmStatus = new List<FarmStatus>();
        listMajorBought = new List<string>();
    }
}

/*
 * Reads the stage table from stages.csv and serves it by id. Row 0 is the header, and GetPropIndex
 * maps each header name to its column, so Load must run before GetStageData returns anything. The
 * id "9999" returns tempStageData instead of a table row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StageHelper
{
    /// <summary>
    /// Keyed by the value in the id column, and filled only by Load.
    /// </summary>
    static Dictionary<string, StageData> dictData = new Dictionary<string, StageData>();
    public class StageData
    {
        public string id;
        public string name;//关卡名
        public string desc;//关卡描述
        public string spriteId;//关卡地图卡牌的背景图片

        /// <summary>
        /// StageButton follows this list, in order and one level deep, when it rolls loot.
        /// </summary>
        public List<string> subStages;//子关卡，用于达成关卡通关条件
        //副本的关卡是经常变化的，只存储静态的数据，不存储实际生成出来的关卡，实际生成的关卡存放在Stage.cs对象里。
        public int width; //地图关卡宽度
        public int height; //地图关卡高度


        public int level; //等级，影响生成数量、怪物强度、宝箱稀有度
        public int bossCount;
        public int eliteCount;
        public int monsterCount;
        public int interactionCount;//生成机关数量

        public string strMapType;


       public string strMonsterInfos;
        public string strEliteInfos;
        public string strBossInfos;
        public string strInteractions;
        public string strWinCondition;//通过条件

        public List<string> listWordsPlayer;//关卡开始时玩家获取的随机词缀
        public List<string> listWordsEnemy;//关卡开始时怪物获取的随机词缀

        public float foodCostPerTurn;
        public float lightCostPerTurn;
        public float sanCostPerTurn;
    }


    /// <summary>
    /// Returned for "9999" whatever dictData holds, and may be null until it is assigned.
    /// </summary>
    public static StageData tempStageData;
    /// <summary>
    /// Returns null for any id that is not in the table, which callers check before using the
    /// result.
    /// </summary>
    public static StageData GetStageData(string id)
    {
        if(id == "9999")
        {
            return tempStageData;
        }

        if (dictData.ContainsKey(id))
        {
            return dictData[id];
        }
        return null;
    }

    static List<List<string>> data;
    /// <summary>
    /// Clearing first means a reload replaces the table. If two rows share an id, the later row
    /// wins.
    /// </summary>
    public static void Load()
    {
        dictData.Clear();
        data = CSVUtil.Read("stages.csv");
        for (int i = 1; i < data.Count; i++)
        {
            List<string> row = data[i];

            StageData newData = new StageData()
            {
                id = row[GetPropIndex("序号")],
                name = row[GetPropIndex("名称")],
                desc = row[GetPropIndex("描述")],
                width = Util.C2Int(row[GetPropIndex("宽度")]),
                height = Util.C2Int(row[GetPropIndex("高度")]),

                strMapType= row[GetPropIndex("地图类型")],
                spriteId= row[GetPropIndex("图片路径")],

                strMonsterInfos = row[GetPropIndex("怪物")],
                 strEliteInfos = row[GetPropIndex("精英")],
                 strBossInfos = row[GetPropIndex("boss")],
               strInteractions = row[GetPropIndex("交互物")],
              level = Util.C2Int(row[GetPropIndex("等级")]),
               strWinCondition= row[GetPropIndex("过关条件")],
                subStages= Util.String2List(row[GetPropIndex("子关卡")]),
                listWordsPlayer = Util.String2List(row[GetPropIndex("玩家词缀")]),
                listWordsEnemy = Util.String2List(row[GetPropIndex("怪物词缀")]),

                bossCount = Util.C2Int(row[GetPropIndex("Boss计数")]),
                eliteCount= Util.C2Int(row[GetPropIndex("精英计数")]),
                monsterCount= Util.C2Int(row[GetPropIndex("小怪计数")]),
                foodCostPerTurn= Util.C2Float(row[GetPropIndex("食物消耗")]),
                lightCostPerTurn= Util.C2Float(row[GetPropIndex("光亮消耗")]),
                sanCostPerTurn= Util.C2Float(row[GetPropIndex("精神消耗")])


            };
            dictData[newData.id] = newData;
            
        }
    }
    /// <summary>
    /// Looks up the column position by exact header text. A missing name logs an error and returns
    /// -1.
    /// </summary>
    static int GetPropIndex(string strProp)
    {
        if(data==null ||  data[0].Count==0)
        {
            Debug.LogError("no stage data");
            return -1;
        }
        // Only the requested name is trimmed, so header cells must match it without extra spaces.
        if (data[0].IndexOf(strProp.Trim()) ==-1)
        {
            Debug.LogError("no prop :"+strProp);
        }
        return data[0].IndexOf(strProp.Trim());
    }
    

}

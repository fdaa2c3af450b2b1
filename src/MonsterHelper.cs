/*
 * Loads the monster table from monsters.csv into a static dictionary keyed by id and serves
 * lookups from it. Row 0 is the header, and GetPropIndex finds each column by its header name, so
 * the column order in the file does not matter. Load must run before GetMonsterData finds
 * anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterHelper  {

    private static Dictionary<string, MonsterData> dictData = new Dictionary<string, MonsterData>();
    private static List<List<string>> data;
    

    public class MonsterData {
        public string id;
        public string name;
        public string desc;
        public string spriteId;
        public string strAtkp;
        public string strAtkm;
        public string strDefp;
        public string strDefm;
        public string strHp;
        public string strDropNormal;
        public string strDropElite;
        public string strDropBoss;
        public MajorHelper.MajorType majorType;
        public List<string> listWords;
        public bool isBigBoss;
    }

    public static void Load(){
        dictData.Clear();

        data = CSVUtil.Read("monsters.csv");
        // Starts at 1 to skip the header row. A later row with the same id replaces an earlier
        // one.
        for (int i = 1; i < data.Count; i++)
        {
            List<string> row = data[i];

            MonsterData idata = new MonsterData
            {
                id = row[GetPropIndex("序号")],
                name = row[GetPropIndex("名称")],
                desc = row[GetPropIndex("描述")],

                spriteId = row[GetPropIndex("图片路径")],
                strAtkp = row[GetPropIndex("物攻")],
                strAtkm = row[GetPropIndex("魔攻")],
                strDefp = row[GetPropIndex("物防")],
                strDefm = row[GetPropIndex("魔防")],
                strHp = row[GetPropIndex("生命")],
                strDropNormal = row[GetPropIndex("普通掉落")],
                strDropElite = row[GetPropIndex("精英掉落")],
                strDropBoss = row[GetPropIndex("Boss掉落")],
                listWords = new List<string>(),
                majorType = MajorHelper.MajorType.melee,
                isBigBoss = (row[GetPropIndex("是否大boss")] == "是")
            };

            // Each cell is split on '|', so one column holds the whole word list.
            idata.listWords = Util.String2List(row[GetPropIndex("词缀")], '|');

            idata.majorType = MajorHelper.GetMajorTypeByName(row[GetPropIndex("类型")]);

            dictData[idata.id] = idata;
        }
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public static MonsterData GetMonsterData(string id){
        if (dictData.ContainsKey(id))
        {
            return dictData[id];
        }
        return null;
    }

    private static int GetPropIndex(string strProp)
    {
        if (data == null || data[0].Count == 0)
        {
            Debug.LogError("no monster data");
            return -1;
        }
        return data[0].IndexOf(strProp.Trim());
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching the table.
    /// </summary>
    public static List<string> GetAllDictDataKeys(){
        List<string> ret = new List<string>();
        foreach(string key in dictData.Keys){
            ret.Add(key);
        }
        return ret;
    }

}

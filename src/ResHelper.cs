/*
 * Holds a static table of resource records keyed by id, filled by Load from materials.csv and
 * extended by AutoMakeDrawing with drawing records for equipment. Lookups go through GetResData,
 * which also builds two currency records that are not stored in the table, while GetResIdByType
 * filters by category. Load clears the table, so it must run before AutoMakeDrawing or the added
 * drawings are lost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ResHelper
{
    public class ResData
    {
        public string id;
        public string name;
        public int price; // 默认价格
        public int rare; // 稀有度
        public int level; // 等级
        public string resType; // 材料类别
        public string spriteId; // 图片地址
        public string desc; // 材料描述
    }

    private static Dictionary<string, ResData> dictData = new Dictionary<string, ResData> { };

    // 获取 info
    public static ResData GetResData(string id)
    {
        // Table entries are checked first, so a CSV row with one of the two built-in ids replaces
        // the built-in record.
        if (dictData.ContainsKey(id)) return dictData[id];
        else if (id == "金币")
        {
            return new ResData { id = "金币", name = "金币", price = 0, rare = 1, resType = "", spriteId = "item/gold1", desc = "人见人爱" };
        }
        else if (id == "黑市券")
        {
            return new ResData { id = "黑市券", name = "黑市券", price = 0, rare = 1, resType = "", spriteId = "dianquan", desc = "神见神爱" };
        }
        Debug.LogError("not find: " + id);
        // An unknown id logs an error and returns null rather than throwing.
        return null;
    }
    public static List<string> GetResIdByType(string resType)
    {
        List<string> list = new List<string>(0);
        foreach (var key in dictData.Keys)
        {
            if (dictData[key].resType == resType)
            {
                list.Add(key);
            }
        }
        return list;
    }
    // 加载材料数据
    private static List<List<string>> data;
    /// <summary>
    /// Row 0 is the header, and each column is found by its header name, so the column order in the
    /// file does not matter; a repeated id keeps the later row.
    /// </summary>
    public static void Load()
    {
        dictData.Clear();

        data = CSVUtil.Read("materials.csv");
        for (var i = 1; i < data.Count; i++)
        { // 忽略第一行标题
            var row = data[i];
            var info = new ResData
            {
                id = row[GetPropIndex("序号")],
                name = row[GetPropIndex("名称")],
                price = Util.C2Int(row[GetPropIndex("价格")], false, -1),
                rare = Util.C2Int(row[GetPropIndex("稀有度")], false, -1),
                level = Util.C2Int(row[GetPropIndex("等级")], false, -1),
                resType = row[GetPropIndex("类别")],
                spriteId = row[GetPropIndex("图片地址")],
                desc = row[GetPropIndex("描述")],
            };
            dictData[info.id] = info;
        }
    }


    /// <summary>
    /// Returns the index of the trimmed name in the header row, or -1 if the name is absent or no
    /// data is loaded.
    /// </summary>
    private static int GetPropIndex(string strProp)
    {
        if (data == null || data[0].Count == 0)
        {
            Debug.LogError("no res data");
            return -1;
        }
        return data[0].IndexOf(strProp.Trim());
    }

    /// <summary>
    /// For each equipment whose invent cost lists a generic drawing or a drawing for that
    /// equipment, adds a "图纸*" + id record taking rarity and level from the equipment; an entry
    /// already in the table is kept unchanged.
    /// </summary>
    public static void AutoMakeDrawing()
    {
        List<string> allEquId = EquipmentHelper.GetAllEquipmentId();
        foreach (string id in allEquId)
        {
            EquipmentHelper.EquipmentData equipData = EquipmentHelper.GetEquipmentData(id);
            if (equipData.dictInventRes.ContainsKey("图纸") || equipData.dictInventRes.ContainsKey("图纸*" + equipData.id))
            {
                if (!dictData.ContainsKey("图纸*" + id))
                {
                    dictData["图纸*" + id] = new ResHelper.ResData
                    {
                        id = "图纸*" + id,
                        name = "图纸*" + id,
                        price = 0,
                        rare = equipData.rare,
                        level = equipData.levelNeed,
                        resType = "图纸",
                        spriteId = "item/tuzhi",
                        desc = ""
                    };
                }
            }
        }
    }
    /// <summary>
    /// Copies the keys into a new list, so the caller can change it without touching the table.
    /// </summary>
    public static List<string> GetAllDictDataKeys()
    {
        List<string> res = new List<string>();
        foreach (string key in dictData.Keys)
        {
            res.Add(key);
        }
        return res;
    }
}

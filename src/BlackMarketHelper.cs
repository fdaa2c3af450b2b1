/*
 * Loads exchange entries from blackmarket.csv into the static listData and finds them by id. Load
 * treats the first CSV row as headers, finds each column through GetPropIndex, and keeps every
 * later row with a non-empty id. It must run before lookups succeed, and rerunning it replaces the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BlackMarketHelper
{
    static List<List<string>> data;
    public class BlackMarketData{
        public string id = "";
        public string itemId = "";
        public int itemNum = 1;
        public string itemExId = "";
        public int itemExNum = 0;
    }
    public static List<BlackMarketData> listData = new List<BlackMarketData> { };
    public static BlackMarketData GetBlackMarketDataById(string id)
    {
        foreach(BlackMarketData bmd in listData)
        {
            if(bmd.id == id)
            {
                return bmd;
            }
        }
        return null;
    }
    public static void Load()
    {
        listData.Clear();
        data = CSVUtil.Read("blackmarket.csv");
        // Row 0 is the header.
        for (int i = 1; i < data.Count; ++i)
        {
            List<string> list = data[i];
            var bmd = new BlackMarketData
            {
                id = list[GetPropIndex("序号")],
                itemId = list[GetPropIndex("商品")],
                itemExId = list[GetPropIndex("交换物")],
            };
            if (!string.IsNullOrEmpty(bmd.id))
            {
                // "X:3" becomes itemId "X" with count 3; without a colon the defaults of 1 and 0
                // stay.
                if(bmd.itemId.IndexOf(":", System.StringComparison.Ordinal) != -1)
                {
                    bmd.itemNum = Util.C2Int(bmd.itemId.Split(':')[1]);
                    bmd.itemId = bmd.itemId.Split(':')[0];
                }
                if(bmd.itemExId.IndexOf(":", System.StringComparison.Ordinal) != -1)
                {
                    bmd.itemExNum = Util.C2Int(bmd.itemExId.Split(':')[1]);
                    bmd.itemExId = bmd.itemExId.Split(':')[0];
                }
                listData.Add(bmd);
            }
        }
    }

    /// <summary>
    /// Returns the index of the trimmed header name, or -1 when it is missing, which makes the list
    /// index in Load throw.
    /// </summary>
    static int GetPropIndex(string strProp)
    {
        if (data == null || data[0].Count == 0)
        {
            Debug.LogError("no res data");
            return -1;
        }
        return data[0].IndexOf(strProp.Trim());
    }
}

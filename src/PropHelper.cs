/*
 * Holds the stat table from prop.csv in a static dictionary keyed by its id column. Each row keeps
 * its atkp, atkm, defp, defm, hp and mp cells as unparsed strings. Columns are found by header
 * name in row 0, and Load must run before GetPropData returns anything but null.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PropHelper
{
    public class PropData
    {
        public string id;
        public Dictionary<string, string> dict;
    }

    private static Dictionary<string, PropData> dictData = new Dictionary<string, PropData>();
    private static List<List<string>> data;

    public static PropData GetPropData(string id)
    {
        if (dictData.ContainsKey(id))
        {
            return dictData[id];
        }
        return null;
    }

    public static void Load()
    {
        dictData.Clear();
        data = CSVUtil.Read("prop.csv");

        // Starts at 1 to skip the header. If an id repeats, the last row wins.
        for (int i = 1; i < data.Count; i++)
        {
            List<string> row = data[i];

            PropData pdata = new PropData
            {
                id = row[GetPropIndex("id")],
                dict = new Dictionary<string, string>{
                    { "atkp", row[GetPropIndex("atkp")]},
                    { "atkm", row[GetPropIndex("atkm")]},
                    { "defp", row[GetPropIndex("defp")]},
                    { "defm", row[GetPropIndex("defm")]},
                    { "hp", row[GetPropIndex("hp")]},
                    { "mp", row[GetPropIndex("mp")]},
                }

            };

            dictData[pdata.id] = pdata;

        }
    }

    private static int GetPropIndex(string strProp)
    {
        if (data == null || data[0].Count == 0)
        {
            Debug.LogError("no prop data");
            return -1;
        }
        return data[0].IndexOf(strProp.Trim());
    }

}

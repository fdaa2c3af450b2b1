/*
 * Loads word definitions from words.csv into a dictionary keyed by id and serves them by id.
 * Columns are found by header name, so their order in the file does not matter. A word may be
 * requested as 'origin-N'. GetWordData then builds a leveled copy from the origin row and fills
 * $int1$, $int2$, $float1$ and $float2$ in the description with per-level values.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public static class WordHelper
{
    public class WordData
    {
        public string id;
        public string name;
        public string desc;
        public string strColor;
        /// <summary>
        /// int1 through float2 hold either a fixed value or a 'start|delta' formula, evaluated per
        /// level through Util.GetRealValue and GetRealValueF.
        /// </summary>
        public string int1;
        public string int2;
        public string float1;
        public string float2;
        public bool isAutoAdjust = true;
        public bool isBorn;

        /// <summary>
        /// The level comes from the id suffix and defaults to 1, so id 'x-3' with int1 '10|2' gives
        /// 16.
        /// </summary>
        public int GetInt1()
        {
            int level = 1;
            if (id.IndexOf('-') != -1)
            {
                level = Util.C2Int(id.Split('-')[1]);
            }
            return Util.GetRealValue(int1, level);
        }

        public int GetInt2()
        {
            int level = 1;
            if (id.IndexOf('-') != -1)
            {
                level = Util.C2Int(id.Split('-')[1]);
            }
            return Util.GetRealValue(int2, level);
        }

        public float GetFloat1()
        {
            int level = 1;
            if (id.IndexOf('-') != -1)
            {
                level = Util.C2Int(id.Split('-')[1]);
            }
            return Util.GetRealValueF(float1, level);
        }

        public float GetFloat2()
        {
            int level = 1;
            if (id.IndexOf('-') != -1)
            {
                level = Util.C2Int(id.Split('-')[1]);
            }
            return Util.GetRealValueF(float2, level);
        }
    }
    /// <summary>
    /// Holds the rows loaded by Load and the leveled variants cached by GetWordData.
    /// </summary>
    static Dictionary<string, WordData> dictData = new Dictionary<string, WordData>();

    /// <summary>
    /// Returns only ids without '-', so leveled variants cached by GetWordData are excluded.
    /// </summary>
    public static List<string> GetAllWordOrigin()
    {
        List<string> ret = new List<string>();
        foreach(string s in dictData.Keys)
        {
            if (s.IndexOf('-') == -1)
            {
                ret.Add(s);
            }
        }
        return ret;
    }

    /// <summary>
    /// Variant ids of the form "origin-N" are built on first request from the origin row and then
    /// cached in dictData; an origin id is built at level 1 on every request, so its row keeps the
    /// placeholders. Returns null when the origin row is unknown.
    /// </summary>
    public static WordData GetWordData(string id)
    {
        if (dictData.ContainsKey(id) && id.Contains("-"))
        {
            return dictData[id];
        }
        string origin = id.Split('-')[0];
        // calculate level
        int level = 1;
        if (id.Contains("-"))
        {
            level = Util.C2Int(id.Split('-')[1]);
        }
        if (!dictData.ContainsKey(origin))
        {
            Debug.Log("cannot find word " + id);
            return null;
        }
        WordData _originData = dictData[origin];
        // The name gains the Roman level. For 'x-3', C2RomeNum gives 'xIII', and cutting the
        // origin's length leaves 'III'; a bare id gets 'I'.
        WordData _newData = new WordData() {
            id = id,
            name = _originData.name + Util.C2RomeNum(id).Substring(origin.Length),
            strColor = _originData.strColor,
            isBorn = _originData.isBorn
        };
        // The origin row keeps its placeholders and only the copy gets numbers, so the raw
        // formulas are copied below for GetInt1 and the other getters.
        _newData.desc = _originData.desc
            .Replace("$int1$", Util.GetRealValue(_originData.int1, level).ToString())
            .Replace("$int2$", Util.GetRealValue(_originData.int2, level).ToString())
            .Replace("$float1$", Util.GetRealValueF(_originData.float1, level).ToString())
            .Replace("$float2$", Util.GetRealValueF(_originData.float2, level).ToString());
        _newData.isAutoAdjust = _originData.isAutoAdjust;
        _newData.int1 = _originData.int1;
        _newData.int2 = _originData.int2;
        _newData.float1 = _originData.float1;
        _newData.float2 = _originData.float2;
        if (id.Contains("-"))
        {
            dictData[id] = _newData;
        }
        return _newData;
    }

    static List<List<string>> data;

    public static void Load()
    {
        // Clearing also drops cached variants, so they are rebuilt from the new rows on the next
        // request. Row 0 is the header row.
        dictData.Clear();
        data = CSVUtil.Read("words.csv");
        for (int i = 1; i < data.Count; i++)
        {
            List<string> row = data[i];
            WordData wordData = new WordData() {
                id = row[GetPropIndex("序号")],
                name = row[GetPropIndex("名称")],
                desc = row[GetPropIndex("详情")],
                strColor = row[GetPropIndex("颜色")],
                int1 = row[GetPropIndex("int1")],
                int2 = row[GetPropIndex("int2")],
                float1 = row[GetPropIndex("float1")],
                float2 = row[GetPropIndex("float2")],
                isBorn = false
            };
            // Flag columns are compared with exact strings. Any other text keeps isBorn false and
            // isAutoAdjust true.
            if(row[GetPropIndex("可否自带")] == "是")
            {
                wordData.isBorn = true;
            }
            if(row[GetPropIndex("是否自动调整")] == "否")
            {
                wordData.isAutoAdjust = false;
            }
            dictData[wordData.id] = wordData;
        }
    }

    /// <summary>
    /// Returns the column index of a header, or -1 when the header is missing or no data was
    /// loaded.
    /// </summary>
    static int GetPropIndex(string strProp)
    {
        if(data == null || data[0].Count == 0)
        {
            Debug.LogError("no word data");
            return -1;
        }
        return data[0].IndexOf(strProp.Trim());
    }
}

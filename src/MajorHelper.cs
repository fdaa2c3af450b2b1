/*
 * Loads major definitions from majors.csv into a static dictionary keyed by id and answers lookups
 * from it. Columns are found by header name in row 0 through GetPropIndex, so the column order in
 * the file is free. Load must run before any query, or lookups find nothing. Type names in the
 * file map to MajorType through GetMajorTypeByName, and GetMajorTypeName maps them back.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MajorHelper
{
	public class MajorData
	{
		public string id;
        public string name;
		public string desc;
		public int level;
		public string spriteId;
		public string strAtkp;
		public string strAtkm;
		public string strMp;
		public string strDefp;
		public string strDefm;
		public string strHp;
		public List<string> listEquipmentSlots;
		public MajorType majorType;
		public List<string> listSkills;
		public List<string> listWords;
		public List<string> listPreMajor;
        public int unlockStage = -1;
	}

	public enum MajorType
	{
		tank,
        melee,
        range,
        healer,
	}

	private static List<List<string>> data;

	static Dictionary<string, MajorData> dictData = new Dictionary<string, MajorData>();

	public static MajorType GetMajorTypeByName(string str)
	{
		switch(str)
		{
			case "坦克":
				return MajorHelper.MajorType.tank;

			case "治疗":
				return MajorHelper.MajorType.healer;

			case "近战":
				return MajorHelper.MajorType.melee;

			case "远程":
				return MajorHelper.MajorType.range;
		}

		// An unknown or empty name falls back to melee.
		return MajorHelper.MajorType.melee;
	}

	public static string GetMajorTypeName(MajorHelper.MajorType mt)
	{
		switch(mt)
		{
            case MajorHelper.MajorType.tank:
                return "坦克";

            case MajorHelper.MajorType.healer:
                return "治疗";

            case MajorHelper.MajorType.range:
                return "远程";

            case MajorHelper.MajorType.melee:
                return "近战";
		}

		// Any value outside the four enum members returns an empty string.
		return "";
	}

    public static void Load()
    {
        // Clearing first lets Load run again without leaving stale entries.
        dictData.Clear();

        data = CSVUtil.Read("majors.csv");

        // Row 0 is the header, and rows with an empty id cell are skipped. A later row with the
        // same id overwrites an earlier one.
        for (int i = 1; i < data.Count; i++)
        {
            var l = data[i];

            if (string.IsNullOrEmpty(l[GetPropIndex("序号")]))
                continue;

            MajorData md = new MajorData()
            {
                id = l[GetPropIndex("序号")],
                name = l[GetPropIndex("名称")],
                desc = l[GetPropIndex("描述")],
                level = Util.C2Int(l[GetPropIndex("等级")], false, -1),
                spriteId = l[GetPropIndex("图片路径")],
                strAtkp = l[GetPropIndex("物攻")],
                strAtkm = l[GetPropIndex("魔攻")],
                strMp = l[GetPropIndex("魔力")],
                strDefp = l[GetPropIndex("物防")],
                strDefm = l[GetPropIndex("魔防")],
                strHp = l[GetPropIndex("生命")],
                unlockStage = Util.C2Int(l[GetPropIndex("解锁关卡")], false, -1),

                listEquipmentSlots = Util.String2List(l[GetPropIndex("装备位")], '|'),
                listWords = Util.String2List(l[GetPropIndex("词缀")], '|'),
                listSkills = Util.String2List(l[GetPropIndex("技能")], '|'),

                majorType = GetMajorTypeByName(l[GetPropIndex("类型")]),
                listPreMajor = Util.String2List(l[GetPropIndex("前置职业")], '|'),
            };

            // Level-5 entries unlock by stage 39 at the latest: a parsed 50 becomes 39, while -1
            // stays -1.
            if(md.level == 5)
            {
                md.unlockStage = Mathf.Min(39, md.unlockStage);
            }

            dictData[md.id] = md;
        }
    }

    public static MajorData GetMajorData(string id)
    {
        if(dictData.ContainsKey(id))
        {
            return dictData[id];
        }

        return null;
    }

    /// <summary>
    /// Lists ids whose unlockStage is no more than GameData.main.stageDone, optionally filtered by
    /// type name. Because unknown names map to melee, a misspelled type returns the melee entries.
    /// </summary>
    public static List<string> GetMajorIdByType(string type = "")
    {
        List<string> l = new List<string>();

        foreach(var k in dictData.Keys)
        {
            if(dictData[k].unlockStage <= GameData.main.stageDone)
            {
                if (type == "" || GetMajorTypeByName(type) == dictData[k].majorType)
                {
                    l.Add(k);
                }
            }
        }

        return l;
    }

    public static List<string> GetAllMajors()
    {
        List<string> l = new List<string>();

        foreach (var k in dictData.Keys)
        {
            l.Add(k);
        }

        return l;
    }

    /// <summary>
    /// Returns the header column index, or -1 if the name is absent. Every column that Load reads
    /// must be present, since a -1 index fails when the row is read.
    /// </summary>
    private static int GetPropIndex(string strProp)
	{
		if(data == null || data[0].Count == 0)
		{
			Debug.LogError("no major data");
			return -1;
		}

		return data[0].IndexOf(strProp.Trim());
	}

    /// <summary>
    /// Returns the same keys as GetAllMajors, as a new list on each call, so callers may change it
    /// freely.
    /// </summary>
    public static List<string> GetAllDictDataKeys()
    {
        List<string> l = new List<string>();

        foreach(var k in dictData.Keys)
        {
            l.Add(k);
        }

        return l;
    }
}

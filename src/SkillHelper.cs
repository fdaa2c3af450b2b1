/*
 * Loads the skill table from skills.csv and resolves ids of the form "id-level" into
 * level-specific data. Load keys each row by its id column and stores the raw formula strings.
 * GetSkillData evaluates those formulas at the requested level through Util and fills the
 * description placeholders. Lookups made before Load find nothing and return null.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public static class SkillHelper
{
	public enum SkillTarget{
		none,
		melee,
		range
	}

	/// <summary>
	/// Rows built by Load fill only the string fields, so their numeric fields keep these defaults;
	/// resolved entries overwrite them from the formulas.
	/// </summary>
	public class SkillData{
		public string id;
		public string name;
		public string desc;
		public string spriteId;
		public SkillTarget skillTarget;
		public int coolDown = 1;
		public int castTimes = -1;
		public int costMp = 0;

		public string strCoolDown;
		public string strCastTimes;
		public string strCostMp;

		public string int1;
		public string int2;
		public string float1;
		public string float2;
	}
	static Dictionary<string, SkillData> dictData = new Dictionary<string, SkillData>();
	static List<List<string>> data;

	public static string GetSkillTargetName(SkillTarget st){
		switch(st){
		case SkillTarget.none:
			return "无目标";
		case SkillTarget.melee:
			return "近战";
		case SkillTarget.range:
			return "远程";
		}
		return "";
	}

	/// <summary>
	/// Inverse of GetSkillTargetName; any unrecognised text is read as none.
	/// </summary>
	public static SkillTarget GetSkillTargetByName(string str){
		switch(str){
		case "近战":
			return SkillTarget.melee;
		case "远程":
			return SkillTarget.range;
		default:
			return SkillTarget.none;
		}
	}

	public static SkillData GetSkillData(string id){
		// Both base rows and resolved "id-level" entries live in the same cache, so a second
		// lookup of an "id-level" returns the stored object; a base id is resolved at level 1 on
		// every lookup, so its row keeps the formulas.
		if(dictData.ContainsKey(id) && id.Contains("-")){
			return dictData[id];
		}
		// For "abc-3" the base id is "abc" and the level is 3; an id without a dash resolves at
		// level 1.
		string _id = id.Split('-')[0];
		int idLevel = 1;
		if(id.Contains("-")){
			idLevel = Util.C2Int(id.Split('-')[1]);
		}
		if(!dictData.ContainsKey(_id)){
			Debug.Log("cannot find word " + id);
			return null;
		}
		SkillData _sd = dictData[_id];
		SkillData sd = new SkillData (){
			id = id,
			name = _sd.name + Util.C2RomeNum(id).Substring(_id.Length),
		};
		sd.desc = _sd.desc.Replace("$int1$", "" + Util.GetRealValue(_sd.int1, idLevel))
						  .Replace("$int2$", "" + Util.GetRealValue(_sd.int2, idLevel))
						  .Replace("$float1$", "" + Util.GetRealValueF(_sd.float1, idLevel))
						  .Replace("$float2$", "" + Util.GetRealValueF(_sd.float2, idLevel));
		sd.spriteId = _sd.spriteId;
		sd.skillTarget = _sd.skillTarget;
		sd.coolDown = Util.GetRealValue(_sd.strCoolDown, idLevel);
		sd.castTimes = Util.GetRealValue(_sd.strCastTimes, idLevel);
		// A formula that evaluates below zero yields a cost of 0.
		sd.costMp = Math.Max(0, Util.GetRealValue(_sd.strCostMp, idLevel));
		if(id.Contains("-")){
			dictData[id] = sd;
		}
		return sd;
	}

	public static void Load(){
		// Clearing also drops every resolved "id-level" entry, so those are rebuilt from the new
		// rows on their next lookup.
		dictData.Clear ();
		data = CSVUtil.Read ("skills.csv");
		// Row 0 is the header. GetPropIndex finds each column by its header text, so column order
		// in the file does not matter.
		for(int i=1;i<data.Count;i++){
			List<string> listRow = data [i];
			SkillData sd = new SkillData (){
				id = listRow [GetPropIndex ("序号")],
				name = listRow [GetPropIndex ("名称")],
				desc = listRow [GetPropIndex ("描述")],
				spriteId = listRow [GetPropIndex ("图片路径")],
				skillTarget = GetSkillTargetByName(listRow [GetPropIndex ("目标")]),
				strCoolDown = listRow [GetPropIndex ("冷却")],
				strCastTimes = listRow [GetPropIndex ("次数")],
				strCostMp = listRow [GetPropIndex ("消耗")],
				int1 = listRow [GetPropIndex ("int1")],
				int2 = listRow [GetPropIndex ("int2")],
				float1 = listRow [GetPropIndex ("float1")],
				float2 = listRow [GetPropIndex ("float2")],
			};
			dictData [sd.id] = sd;
		}
	}

	/// <summary>
	/// Returns -1 when no table is loaded or its header is empty; otherwise returns the header
	/// index of the trimmed name, which is -1 if absent.
	/// </summary>
	static int GetPropIndex(string strProp){
		if (data == null || data [0].Count == 0) {
			Debug.LogError ("no skill data");
			return -1;
		}
		return data [0].IndexOf (strProp.Trim());
	}

	/// <summary>
	/// The returned list is a fresh copy holding both base ids and any cached "id-level" ids.
	/// </summary>
	public static List<string> GetAllDictDataKeys (){
		List<string> ids = new List<string> ();
		foreach(string key in dictData.Keys){
			ids.Add (key);
		}
		return ids;
	}
}

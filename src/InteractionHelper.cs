/*
 * Loads interactions.csv into a dictionary of InteractionData keyed by the id column. Row 0 is the
 * header, and GetPropIndex finds each column by its header name. Load must run before
 * GetInteractionData, which logs an error and returns null for unknown ids.
 */
using System.Collections.Generic;
using UnityEngine;

public static class InteractionHelper {
	public class InteractionData
	{
		public string id;
		public string name;
		public string desc;
		public string spriteIdBefore;
		public string spriteIdAfter;
		public bool interBefore;
		public bool interAfter;
	}

	static Dictionary<string,InteractionData> dictData = new Dictionary<string,InteractionData>();

	public static InteractionData GetInteractionData(string id)
	{
		if (InteractionHelper.dictData.ContainsKey (id)) {
			return InteractionHelper.dictData [id];
		}
		Debug.LogError ("not found:"+id);
		return null;
	}

	/// <summary>
	/// Raw CSV rows from the last Load, kept so GetPropIndex can search the header row.
	/// </summary>
	static List<List<string>> data;


	public static void Load()
	{
		InteractionHelper.dictData.Clear ();

		data = CSVUtil.Read ("interactions.csv");
		// Starts at 1 to skip the header row.
		for (int i = 1; i < data.Count; i++) {
			List<string> list = data [i];
			InteractionData d = new InteractionData ();
			d.id = list [GetPropIndex("序号")];
			d.name = list [GetPropIndex ("名称")];
			d.desc = list [GetPropIndex ("描述")];
			d.spriteIdBefore = list [GetPropIndex ("互动前图片")];
			d.spriteIdAfter = list [GetPropIndex ("互动后图片")];
			// A flag is true only when the cell equals "是" exactly.
			d.interBefore = list [GetPropIndex ("互动前可交互")]=="是";
			d.interAfter = list [GetPropIndex ("互动后可交互")]=="是";
			// A later row with a duplicate id overwrites the earlier one.
			InteractionHelper.dictData [d.id] = d;
		}
	}

	static int GetPropIndex(string strProp)
	{
		if (data == null || data [0].Count == 0) {
			Debug.LogError ("no interaction data");
			return -1;
		}
		// Returns -1 both when no data is loaded and when the header lacks the column.
		return data [0].IndexOf (strProp.Trim());
	}

	public static List<string> GetAllDictDataKeys()
	{
		List<string> ls = new List<string> ();
		foreach (string s in InteractionHelper.dictData.Keys) {
			ls.Add (s);
		}
		return ls;
	}
}

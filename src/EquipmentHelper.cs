/*
 * Loads equipment rows from equipments.csv into a static dictionary keyed by id. For each row it
 * works out combat stats, research and production costs, loads, price and material needs from the
 * wear level, rarity and rate columns. Load must run first: it keeps the raw rows in data so
 * GetPropIndex can find columns by header name, and it calls GetRealValue for each stat.
 * GetEquipmentData returns base entries directly and builds quality variants for ids of the form
 * base-quality on demand, caching them in the same dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class EquipmentHelper
{
	/// <summary>
	/// Raw CSV rows from the last Load; row 0 is the header that GetPropIndex searches, so it must
	/// be set before any column lookup.
	/// </summary>
	private static List<List<string>> data;

	/// 装备属性计算完整逻辑
	public static int GetRealValue(string value, string prop, int level, EquipmentHelper.StoreType st)
	{
		if (value == "0" || value.Trim() == "")
		{
			return 0;
		}
		float factor = 1f;
		string propDef = PropHelper.GetPropData(EquipmentHelper.GetStoreTypeName(st)).dict[prop];
		string strFactor = PropHelper.GetPropData(value).dict[prop];
		float realValueF = Util.GetRealValueF(propDef, level);
		factor = Util.C2Float(strFactor, false, -1f);
		return (int)(realValueF * factor);
	}

	public static string GetStoreTypeName(EquipmentHelper.StoreType st)
	{
		return EquipmentHelper.dictStoreTypeName[st];
	}

	/// <summary>
	/// Linear reverse search over dictStoreTypeName; a name matching no entry, such as a blank
	/// cell, yields weapon.
	/// </summary>
	public static EquipmentHelper.StoreType GetStoreTypeByName(string name)
	{
		foreach (EquipmentHelper.StoreType storeType in EquipmentHelper.dictStoreTypeName.Keys)
		{
			if (EquipmentHelper.dictStoreTypeName[storeType] == name)
			{
				return storeType;
			}
		}
		return EquipmentHelper.StoreType.weapon;
	}

	/// <summary>
	/// Plain ids are only looked up. Ids containing '-' are read as base-quality, for example
	/// "12-2". A missing variant is derived from the base entry and stored under the full id, so
	/// later calls take the early return.
	/// </summary>
	public static EquipmentHelper.EquipmentData GetEquipmentData(string id)
	{
		if (id.IndexOf("-", StringComparison.Ordinal) == -1)
		{
			if (EquipmentHelper.dictData.ContainsKey(id))
			{
				return EquipmentHelper.dictData[id];
			}
			return null;
		}
		else
		{
			if (EquipmentHelper.dictData.ContainsKey(id))
			{
				return EquipmentHelper.dictData[id];
			}
			string key = id.Split(new char[]
			{
				'-'
			})[0];
			int quality = Util.C2Int(id.Split(new char[]
			{
				'-'
			})[1], false, -1);
			if (!EquipmentHelper.dictData.ContainsKey(key))
			{
				return null;
			}
			EquipmentHelper.EquipmentData equipmentData = Util.DeepCopy<EquipmentHelper.EquipmentData>(EquipmentHelper.dictData[key]);
			equipmentData.id = id;
			equipmentData.rare += quality;
			// Each nonzero stat becomes the larger of stat + quality and the truncated stat ×
			// 1.15^quality, so it rises by at least quality. For example, atkp 10 at quality 2
			// gives max(12, 13) = 13, and atkp 3 at quality 1 gives max(4, 3) = 4.
			equipmentData.atkp = ((equipmentData.atkp == 0) ? 0 : Math.Max(equipmentData.atkp + quality, (int)(Math.Pow(1.15, quality) * equipmentData.atkp)));
			equipmentData.atkm = ((equipmentData.atkm == 0) ? 0 : Math.Max(equipmentData.atkm + quality, (int)(Math.Pow(1.15, quality) * equipmentData.atkm)));
			equipmentData.mp = ((equipmentData.mp == 0) ? 0 : Math.Max(equipmentData.mp + quality, (int)(Math.Pow(1.15, quality) * equipmentData.mp)));
			// Defenses grow with the slower 1.05 base: defp 20 at quality 2 gives max(22, 22) =
			// 22.
			equipmentData.defp = ((equipmentData.defp == 0) ? 0 : Math.Max(equipmentData.defp + quality, (int)(Math.Pow(1.05, quality) * equipmentData.defp)));
			equipmentData.defm = ((equipmentData.defm == 0) ? 0 : Math.Max(equipmentData.defm + quality, (int)(Math.Pow(1.05, quality) * equipmentData.defm)));
			equipmentData.hp = ((equipmentData.hp == 0) ? 0 : Math.Max(equipmentData.hp + quality, (int)(Math.Pow(1.15, quality) * equipmentData.hp)));
			// Price triples per quality step, so quality 2 multiplies it by 9; sell time grows by
			// 1.1 per step.
			equipmentData.price = (int)(Math.Pow(3.0, quality) * equipmentData.price);
			equipmentData.sellTime = (int)(Math.Pow(1.1, quality) * equipmentData.sellTime);
			// Only qualities 1 to 3 get a name prefix; other values keep the base name while stats
			// and rare still change.
			switch (quality)
			{
			case 1:
				equipmentData.name = "优秀的" + equipmentData.name;
				break;
			case 2:
				equipmentData.name = "精良的" + equipmentData.name;
				break;
			case 3:
				equipmentData.name = "完美的" + equipmentData.name;
				break;
			}
			EquipmentHelper.dictData[id] = equipmentData;
			return equipmentData;
		}
	}

	/// <summary>
	/// Rebuilds dictData from the file, dropping cached quality variants as well. Columns are found
	/// by header name, so their order in the file does not matter, but every named header must be
	/// present.
	/// </summary>
	public static void Load()
	{
		EquipmentHelper.dictData.Clear();
		EquipmentHelper.data = CSVUtil.Read("equipments.csv");
		// Row 0 is the header; rows with an empty id cell are skipped.
		for (int i = 1; i < EquipmentHelper.data.Count; i++)
		{
			List<string> list = EquipmentHelper.data[i];
			if (!(list[EquipmentHelper.GetPropIndex("序号")] == ""))
			{
				EquipmentHelper.EquipmentData equipmentData = new EquipmentHelper.EquipmentData
				{
					id = list[EquipmentHelper.GetPropIndex("序号")],
					name = list[EquipmentHelper.GetPropIndex("名称")],
					spriteId = list[EquipmentHelper.GetPropIndex("图片地址")],
					storeType = EquipmentHelper.GetStoreTypeByName(list[EquipmentHelper.GetPropIndex("类型")]),
					equipmentType = list[EquipmentHelper.GetPropIndex("详细类型")],
					desc = list[EquipmentHelper.GetPropIndex("描述")],
					levelNeed = Util.C2Int(list[EquipmentHelper.GetPropIndex("穿戴等级")], false, -1),
					rate = Util.C2Float(list[EquipmentHelper.GetPropIndex("比例")], true, 1f),
					rare = Util.C2Int(list[EquipmentHelper.GetPropIndex("基础稀有度")], false, -1),
					dictInventRes = Util.String2DictInt(list[EquipmentHelper.GetPropIndex("研究材料")]),
					dictProduceRes = Util.String2DictInt(list[EquipmentHelper.GetPropIndex("制造材料")]),
					listAdditionWords = new List<string>(),
					listAdditionSkills = new List<string>(),
					listPreConditions = new List<string>()
				};
				float rate = equipmentData.rate;
				// levelReal adds rarity above 1 to the wear level: levelNeed 10 with rare 2 gives
				// 11.
				equipmentData.levelReal = equipmentData.levelNeed + equipmentData.rare - 1;
				// The material budget grows by 6 per wear level: levelNeed 10 gives 65, and rate
				// 1.5 then turns that into 97.
				int resBudget = 5 + equipmentData.levelNeed * 6;
				resBudget = (int)(resBudget * equipmentData.rate);
				string strWeights = list[EquipmentHelper.GetPropIndex("金木布皮药食")];
				Dictionary<string, int> dictWeights = new Dictionary<string, int>();
				// The weight cell must hold six '|'-separated numbers in the fixed order of the
				// keys below.
				string[] weights = strWeights.Split(new char[]
				{
					'|'
				});
				dictWeights["金属"] = Util.C2Int(weights[0], false, -1);
				dictWeights["木材"] = Util.C2Int(weights[1], false, -1);
				dictWeights["布料"] = Util.C2Int(weights[2], false, -1);
				dictWeights["皮革"] = Util.C2Int(weights[3], false, -1);
				dictWeights["药材"] = Util.C2Int(weights[4], false, -1);
				dictWeights["食物"] = Util.C2Int(weights[5], false, -1);
				int weightTotal = 0;
				List<string> listMaterials = new List<string>();
				foreach (string material in dictWeights.Keys)
				{
					listMaterials.Add(material);
					weightTotal += dictWeights[material];
				}
				// Each key gets its weight's share of the budget, truncated: weights 2|1|0|0|0|1
				// with budget 65 give 32, 16 and 16, and zero shares are not written. A positive
				// share overwrites any count parsed from the material columns. The research count
				// is the share × min(5, 2 + levelNeed / 5), so ×4 at levelNeed 10 and ×5 from
				// levelNeed 15.
				foreach (string material in listMaterials)
				{
					int share = (int)((float)dictWeights[material] / weightTotal * resBudget);
					if (share > 0)
					{
						equipmentData.dictProduceRes[material] = share;
						equipmentData.dictInventRes[material] = share * Math.Min(5, 2 + equipmentData.levelNeed / 5);
					}
				}
				// The 图纸 entry moves to a key with "*" and this item's id appended, keeping its
				// count.
				if (equipmentData.dictInventRes.ContainsKey("图纸"))
				{
					int blueprintCount = equipmentData.dictInventRes["图纸"];
					equipmentData.dictInventRes.Remove("图纸");
					equipmentData.dictInventRes["图纸*" + equipmentData.id] = blueprintCount;
				}
				// Each stat cell goes through GetRealValue at levelReal, then is scaled by rate
				// and truncated again.
				equipmentData.atkp = (int)(EquipmentHelper.GetRealValue(list[EquipmentHelper.GetPropIndex("物攻")], "atkp", equipmentData.levelReal, equipmentData.storeType) * rate);
				equipmentData.atkm = (int)(EquipmentHelper.GetRealValue(list[EquipmentHelper.GetPropIndex("魔攻")], "atkm", equipmentData.levelReal, equipmentData.storeType) * rate);
				equipmentData.defp = (int)(EquipmentHelper.GetRealValue(list[EquipmentHelper.GetPropIndex("物防")], "defp", equipmentData.levelReal, equipmentData.storeType) * rate);
				equipmentData.defm = (int)(EquipmentHelper.GetRealValue(list[EquipmentHelper.GetPropIndex("魔防")], "defm", equipmentData.levelReal, equipmentData.storeType) * rate);
				equipmentData.hp = (int)(EquipmentHelper.GetRealValue(list[EquipmentHelper.GetPropIndex("生命")], "hp", equipmentData.levelReal, equipmentData.storeType) * rate);
				equipmentData.mp = (int)(EquipmentHelper.GetRealValue(list[EquipmentHelper.GetPropIndex("魔力")], "mp", equipmentData.levelReal, equipmentData.storeType) * rate);
				// Worked for levelNeed 10, levelReal 11, rate 1: factoryLevel 3, stage 8, tier 2,
				// inventCost 11·10·2³ = 880, inventLoad min(2640, 19800) = 2640, inventRate 0.9,
				// and produceLoad min((int)(√2640 + 30) · 3, 990) = 243.
				equipmentData.factoryLevel = equipmentData.levelNeed / 3;
				equipmentData.stage = equipmentData.levelNeed - 2;
				int tier = 1 + equipmentData.levelNeed / 6;
				equipmentData.inventCost = (int)(equipmentData.levelReal * 10f * Math.Pow(tier, 3.0) * rate);
				equipmentData.inventLoad = Mathf.Min((int)(equipmentData.levelReal * 120f * rate * Math.Pow(tier, 1.0)), equipmentData.levelReal * 30 * 60);
				equipmentData.inventRate = 1f - (tier - 1) * 0.1f;
				equipmentData.produceLoad = Mathf.Min((int)(Mathf.Pow(equipmentData.inventLoad, 0.5f) * rate + 30f) * (equipmentData.levelNeed / 4 + 1), equipmentData.levelReal * 90);
				// levelReal/10 is integer division, so the factor is 1 below level 20 and then
				// rises by one every 10 levels.
				equipmentData.price = (int)(equipmentData.levelReal * 15f * rate * Mathf.Max(1, equipmentData.levelReal / 10));
				// With the same numbers the base price is 11·15·1 = 165. Rarity then doubles it at
				// rare 3 and quadruples it at rare 4; other rarities leave it unchanged.
				if (equipmentData.rare == 2)
				{
					equipmentData.price = equipmentData.price;
				}
				if (equipmentData.rare == 3)
				{
					equipmentData.price *= 2;
				}
				if (equipmentData.rare == 4)
				{
					equipmentData.price *= 4;
				}
				equipmentData.sellTime = (int)(rate * equipmentData.levelReal * 160f);
				// Preconditions, addition words and addition skills are '|'-separated lists; blank
				// or whitespace-only entries are dropped.
				string[] preConditions = list[EquipmentHelper.GetPropIndex("前置条件")].Split(new char[]
				{
					'|'
				});
				for (int j = 0; j < preConditions.Length; j++)
				{
					string entry = preConditions[j];
					if (entry.Trim() != "")
					{
						equipmentData.listPreConditions.Add(entry);
					}
				}
				// batch starts true and turns false as soon as any production material lies
				// outside the six weight keys, including entries from the material column itself.
				foreach (string resId in equipmentData.dictProduceRes.Keys)
				{
					if (new List<string>
					{
						"金属",
						"木材",
						"药材",
						"食物",
						"布料",
						"皮革"
					}.IndexOf(resId) == -1)
					{
						equipmentData.batch = false;
						break;
					}
				}
				string[] additionWords = list[EquipmentHelper.GetPropIndex("附加词缀")].Split(new char[]
				{
					'|'
				});
				for (int l = 0; l < additionWords.Length; l++)
				{
					string entry = additionWords[l];
					if (entry.Trim() != "")
					{
						equipmentData.listAdditionWords.Add(entry);
					}
				}
				string[] additionSkills = list[EquipmentHelper.GetPropIndex("附加技能")].Split(new char[]
				{
					'|'
				});
				for (int m = 0; m < additionSkills.Length; m++)
				{
					string entry = additionSkills[m];
					if (entry.Trim() != "")
					{
						equipmentData.listAdditionSkills.Add(entry);
					}
				}
				// Material cost is added after the rarity multiplier, so rarity does not scale it;
				// each production material's ResHelper price is multiplied by its count.
				int materialPrice = 0;
				foreach (string resId in equipmentData.dictProduceRes.Keys)
				{
					materialPrice += ResHelper.GetResData(resId).price * equipmentData.dictProduceRes[resId];
				}
				equipmentData.price += materialPrice;
				EquipmentHelper.dictData[equipmentData.id] = equipmentData;
			}
		}
	}

	/// <summary>
	/// Returns only base ids, leaving out cached quality variants because their ids contain '-'.
	/// </summary>
	public static List<string> GetAllEquipmentId()
	{
		List<string> list = new List<string>();
		foreach (string id in EquipmentHelper.dictData.Keys)
		{
			if (id.IndexOf("-") == -1)
			{
				list.Add(id);
			}
		}
		return list;
	}

	/// <summary>
	/// Searches the header row for the trimmed name; a missing header gives -1, and indexing a row
	/// with that throws.
	/// </summary>
	private static int GetPropIndex(string strProp)
	{
		if (EquipmentHelper.data == null || EquipmentHelper.data[0].Count == 0)
		{
			Debug.LogError("no item data");
			return -1;
		}
		return EquipmentHelper.data[0].IndexOf(strProp.Trim());
	}

	public static List<string> GetAllDictDataKeys()
	{
		List<string> list = new List<string>();
		foreach (string item in dictData.Keys)
		{
			list.Add(item);
		}
		return list;
	}

	/// <summary>
	/// Display names for each StoreType; GetRealValue uses them as prop-data keys and Load matches
	/// the type column against them.
	/// </summary>
	private static readonly Dictionary<EquipmentHelper.StoreType, string> dictStoreTypeName = new Dictionary<EquipmentHelper.StoreType, string>
	{
		{
			EquipmentHelper.StoreType.weapon,
			"武器"
		},
		{
			EquipmentHelper.StoreType.armor,
			"护甲"
		},
		{
			EquipmentHelper.StoreType.jewelry,
			"首饰"
		},
		{
			EquipmentHelper.StoreType.grocery,
			"杂货"
		}
	};

	private static Dictionary<string, EquipmentHelper.EquipmentData> dictData = new Dictionary<string, EquipmentHelper.EquipmentData>();

	public enum StoreType
	{
		weapon,
		armor,
		jewelry,
		grocery
	}

	/// <summary>
	/// Filled entirely by Load; quality variants from GetEquipmentData differ in id, rare, stats,
	/// price, sellTime and name.
	/// </summary>
	[Serializable]
	public class EquipmentData
	{
		public string id;
		public string name;
		public string spriteId;
		public EquipmentHelper.StoreType storeType;
		public string equipmentType;
		public string desc;
		public int levelNeed;
		public int levelReal;
		public float rate;
		public int rare;
		public bool batch = true;
		public int factoryLevel;
		public int stage;
		public int inventLoad;
		public int inventCost;
		public float inventRate;
		public Dictionary<string, int> dictInventRes;
		public int produceLoad;
		public Dictionary<string, int> dictProduceRes;
		public int price;
		public int sellTime;
		public int atkp;
		public int atkm;
		public int mp;
		public int defp;
		public int defm;
		public int hp;
		public List<string> listPreConditions;
		public List<string> listAdditionWords;
		public List<string> listAdditionSkills;
	}
}

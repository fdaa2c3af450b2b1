/*
 * Rolls random loot as dictionaries that map an item id to a count, for three sources: a defeated
 * monster, a box scaled by level and box rarity, and a used chest or pack whose id picks the roll.
 * The methods read static game tables (monster, stage, resource, equipment) and, in BattleScene,
 * the team's light ratio. The lower the light, the more often a drop is doubled. Keys may be
 * resource ids, equipment ids with a rarity suffix, or "图纸碎片", into which unwanted blueprints are
 * converted. Each call returns a new dictionary, except that GetChestUseLoot returns null for an
 * id it does not recognise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LootHelper
{
	/// <summary>
	/// Builds the rate table from the normal drop string, adding the elite rates for elites, or the
	/// elite and boss rates for bosses, merged with Util.DictAddFloat.
	/// </summary>
	public static Dictionary<string, int> GetMonsterLoot(string monsterId, int level, string stageId, bool elite = false, bool boss = false)
	{
        var md = MonsterHelper.GetMonsterData(monsterId);
		var dictMonster = Util.String2Dict(md.strDropNormal);

		// Elite is tested first, so setting both flags gives only the elite additions.
		if(elite)
		{
            dictMonster = Util.DictAddFloat(dictMonster, Util.String2Dict(md.strDropElite));
        }
		else if(boss)
		{
            dictMonster = Util.DictAddFloat(dictMonster, Util.String2Dict(md.strDropElite));
            dictMonster = Util.DictAddFloat(dictMonster, Util.String2Dict(md.strDropBoss));
        }

        Dictionary<string, int> dict = new Dictionary<string, int>();

        foreach (string k in dictMonster.Keys)
		{
			float v = dictMonster[k];

			// Each table entry gets one independent roll. A rate of 0.3 drops that item about 30%
			// of the time, as a count of 1.
			if(Random.Range(0f, 1f) < v)
			{
				dict[k] = 1;

                // The doubling roll passes when a random number exceeds light / GetLightMax(). At
                // a ratio of 0.3, about 70% of drops become 2.
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleScene" && Random.Range(0f, 1f) > Team.main.light / Team.main.GetLightMax())
				{
                    dict[k] = 2;
                }
			}
		}

		return dict;
	}

    public static Dictionary<string, int> GetBoxLoot(int levelInput, int boxRare, string stageId)
    {
        int level = levelInput;
        int bestStageLevel = -1;
        int bestStageIndex = -1;

        // Scans stage ids "0" to "59" for the highest stage level that is no more than levelInput
        // + 1; on equal levels the earlier stage is kept. For example, if levelInput is 20 and
        // stage "7" has level 18 while stage "8" has level 22, stage "7" is chosen.
        for (int i = 0; i < 60; i++)
        {
            var sd = StageHelper.GetStageData(i.ToString());

            if (sd != null)
            {
                if (sd.level <= level + 1 && sd.level > bestStageLevel)
                {
                    bestStageIndex = i + 1;
                    bestStageLevel = sd.level;
                }
            }
        }

        // If such a stage with a level above 0 was found, level becomes its index plus one (8 in
        // the example above), and every later roll uses that value.
        if (bestStageLevel > 0)
        {
            level = bestStageIndex;
        }

        Dictionary<string, int> dict = new Dictionary<string, int>();

        // Box rarity sets the number of rolls: boxRare 0 gives 1 roll and boxRare 2 gives 5.
        int num = 1 + boxRare * 2;

        while (num > 0)
        {
            num--;

            int counts = 1;
            string id = "";

            string type = "材料";
            // The blueprint chance is 0.15 * (1 - level / 100). Level 20 gives 12%, and a level of
            // 100 or more gives none.
            float v = level / 100.0f;

            if (Random.Range(0, 1f) < 0.15f * (1 - v))
            {
                type = "图纸";
            }

            List<string> lists = ResHelper.GetResIdByType(type);
            lists.Remove("图纸碎片");

            List<string> filtered = new List<string>();

            foreach (var s in lists)
            {
                var rd = ResHelper.GetResData(s);

                // A candidate must have a level strictly between level - 10 and level + boxRare,
                // and a rarity no higher than min(3, boxRare + 1). For example, level 8 with
                // boxRare 1 keeps levels -1 to 8 and rarities 1 to 2. If no candidate passes, the
                // roll yields nothing.
                if (rd.level < level + boxRare && rd.level > level - 10 && rd.rare <= Mathf.Min(3, boxRare + 1))
                {
                    filtered.Add(rd.id);
                }
            }

            if (filtered.Count != 0)
            {
                int m = Random.Range(0, filtered.Count);
                id = filtered[m];

                if(type == "图纸")
                {
                    // A whole blueprint is kept only if all of these hold: it is not yet in this
                    // box, it is not in SceneTransfer.dictItemsTakeBack, GameHelper.CanTakeRes
                    // refuses it, and the equipment id after the '*' is not in
                    // listEquipmentInvented.
                    bool keepBlueprint = false;

                    if(!dict.ContainsKey(id) && !SceneTransfer.dictItemsTakeBack.ContainsKey(id))
                    {
                        var dictTry = new Dictionary<string, int>();
                        dictTry[id] = 1;

                        if(!GameHelper.CanTakeRes(dictTry) && GameData.main.listEquipmentInvented.IndexOf(id.Split('*')[1]) == -1)
                        {
                            keepBlueprint = true;
                        }
                    }

                    if(!keepBlueprint)
                    {
                        var rd = ResHelper.GetResData(id);
                        // Otherwise it becomes rare - 1 fragments, with a minimum of 1. A rare-3
                        // blueprint gives 2 fragments.
                        if (rd.rare > 1)
                            counts = rd.rare - 1;

                        id = "图纸碎片";
                    }
                }

                if (GameHelper.IsBaseRes(id))
                {
                    // Base resources come in amounts of 3 to 13: 8 plus a value from -5 to 5,
                    // because the integer Range excludes 6.
                    counts = 8 + Random.Range(-5, 6);
                }

                if (!dict.ContainsKey(id))
                    dict[id] = 0;

                // This uses the same light-based doubling as monster loot, applied to the whole
                // count of this roll.
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleScene" && Random.Range(0f, 1f) > Team.main.light / Team.main.GetLightMax())
                {
                    counts *= 2;
                }

                dict[id] += counts;
            }
        }

        // In BattleScene there are bonus fragments with a probability of about level / 240, using
        // the possibly remapped level, and there are 1 to 3 of them.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleScene" && Random.Range(0f, 1f) > 1.0f - level / 240.0f)
        {
            int counts = Random.Range(1, 4);

            if (!dict.ContainsKey("图纸碎片"))
                dict["图纸碎片"] = 0;

            dict["图纸碎片"] += counts;
        }

        return dict;
    }

    public static Dictionary<string, int> GetChestUseLoot(string id, int rare)
    {
        // Branches match id by substring in this order, so an id containing several keywords takes
        // the first branch it matches. Exact pack ids are checked last.
        if(id.IndexOf("资源") != -1)
        {
            // Rare 2 gives 1000 of each of the six resources and rare 3 gives 1000000; any other
            // rare gives 500.
            int num = 500;

            if (rare == 2)
                num = 1000;
            if (rare == 3)
                num = 1000000;

            return new Dictionary<string, int>()
            {
                ["金属"] = num,
                ["木材"] = num,
                ["布料"] = num,
                ["皮革"] = num,
                ["药材"] = num,
                ["食物"] = num,
            };
        }
        else if (id.IndexOf("装备") != -1)
        {
            // The equipment window on levelReal runs from stageDone - 10 to stageDone + 8. For
            // example, stageDone 12 admits levels 2 to 20. Grocery items are excluded.
            int lvMax = GameData.main.stageDone + 8;
            int lvMin = GameData.main.stageDone - 10;

            var allEquipmentIDs = EquipmentHelper.GetAllEquipmentId();
            List<string> single = new List<string>();
            List<string> batch = new List<string>();

            foreach (var equipmentId in allEquipmentIDs)
            {
                var ed = EquipmentHelper.GetEquipmentData(equipmentId);

                if (ed.storeType == EquipmentHelper.StoreType.grocery)
                    continue;

                if (ed.levelReal > lvMax)
                    continue;

                if (ed.levelReal < lvMin)
                    continue;

                if (ed.batch)
                    batch.Add(equipmentId);
                else
                    single.Add(equipmentId);
            }

            Dictionary<string, int> dict = new Dictionary<string, int>();

            // There are five picks: the first two from non-batch items and the other three from
            // batch items. Each pool must be non-empty for its index to be valid.
            for (int count = 0; count < 5; count++)
            {
                var from = count < 2 ? single : batch;
                var itemId = from[Random.Range(0, from.Count)];

                var ed = EquipmentHelper.GetEquipmentData(itemId);

                // The tier roll walks down from rare, with rate 0.1 at tier 4, 0.2 at tier 3, 0.4
                // at tier 2 and 1.0 at tier 1; tiers above 4 keep 1.0. For example, rare 3 first
                // tries 20%, then 40%, then tier 1.
                for (int i = rare; i > 0; i--)
                {
                    float v = 1.0f;

                    switch (i)
                    {
                        case 4:
                            v = 0.1f;
                            break;
                        case 3:
                            v = 0.2f;
                            break;
                        case 2:
                            v = 0.4f;
                            break;
                        case 1:
                            v = 1.0f;
                            break;
                    }

                    if (Util.RandomRate(v))
                    {
                        // When the winning tier is above the item's own rarity, the id gets the
                        // difference as a suffix. A rare-1 item won at tier 3 becomes "id-2".
                        if (i > ed.rare && ed.storeType != EquipmentHelper.StoreType.grocery)
                        {
                            var variant = i - ed.rare;
                            itemId = itemId + "-" + variant;
                        }

                        if (!dict.ContainsKey(itemId))
                            dict[itemId] = 0;

                        dict[itemId]++;

                        break;
                    }
                }
            }

            return dict;
        }
        else if (id.IndexOf("材料") != -1)
        {
            // Materials whose level is above stageDone + 8 are dropped, and the rest are grouped
            // into six buckets indexed by rare - 1, so rarities must be between 1 and 6.
            int lvMax = GameData.main.stageDone + 8;

            var llist = ResHelper.GetResIdByType("材料");
            List<List<string>> listsByRare = new List<List<string>>();

            for (int i = 0; i < 6; i++)
            {
                listsByRare.Add(new List<string>());
            }

            for (int i = llist.Count - 1; i >= 0; i--)
            {
                var rd = ResHelper.GetResData(llist[i]);

                if (rd.level > lvMax)
                {
                    continue;
                }

                listsByRare[rd.rare - 1].Add(llist[i]);
            }

            Dictionary<string, int> dict = new Dictionary<string, int>();

            for (int count = 0; count < 5; count++)
            {
                for (int i = rare; i > 0; i--)
                {
                    float v = 1.0f;

                    switch (i)
                    {
                        case 4:
                            v = 0.1f;
                            break;
                        case 3:
                            v = 0.2f;
                            break;
                        case 2:
                            v = 0.4f;
                            break;
                        case 1:
                            v = 1.0f;
                            break;
                    }

                    // This uses the same tier roll, but a tier with an empty bucket also fails and
                    // the walk moves down. If every tier fails, that pick adds nothing.
                    if (Util.RandomRate(v) && listsByRare[i - 1].Count > 0)
                    {
                        var itemId = listsByRare[i - 1][Random.Range(0, listsByRare[i - 1].Count)];

                        if (!dict.ContainsKey(itemId))
                            dict[itemId] = 0;

                        dict[itemId]++;

                        break;
                    }
                }
            }

            return dict;
        }
        else if (id.IndexOf("图纸") != -1)
        {
            int lvMax = GameData.main.stageDone + 8;

            var lists = ResHelper.GetResIdByType("图纸");
            List<List<string>> listsByRare = new List<List<string>>();

            for (int i = 0; i < 6; i++)
            {
                listsByRare.Add(new List<string>());
            }

            for (int i = lists.Count - 1; i >= 0; i--)
            {
                var rd = ResHelper.GetResData(lists[i]);

                if (rd.level > lvMax)
                {
                    continue;
                }

                listsByRare[rd.rare - 1].Add(lists[i]);
            }

            Dictionary<string, int> dict = new Dictionary<string, int>();

            for (int count = 0; count < 5; count++)
            {
                int i = rare;

                while(i > 0)
                {
                    float v = 1.0f;

                    switch (i)
                    {
                        case 4:
                            v = 0.1f;
                            break;
                        case 3:
                            v = 0.2f;
                            break;
                        case 2:
                            v = 0.4f;
                            break;
                        case 1:
                            v = 1.0f;
                            break;
                    }

                    // A rolled blueprint stays whole only if its equipment, taken after the '*',
                    // is not yet invented and CanTakeRes refuses it; in every other case it
                    // becomes one "图纸碎片".
                    if (Util.RandomRate(v) && listsByRare[i - 1].Count > 0)
                    {
                        var itemId = listsByRare[i - 1][Random.Range(0, listsByRare[i - 1].Count)];
                        var eid = itemId.Split('*')[1];

                        if(GameData.main.listEquipmentInvented.IndexOf(eid) == -1)
                        {
                            var dictTry = new Dictionary<string, int>();
                            dictTry[itemId] = 1;

                            if(GameHelper.CanTakeRes(dictTry))
                            {
                                itemId = "图纸碎片";
                            }
                        }
                        else
                        {
                            itemId = "图纸碎片";
                        }

                        if (!dict.ContainsKey(itemId))
                            dict[itemId] = 0;

                        dict[itemId]++;

                        break;
                    }
                    else
                    {
                        // When every tier fails, the pick still yields one fragment, so for rare 1
                        // or more each of the five picks adds exactly one item.
                        i--;

                        if(i <= 0)
                        {
                            var itemId = "图纸碎片";

                            if (!dict.ContainsKey(itemId))
                                dict[itemId] = 0;

                            dict[itemId]++;

                            break;
                        }
                    }
                }

            }

            return dict;
        }
		else if (id.IndexOf("人气") != -1)
		{
			// Fame chests are sized by the first character of the id. "小" gives 25, "中" gives half
			// of GameHelper.GetFameMax(), "大" gives all of it, and anything else gives 0. The
			// value is truncated to int.
			float v = 0.0f;

			if(id.IndexOf("小") == 0)
            {
                v = 25.0f;
            }
			else if(id.IndexOf("中") == 0)
            {
                v = GameHelper.GetFameMax() * 0.5f;
            }
			else if(id.IndexOf("大") == 0)
            {
                v = GameHelper.GetFameMax() * 1f;
            }

			return new Dictionary<string, int>()
			{
				["人气"] = (int)v,
			};
		}
        else if (id == "金属包")
        {
            // Each single-resource pack grants 2000 of its own resource.
            int num = 2000;

            return new Dictionary<string, int>()
            {
                ["金属"] = num,
            };
        }
        else if (id == "木材包")
        {
            int num = 2000;

            return new Dictionary<string, int>()
            {
                ["木材"] = num,
            };
        }
        else if (id == "布料包")
        {
            int num = 2000;

            return new Dictionary<string, int>()
            {
                ["布料"] = num,
            };
        }
        else if (id == "皮革包")
        {
            int num = 2000;

            return new Dictionary<string, int>()
            {
                ["皮革"] = num,
            };
        }
        else if (id == "药材包")
        {
            int num = 2000;

            return new Dictionary<string, int>()
            {
                ["药材"] = num,
            };
        }
        else if (id == "食物包")
        {
            int num = 2000;

            return new Dictionary<string, int>()
            {
                ["食物"] = num,
            };
        }

        // An unmatched id returns null, so callers must check for it.
        return null;
    }
}

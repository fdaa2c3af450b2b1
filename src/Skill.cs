/*
 * Skill stores the state of one castable ability: its id, its remaining cooldown, its remaining
 * casts and the equipment id it came from. Fixed numbers such as cooldown, cast count and mana
 * cost come from SkillHelper, looked up by the full id. CanCast checks readiness against the
 * owning hero, which is found by scanning Team.main.listHeros. Cast spends cooldown, casts and
 * mana, rolls to hit when a target is given, then splits the id into a name and a level. It
 * branches on the name to damage, heal, add buffs, change team resources or reveal map units, and
 * each branch plays a sound and returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ==================== 技能数据 ====================
public class Skill
{
	/// <summary>
	/// Can carry a level suffix after '-', as in "火球术-3". Cast parses that suffix, while
	/// GetSkillData looks up the whole string unchanged.
	/// </summary>
	public string skillId;

	/// <summary>
	/// Cast sets this to the data's coolDown, and CanCast refuses while it is above zero.
	/// </summary>
	public int leftCoolDown;
	/// <summary>
	/// CanCast treats only 0 as exhausted, and Cast decrements only positive values. A negative
	/// count therefore passes every check and is never reduced.
	/// </summary>
	public int leftCastTimes;

	/// <summary>
	/// Returns the skill to a ready state: no cooldown and the full cast count from its data.
	/// </summary>
	public void Reset()
	{
		this.leftCoolDown = 0;
		this.leftCastTimes = this.GetSkillData().castTimes;
	}

	public SkillHelper.SkillData GetSkillData()
	{
		return SkillHelper.GetSkillData(this.skillId);
	}

	/// <summary>
	/// Linear search that returns the first hero whose listSkills holds this exact instance. Skill
	/// does not override Equals, so IndexOf compares references. The result is null when no hero in
	/// the main team owns the skill.
	/// </summary>
	public Hero GetOwner()
	{
		foreach (Hero hero in Team.main.listHeros)
		{
			if (hero.listSkills.IndexOf(this) != -1)
			{
				return hero;
			}
		}
		return null;
	}

	public bool CanCast()
	{
		// The && chain short-circuits, so GetOwner runs only after the cooldown and cast checks
		// pass. It then runs twice, once for the mana check and once for IsControlable.
		return this.leftCoolDown <= 0 && this.leftCastTimes != 0 && this.GetOwner().mp >= this.GetSkillData().costMp && this.GetOwner().IsControlable();
	}
	/// <summary>
	/// 技能执行
	/// </summary>
	public static void Cast(Hero hero, Skill skill, Monster monster)
	{
		// Cooldown, cast count and mana are all spent before the hit roll, so a miss still costs
		// the full price.
		skill.leftCoolDown = skill.GetSkillData().coolDown;
		// A count of 0 stays 0, and negative counts are left untouched.
		if (skill.leftCastTimes > 0)
		{
			skill.leftCastTimes--;
		}
        // Only skills granted by equipment (equipId non-empty) with a cast limit can refund a cast.
        // The refund chance is 0.3 + 0.1 per word level, so level 1 gives 40% and level 7 gives 100%.
        if (hero.GetWordLevel("铁公鸡") > 0 && !string.IsNullOrEmpty(skill.equipId) && skill.leftCastTimes >= 0)
        {
            int wordLevel = hero.GetWordLevel("铁公鸡");
            if (Util.RandomRate(0.3f + 0.1f * wordLevel))
            {
                // The refund restores the cast just spent: a count of 2 drops to 1 above and
                // returns to 2 here.
                skill.leftCastTimes++;
            }
        }
        // Mana is charged after the refund roll, whether or not the cast later hits.
        hero.ChangeMp(-skill.GetSkillData().costMp);
		// The accuracy roll happens only when a target monster is passed, so untargeted skills
		// always take effect. On a miss, only the "miss" text is shown and no branch runs.
		if (monster != null && !Fight.Acc(hero, monster))
		{
			BattleMain.main.FlyText(monster, "miss", Color.white, false);
		}
		else
		{
			// The id is parsed as name-level. "火球术-3" gives name "火球术" and level 3, and an id
			// without '-' keeps level 1. Only the part after the first '-' is read as the level.
			string name = skill.skillId;
			int level = 1;
			if (name.IndexOf('-') != -1)
			{
				level = Util.C2Int(name.Split(new char[]
				{
					'-'
				})[1], false, -1);
				name = name.Split(new char[]
				{
					'-'
				})[0];
			}
			// Scratch values shared across branches. detectCount and list are used only by the
			// detection branches.
			int detectCount = 0;
			List<MapData.MapUnit> list = new List<MapData.MapUnit>();
			int value = 0;
			MonsterAnimator monsterAnimator = null;
			// Fetched before dispatch for every cast, but only the 挫败咆哮 branch reads it.
			List<Monster> allMonsterShown = GameHelper.GetAllMonsterShown();
			if (monster != null)
			{
				// Set only when a target is given. Branches that call Cover or Shake on it
				// therefore expect a target monster.
				monsterAnimator = monster.GetMapUnit().gameObject.GetComponent<MonsterAnimator>();
			}
			if (name != null)
			{
				if (name == "盾牌格挡")
				{
					// The buff id follows the "word-number" form used throughout: here the number
					// is the skill level, and the buff lasts 2 turns.
					Team.main.AddBuff(new Buff
					{
						wordId = "盾牌格挡-" + level,
						lastTurns = 2
					});
					SoundHelper.PlayAudio("dunpainachu");
					return;
				}
				if (name == "重劈")
				{
					// The multiplier scales attack before the result is truncated: level 1 gives
					// 1.25×atk and level 4 gives 2×atk. Every damage and heal formula below does the
					// same.
					value = (int)((1f + 0.25f * level) * hero.GetAtkp());
					// Damage type "p" is passed here, while spell branches pass "m".
					Fight.Damage(hero, monster, value, Color.red, true, "p", false, false);
					monsterAnimator.Cover("effect/meleeeffect");
					SoundHelper.PlayAudio("daojianpengzhuang");
					return;
				}
				if (name == "火球术")
				{
					// Level 1 gives 2.1×matk, and level 3 gives 3.3×matk.
					value = (int)((1.5f + 0.6f * level) * hero.GetAtkm());
					Fight.Damage(hero, monster, value, Color.blue, true, "m", false, false);
					monsterAnimator.Cover("effect/fireballexploseobj");
					SoundHelper.PlayAudio("baozha");
					return;
				}
				if (name == "火球卷轴")
				{
					// Same as 火球术 but scaled by the higher of magic and physical attack, and still
					// dealt as "m" damage.
					value = (int)((1.5f + 0.6f * level) * Mathf.Max(hero.GetAtkm(), hero.GetAtkp()));
					Fight.Damage(hero, monster, value, Color.blue, true, "m", false, false);
					monsterAnimator.Cover("effect/fireballexploseobj");
					SoundHelper.PlayAudio("baozha");
					return;
				}
				if (name == "急救")
				{
					// Level 1 gives 2×atk, and level 3 gives 2.8×atk.
					value = (int)((2.0 + (level - 1) * 0.4) * hero.GetAtkp());
					// The heal targets Team.main, not a single hero, so it feeds the shared team
					// pool.
					Fight.Heal(hero, Team.main, value, Color.green, true);
					SoundHelper.PlayAudio("mofa1");
					return;
				}
				if (name == "治疗术")
				{
					value = (int)((2.0 + (level - 1) * 0.4) * hero.GetAtkm());
					Fight.Heal(hero, Team.main, value, Color.green, true);
					SoundHelper.PlayAudio("mofa1");
					return;
				}
				if (name == "止血绷带")
				{
					// The loop walks backward so that RemoveAt does not shift unvisited entries. A
					// 流血 buff is removed when its number is at most twice the level: level 2
					// clears 流血-1 through 流血-4 but keeps 流血-5.
					for (int i = Team.main.listBuffs.Count - 1; i >= 0; i--)
					{
						Buff buff = Team.main.listBuffs[i];
						if (buff.wordId.IndexOf("流血-") == 0 && Util.C2Int(buff.wordId.Split(new char[]
						{
							'-'
						})[1], false, -1) <= level * 2)
						{
							Team.main.listBuffs.RemoveAt(i);
						}
					}
					SoundHelper.PlayAudio("mofa2");
					return;
				}
				if (name == "烫伤治疗")
				{
					// Same removal rule as above, applied to 燃烧 buffs.
					for (int j = Team.main.listBuffs.Count - 1; j >= 0; j--)
					{
						Buff buff = Team.main.listBuffs[j];
						if (buff.wordId.IndexOf("燃烧-") == 0 && Util.C2Int(buff.wordId.Split(new char[]
						{
							'-'
						})[1], false, -1) <= level * 2)
						{
							Team.main.listBuffs.RemoveAt(j);
						}
					}
					SoundHelper.PlayAudio("mofa2");
					return;
				}
				if (name == "止血")
				{
					// Same rule and sound as the 止血绷带 branch.
					for (int k = Team.main.listBuffs.Count - 1; k >= 0; k--)
					{
						Buff buff = Team.main.listBuffs[k];
						if (buff.wordId.IndexOf("流血-") == 0 && Util.C2Int(buff.wordId.Split(new char[]
						{
							'-'
						})[1], false, -1) <= level * 2)
						{
							Team.main.listBuffs.RemoveAt(k);
						}
					}
					SoundHelper.PlayAudio("mofa2");
					return;
				}
				if (name == "解毒")
				{
					// Same rule for 中毒 buffs. The 解毒药 branch below differs only in its sound.
					for (int l = Team.main.listBuffs.Count - 1; l >= 0; l--)
					{
						Buff buff = Team.main.listBuffs[l];
						if (buff.wordId.IndexOf("中毒-") == 0 && Util.C2Int(buff.wordId.Split(new char[]
						{
							'-'
						})[1], false, -1) <= level * 2)
						{
							Team.main.listBuffs.RemoveAt(l);
						}
					}
					SoundHelper.PlayAudio("mofa2");
					return;
				}
				if (name == "解毒药")
				{
					for (int m = Team.main.listBuffs.Count - 1; m >= 0; m--)
					{
						Buff buff = Team.main.listBuffs[m];
						if (buff.wordId.IndexOf("中毒-") == 0 && Util.C2Int(buff.wordId.Split(new char[]
						{
							'-'
						})[1], false, -1) <= level * 2)
						{
							Team.main.listBuffs.RemoveAt(m);
						}
					}
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "割裂")
				{
					// Places a 3-turn bleed on the target whose number equals the level.
					monster.AddBuff(new Buff
					{
						wordId = "流血-" + level,
						lastTurns = 3
					});
					monsterAnimator.Cover("effect/meleeeffect");
					SoundHelper.PlayAudio("chuxue");
					return;
				}
				if (name == "狙击")
				{
					value = (int)((1.5f + 0.5f * level) * hero.GetAtkp());
					Fight.Damage(hero, monster, value, Color.red, true, "p", false, false);
					monsterAnimator.Cover("effect/fireballexploseobj");
					SoundHelper.PlayAudio("gongjian");
					return;
				}
				if (name == "回城")
				{
					// The parsed level is handed straight to BackTown.
					BattleMain.main.BackTown(level);
					SoundHelper.PlayAudio("mofa1");
					return;
				}
				if (name == "治疗药")
				{
					// Fixed heal that does not scale with stats: level 2 gives 22. It passes a
					// null source and false as its last argument, unlike the hero-cast heals.
					value = level * 6 + 10;
					Fight.Heal(null, Team.main, value, Color.green, false);
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "魔力药")
				{
					// Level 1 restores 11 mana, and level 3 restores 19.
					hero.ChangeMp(level * 4 + 7);
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "加蓝")
				{
					hero.ChangeMp(level * 2 + 4);
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "魔防药剂")
				{
					// Strength and duration both grow with level: level 2 gives 魔防提高-5 for 9
					// turns.
					Team.main.AddBuff(new Buff
					{
						wordId = "魔防提高-" + (1 + 2 * level),
						lastTurns = 5 + 2 * level
					});
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "魔免药剂")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "魔免-1",
						lastTurns = level
					});
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "愈合药")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "恢复-" + (1 + level * 2),
						lastTurns = 6 + 2 * level
					});
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "恢复术")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "恢复-" + (1 + level * 2),
						lastTurns = 3 + level / 2
					});
					SoundHelper.PlayAudio("mofa2");
					return;
				}
				if (name == "吃")
				{
					// Level 2 gives 16 food. The fixed-value foods below ignore the level.
					value = 10 + level * 3;
					Team.main.ChangeFood(value);
					SoundHelper.PlayAudio("chi");
					return;
				}
				if (name == "硬面包")
				{
					value = 20;
					Team.main.ChangeFood(value);
					SoundHelper.PlayAudio("chi");
					return;
				}
				if (name == "黑麦面包")
				{
					value = 30;
					Team.main.ChangeFood(value);
					SoundHelper.PlayAudio("chi");
					return;
				}
				if (name == "烧饼")
				{
					value = 40;
					Team.main.ChangeFood(value);
					SoundHelper.PlayAudio("chi");
					return;
				}
				if (name == "韭菜鸡蛋饼")
				{
					value = 50;
					Team.main.ChangeFood(value);
					SoundHelper.PlayAudio("chi");
					return;
				}
				if (name == "肉饼")
				{
					value = 50;
					Team.main.ChangeFood(value);
					// These two foods also restore 15 san on top of the food.
					Team.main.ChangeSan(15f);
					SoundHelper.PlayAudio("chi");
					return;
				}
				if (name == "鸡蛋灌饼")
				{
					value = 50;
					Team.main.ChangeFood(value);
					Team.main.ChangeSan(15f);
					SoundHelper.PlayAudio("chi");
					return;
				}
				if (name == "力量药")
				{
					hero.AddBuff(new Buff
					{
						wordId = "物攻提高-" + level * 3,
						lastTurns = 2
					});
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "强力")
				{
					hero.AddBuff(new Buff
					{
						wordId = "物攻提高-" + level,
						lastTurns = 2
					});
					SoundHelper.PlayAudio("qianghuamofa");
					return;
				}
				if (name == "兴奋剂")
				{
					foreach (Hero member in Team.main.listHeros)
					{
						member.AddBuff(new Buff
						{
							wordId = "物攻提高-" + (int)(1f + level * 1.5f),
							lastTurns = (int)(3.0 + level * 0.5)
						});
						member.AddBuff(new Buff
						{
							wordId = "魔攻提高-" + (int)(1f + level * 1.5f),
							lastTurns = (int)(3.0 + level * 0.5)
						});
					}
					SoundHelper.PlayAudio("qianghuamofa");
					return;
				}
				if (name == "强化防御")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "物防提高-" + level,
						lastTurns = 18 + level * 2
					});
					SoundHelper.PlayAudio("qianghuamofa");
					return;
				}
				if (name == "挫败咆哮")
				{
					// Applies to every shown monster, not only the selected target.
					foreach (Monster target in allMonsterShown)
					{
						target.AddBuff(new Buff
						{
							wordId = "物攻下降-" + level * 3,
							lastTurns = 3
						});
					}
					SoundHelper.PlayAudio("qianghuamofa");
					return;
				}
				if (name == "撒石灰")
				{
					monster.AddBuff(new Buff
					{
						wordId = "失准-" + level * 2,
						lastTurns = 3
					});
					monsterAnimator.Cover("effect/sandexplore");
					SoundHelper.PlayAudio("du");
					return;
				}
				if (name == "毒药")
				{
					monster.AddBuff(new Buff
					{
						wordId = "中毒-" + level,
						lastTurns = 5
					});
					monsterAnimator.Cover("effect/poison_effect");
					SoundHelper.PlayAudio("du");
					return;
				}
				if (name == "火把")
				{
					Team.main.ChangeLight(10 * level + 10);
					SoundHelper.PlayAudio("huo");
					return;
				}
				if (name == "击晕")
				{
					// Bosses get no stun, yet the cost is already paid and the sound still plays.
					if (!monster.isBoss)
					{
						monster.AddBuff(new Buff
						{
							wordId = "昏迷-1",
							lastTurns = level + 1 + ((monster.GetMonsterData().majorType == MajorHelper.MajorType.range) ? 1 : 0)
						});
					}
					SoundHelper.PlayAudio("dunpaigedang");
					return;
				}
				if (name == "唤醒")
				{
					hero.ChangeMp(level * 10 + 10);
					SoundHelper.PlayAudio("feng");
					return;
				}
				if (name == "减压")
				{
					// The int overload of Random.Range excludes its maximum. Level 2 adds 10 plus
					// 6 to 15, so 16 to 25 san.
					Team.main.ChangeSan(10 + UnityEngine.Random.Range(level * 3, level * 8));
					SoundHelper.PlayAudio("shuqinduanxiao");
					return;
				}
				if (name == "镇静剂")
				{
					Team.main.ChangeSan(25 + level * 5);
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "审判")
				{
					// Level 1 gives 1.3× the higher attack stat, and level 4 gives 2.2×.
					value = (int)((1f + 0.3f * level) * Mathf.Max(hero.GetAtkp(), hero.GetAtkm()));
					Fight.Damage(hero, monster, value, Color.blue, true, "m", false, false);
					// Both attack-down buffs are applied after the damage.
					monster.AddBuff(new Buff
					{
						wordId = "物攻下降-" + (1 + level),
						lastTurns = 2
					});
					monster.AddBuff(new Buff
					{
						wordId = "魔攻下降-" + (1 + level),
						lastTurns = 2
					});
					monsterAnimator.Shake();
					SoundHelper.PlayAudio("shensheng");
					return;
				}
				if (name == "点燃")
				{
					monster.AddBuff(new Buff
					{
						wordId = "燃烧-" + (2 + level),
						lastTurns = 3
					});
					monsterAnimator.Cover("effect/fireballexploseobj");
					SoundHelper.PlayAudio("huo");
					return;
				}
				if (name == "标记")
				{
					monster.AddBuff(new Buff
					{
						wordId = "笨拙-" + level * 2,
						lastTurns = 3
					});
					monsterAnimator.Shake();
					SoundHelper.PlayAudio("jinshuqiaoji");
					return;
				}
				if (name == "致死")
				{
					monster.AddBuff(new Buff
					{
						wordId = "受疗降低-5",
						lastTurns = 4
					});
					monsterAnimator.Shake();
					SoundHelper.PlayAudio("chuxue");
					return;
				}
				if (name == "禁疗之毒")
				{
					monster.AddBuff(new Buff
					{
						wordId = "受疗降低-5",
						lastTurns = 4
					});
					monsterAnimator.Shake();
					SoundHelper.PlayAudio("chuxue");
					return;
				}
				if (name == "腐化之毒")
				{
					monster.AddBuff(new Buff
					{
						wordId = "受疗降低-5",
						lastTurns = 4
					});
					monsterAnimator.Shake();
					SoundHelper.PlayAudio("du");
					return;
				}
				if (name == "投掷武器")
				{
					value = (int)((1f + 0.45f * level) * hero.GetAtkp());
					Fight.Damage(hero, monster, value, Color.red, true, "p", false, false);
					monsterAnimator.Cover("effect/meleeeffect");
					SoundHelper.PlayAudio("daojianpengzhuang");
					return;
				}
				if (name == "寒冰箭")
				{
					value = (int)((1f + 0.4f * level) * hero.GetAtkm());
					Fight.Damage(hero, monster, value, Color.blue, true, "m", false, false);
					// level / 2 is integer division: level 1 gives 失准-1 and 笨拙-1, and level 3
					// gives 失准-2 and 笨拙-2.
					monster.AddBuff(new Buff
					{
						wordId = "失准-" + (1 + level / 2),
						lastTurns = 2
					});
					monster.AddBuff(new Buff
					{
						wordId = "笨拙-" + (1 + level / 2),
						lastTurns = 2
					});
					monsterAnimator.Shake();
					SoundHelper.PlayAudio("bing");
					return;
				}
				if (name == "冲动")
				{
					// Level 2 gives 命中-9, 暴击-9 and 物攻提高-11, each for 4 turns.
					hero.AddBuff(new Buff
					{
						wordId = "命中-" + (3 + level * 3),
						lastTurns = 2 + level
					});
					hero.AddBuff(new Buff
					{
						wordId = "暴击-" + (3 + level * 3),
						lastTurns = 2 + level
					});
					hero.AddBuff(new Buff
					{
						wordId = "物攻提高-" + (3 + level * 4),
						lastTurns = 2 + level
					});
					SoundHelper.PlayAudio("jungu");
					return;
				}
				if (name == "毒箭")
				{
					// Base damage is exactly physical attack, and the level only sets the poison
					// strength.
					value = hero.GetAtkp();
					Fight.Damage(hero, monster, value, Color.red, true, "p", false, false);
					monster.AddBuff(new Buff
					{
						wordId = "中毒-" + level,
						lastTurns = 3
					});
					monsterAnimator.Shake();
					SoundHelper.PlayAudio("sousou");
					return;
				}
				if (name == "魔法亲和")
				{
					foreach (Hero member in Team.main.listHeros)
					{
						member.AddBuff(new Buff
						{
							wordId = "魔攻提高-" + (1 + level),
							lastTurns = 15
						});
					}
					SoundHelper.PlayAudio("qianghuamofa");
					return;
				}
				if (name == "寒冰护盾")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "减伤-" + (1 + level),
						lastTurns = 3 + level
					});
					SoundHelper.PlayAudio("mofadun");
					return;
				}
				if (name == "原始防御")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "减伤-5",
						lastTurns = 2
					});
					SoundHelper.PlayAudio("mofadun");
					return;
				}
				if (name == "迅捷治疗")
				{
					// Level 1 gives 2×matk, and level 3 gives 2.8×matk.
					value = (int)((1.6 + level * 0.4) * hero.GetAtkm());
					Fight.Heal(hero, Team.main, value, Color.green, true);
					SoundHelper.PlayAudio("mofa1");
					return;
				}
				if (name == "圣歌")
				{
					// Level 2 gives 4.6×matk. The heal is applied before damage-over-time
					// effects are cleared.
					value = (int)((3.0 + level * 0.8) * hero.GetAtkm());
					Fight.Heal(hero, Team.main, value, Color.green, true);
					Team.main.ClearAllDot();
					SoundHelper.PlayAudio("guang");
					return;
				}
				if (name == "智慧祝福")
				{
					foreach (Hero member in Team.main.listHeros)
					{
						member.AddBuff(new Buff
						{
							wordId = "攻击回蓝-" + (1 + level),
							lastTurns = 3
						});
					}
					SoundHelper.PlayAudio("mofa1");
					return;
				}
				if (name == "激活")
				{
					foreach (Hero member in Team.main.listHeros)
					{
						member.AddBuff(new Buff
						{
							wordId = "回蓝-" + (1 + level),
							lastTurns = 5 + level
						});
					}
					SoundHelper.PlayAudio("mofa1");
					return;
				}
				if (name == "王者祝福")
				{
					foreach (Hero member in Team.main.listHeros)
					{
						member.AddBuff(new Buff
						{
							wordId = "物攻提高-" + (2 + 2 * level),
							lastTurns = 12
						});
						member.AddBuff(new Buff
						{
							wordId = "魔攻提高-" + (2 + 2 * level),
							lastTurns = 12
						});
					}
					Team.main.AddBuff(new Buff
					{
						wordId = "物防提高-" + (2 + 2 * level),
						lastTurns = 12
					});
					Team.main.AddBuff(new Buff
					{
						wordId = "魔防提高-" + (2 + 2 * level),
						lastTurns = 12
					});
					SoundHelper.PlayAudio("guang");
					return;
				}
				if (name == "热血之歌")
				{
					foreach (Hero member in Team.main.listHeros)
					{
						member.AddBuff(new Buff
						{
							wordId = "物攻提高-" + level,
							lastTurns = 4
						});
					}
					SoundHelper.PlayAudio("shuqin");
					return;
				}
				if (name == "和谐之歌")
				{
					foreach (Hero member in Team.main.listHeros)
					{
						member.ChangeMp(level);
					}
					SoundHelper.PlayAudio("shuqinduanxiao");
					return;
				}
				if (name == "无敌")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "无敌-1",
						lastTurns = 2
					});
					SoundHelper.PlayAudio("guangmofa");
					return;
				}
				if (name == "光辉")
				{
					Team.main.ChangeLight(10 + level * 4);
					SoundHelper.PlayAudio("guang");
					return;
				}
				if (name == "烈焰风暴")
				{
					// Damage is computed once and applied to every map unit that holds a monster
					// and has a nonzero fogState, whichever monster was targeted. Each hit unit's
					// own animator plays the effect.
					value = (int)((1f + 0.5f * level) * hero.GetAtkm());
					foreach (MapData.MapUnit unit in Stage.currentStage.mapData.listData)
					{
						if (unit.fogState != 0 && unit.monster != null)
						{
							Fight.Damage(hero, unit.monster, value, Color.blue, true, "m", false, false);
							unit.gameObject.GetComponent<MonsterAnimator>().Cover("effect/fireballexploseobj");
						}
					}
					SoundHelper.PlayAudio("baozhashitou");
					return;
				}
				if (name == "神圣风暴")
				{
					// Scales from physical attack but is dealt as "m" damage.
					value = (int)((1f + 0.2f * level) * hero.GetAtkp());
					foreach (MapData.MapUnit unit in Stage.currentStage.mapData.listData)
					{
						if (unit.fogState != 0 && unit.monster != null)
						{
							Fight.Damage(hero, unit.monster, value, Color.blue, true, "m", false, false);
							unit.gameObject.GetComponent<MonsterAnimator>().Cover("effect/fireballexploseobj");
						}
					}
					SoundHelper.PlayAudio("baozhashitou");
					return;
				}
				if (name == "侦测陷阱")
				{
					// Reveals up to level + 1 units at random. Candidates are undetected units not
					// at fogState 2 whose interaction id contains one of the three substrings.
					detectCount = level + 1;
					list = new List<MapData.MapUnit>();
					foreach (MapData.MapUnit unit in Stage.currentStage.mapData.listData)
					{
						if (unit.interaction != null && !unit.detect && unit.fogState != 2 && (unit.interaction.interactionId.IndexOf("陷阱") >= 0 || unit.interaction.interactionId.IndexOf("营地") >= 0 || unit.interaction.interactionId.IndexOf("泉水") >= 0))
						{
							list.Add(unit);
						}
					}
					// Each pick is removed from the list, so no unit is chosen twice, and the loop
					// stops early once candidates run out.
					while (detectCount > 0 && list.Count > 0)
					{
						detectCount--;
						int index = UnityEngine.Random.Range(0, list.Count);
						list[index].detect = true;
						list.RemoveAt(index);
					}
					SoundHelper.PlayAudio("mofaxuanlv");
					return;
				}
				if (name == "侦测怪物")
				{
					detectCount = level + 1;
					list = new List<MapData.MapUnit>();
					foreach (MapData.MapUnit unit in Stage.currentStage.mapData.listData)
					{
						// Only monsters on units with fogState 0 are candidates.
						if (unit.monster != null && !unit.detect && unit.fogState == 0)
						{
							list.Add(unit);
						}
					}
					while (detectCount > 0 && list.Count > 0)
					{
						detectCount--;
						int index = UnityEngine.Random.Range(0, list.Count);
						list[index].detect = true;
						list.RemoveAt(index);
					}
					SoundHelper.PlayAudio("mofaxuanlv");
					return;
				}
				if (name == "显影之尘")
				{
					detectCount = level + 2;
					list = new List<MapData.MapUnit>();
					foreach (MapData.MapUnit unit in Stage.currentStage.mapData.listData)
					{
						// Every undetected unit with these exact interaction ids is revealed,
						// whatever the budget, and each one reduces detectCount. Level 1 starts at
						// 3: two matches leave 1 monster reveal, and four matches drive it to -1,
						// leaving none.
						if (!unit.detect && unit.interaction != null && (unit.interaction.interactionId == "泉水" || unit.interaction.interactionId == "废弃的营地"))
						{
							detectCount--;
							unit.detect = true;
						}
					}
					foreach (MapData.MapUnit unit in Stage.currentStage.mapData.listData)
					{
						if (unit.monster != null && !unit.detect && unit.fogState == 0)
						{
							list.Add(unit);
						}
					}
					// The budget left after the step above is spent on random monster reveals.
					while (detectCount > 0 && list.Count > 0)
					{
						detectCount--;
						int index = UnityEngine.Random.Range(0, list.Count);
						list[index].detect = true;
						list.RemoveAt(index);
					}
					SoundHelper.PlayAudio("mofaxuanlv");
					return;
				}
				if (name == "帐篷")
				{
					// Restores half of the team's maximum HP, rounded down.
					Team.main.ChangeHp(Team.main.GetHpMax() / 2);
					for (int n = Team.main.listBuffs.Count - 1; n >= 0; n--)
					{
						// Removes every team buff whose word data has strColor "dot".
						if (WordHelper.GetWordData(Team.main.listBuffs[n].wordId).strColor == "dot")
						{
							Team.main.listBuffs.RemoveAt(n);
						}
					}
					foreach (Hero member in Team.main.listHeros)
					{
						// Each hero regains half of their own maximum mana.
						member.ChangeMp(member.GetMpMax() / 2);
						foreach (Skill memberSkill in member.listSkills)
						{
							// Returns half of each skill's missing casts, rounded toward zero:
							// castTimes 5 with 2 left gains 1 and becomes 3.
							memberSkill.leftCastTimes += (memberSkill.GetSkillData().castTimes - memberSkill.leftCastTimes) / 2;
						}
					}
					SoundHelper.PlayAudio("lingshengchang");
					return;
				}
				if (name == "提神药水")
				{
					Team.main.ChangeSan(10 + 10 * level);
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "呱叽香水")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "提神-" + level * 2,
						lastTurns = 10 + level
					});
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "抗毒药剂")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "中毒抵抗-" + level * 2,
						lastTurns = 20 + level * 2
					});
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "抗火药剂")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "燃烧抵抗-" + level * 2,
						lastTurns = 20 + level * 2
					});
					SoundHelper.PlayAudio("chixueping");
					return;
				}
				if (name == "全抗药剂")
				{
					Team.main.AddBuff(new Buff
					{
						wordId = "异常抵抗-" + level,
						lastTurns = 20 + level * 2
					});
					SoundHelper.PlayAudio("chixueping");
					return;
				}
			}
        }
    }
	public Skill()
	{
	}
	/// <summary>
	/// Defaults to an empty string, so a skill not tied to equipment never passes the IsNullOrEmpty
	/// test for the cast refund in Cast.
	/// </summary>
	public string equipId = "";
}

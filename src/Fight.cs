/*
 * Resolves melee exchanges, hit rolls, damage and healing between heroes and monsters, using the
 * word levels of attacker and defender as modifiers. DoFight lets each controllable hero strike
 * the monster, then lets a non-ranged, controllable monster strike back. NormalAttack rolls Acc,
 * applies on-hit word effects and sends the stronger attack stat into Damage. Damage and Heal work
 * out the final number, change hp and show floating text through BattleMain.main, and some effects
 * also change Team.main's light and san.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Fight
{
	public static void DoFight(Team team, Monster monster)
	{
		foreach (Hero hero in team.listHeros)
		{
			if (hero.IsControlable())
			{
				Fight.NormalAttack(hero, monster, false, false);
			}
		}
		// A ranged monster gets no counterattack in this exchange.
		if (monster.GetMonsterData().majorType != MajorHelper.MajorType.range && monster.IsControlable())
		{
			Fight.DoFight(monster, team, false);
		}
		SoundHelper.PlayAudio("daojianpengzhuang");
		monster.GetMapUnit().gameObject.GetComponent<MonsterAnimator>().Shake();
	}

	public static void DoFight(Monster monster, Team team, bool fromrange = false)
	{
		SoundHelper.PlayAudio("daojianpengzhuang");
		Fight.NormalAttack(monster, team, false, fromrange);
		monster.GetMapUnit().gameObject.GetComponent<MonsterAnimator>().Attack();
	}

	/// <summary>
	/// Hit chance starts at 0.9, loses 0.002 per hero level and moves by 0.01 per level of each
	/// accuracy or evasion word, with a floor of 0.4. A level 50 hero against a target with 闪避 at
	/// level 3 hits with 0.9 - 0.1 - 0.03 = 0.77.
	/// </summary>
	public static bool Acc(BattleObject a, BattleObject b)
	{
		float num = 0.9f;
		if (a.IsHero())
		{
			num -= (a as Hero).level * 0.002f;
		}
		int wordLevel = -1;
		if (a != null)
		{
			wordLevel = a.GetTotalWordLevel("命中");
			if (wordLevel > 0)
			{
				num += 0.01f * wordLevel;
			}
			wordLevel = a.GetTotalWordLevel("失准");
			if (wordLevel > 0)
			{
				num -= 0.01f * wordLevel;
			}
		}
		wordLevel = b.GetTotalWordLevel("闪避");
		if (wordLevel > 0)
		{
			num -= 0.01f * wordLevel;
		}
		wordLevel = b.GetTotalWordLevel("笨拙");
		if (wordLevel > 0)
		{
			num += 0.01f * wordLevel;
		}
		num = Mathf.Max(0.4f, num);
		return UnityEngine.Random.Range(0f, 1f) < num;
	}

	public static void NormalAttack(BattleObject a, BattleObject b, bool sneak = false, bool range = false)
	{
		if (Fight.Acc(a, b))
		{
			int totalWordLevel = a.GetTotalWordLevel("攻击回血");
			if (totalWordLevel > 0)
			{
				Fight.Heal(null, a, totalWordLevel, Color.green, false);
			}
			totalWordLevel = a.GetTotalWordLevel("攻击回蓝");
			if (totalWordLevel > 0 && Util.RandomRate(0.2f + 0.05f * totalWordLevel))
			{
				a.ChangeMp(1);
			}
			if (a.IsHero())
			{
				totalWordLevel = a.GetTotalWordLevel("野性狂暴");
				if (totalWordLevel > 0 && Util.RandomRate(0.15f + 0.1f * totalWordLevel))
				{
					Team.main.ChangeSan(2f);
				}
			}
			totalWordLevel = a.GetTotalWordLevel("流血攻击");
			if (totalWordLevel > 0)
			{
				// Buff ids use the "name-level" format, which the miss branch below parses by
				// splitting on '-'.
				b.AddBuff(new Buff
				{
					lastTurns = 3,
					wordId = "流血-" + totalWordLevel
				});
			}
			totalWordLevel = a.GetTotalWordLevel("燃烧攻击");
			if (totalWordLevel > 0)
			{
				b.AddBuff(new Buff
				{
					lastTurns = 3,
					wordId = "燃烧-" + totalWordLevel
				});
			}
			totalWordLevel = a.GetTotalWordLevel("毒击");
			if (totalWordLevel > 0)
			{
				b.AddBuff(new Buff
				{
					lastTurns = 3,
					wordId = "中毒-" + totalWordLevel
				});
			}
			totalWordLevel = a.GetTotalWordLevel("异常攻击");
			if (totalWordLevel > 0)
			{
				string str = "中毒";
				// Random.Range with int bounds excludes the maximum, so each of the three effects
				// has a one-in-three chance.
				switch (UnityEngine.Random.Range(0, 3))
				{
				case 0:
					break;
				case 1:
					str = "燃烧";
					break;
				case 2:
					str = "流血";
					break;
				}
				str += "-";
				b.AddBuff(new Buff
				{
					lastTurns = 3,
					wordId = str + totalWordLevel
				});
			}
			totalWordLevel = a.GetTotalWordLevel("眩晕攻击");
			// Stun chance is 5% per word level. A monster's stun lands on a random hero in slots 0
			// to 3 rather than on b; a hero's stun on a ranged monster lasts 3 turns instead of 2.
			if (Util.RandomRate(totalWordLevel * 0.05f))
			{
				if (a.IsMonster())
				{
					Team.main.listHeros[UnityEngine.Random.Range(0, 4)].AddBuff(new Buff
					{
						wordId = "昏迷-1",
						lastTurns = 2
					});
				}
				else
				{
					b.AddBuff(new Buff
					{
						wordId = "昏迷-1",
						lastTurns = 2 + ((b as Monster).GetMonsterData().majorType == MajorHelper.MajorType.range ? 1 : 0)
					});
				}
			}
			totalWordLevel = a.GetTotalWordLevel("黑暗攻击");
			if (totalWordLevel > 0 && a.IsMonster())
			{
				Team.main.ChangeLight(-(float)totalWordLevel);
			}
			totalWordLevel = a.GetTotalWordLevel("亵渎攻击");
			if (totalWordLevel > 0 && a.IsMonster())
			{
				Team.main.ChangeSan(-(float)totalWordLevel);
			}
			// As with stun, a monster's curse goes to a random team slot and a hero's goes to the
			// target.
			totalWordLevel = a.GetTotalWordLevel("诅咒攻击");
			if (totalWordLevel > 0)
			{
				if (a.IsMonster())
				{
					Team.main.listHeros[UnityEngine.Random.Range(0, 4)].AddBuff(new Buff
					{
						wordId = "物攻下降-" + totalWordLevel,
						lastTurns = 4
					});
				}
				else
				{
					b.AddBuff(new Buff
					{
						wordId = "物攻下降-" + totalWordLevel,
						lastTurns = 4
					});
				}
			}
			// A tie between atkp and atkm goes to physical damage; when both are 0 the hit deals
			// no damage, though the on-hit effects above still apply.
			if (a.GetAtkp() > 0 && a.GetAtkp() >= a.GetAtkm())
			{
				Fight.Damage(a, b, a.GetAtkp(), Color.red, false, "p", sneak, range);
				return;
			}
			if (a.GetAtkm() > 0)
			{
				Fight.Damage(a, b, a.GetAtkm(), Color.blue, false, "m", sneak, range);
				return;
			}
		}
		else
		{
			BattleMain.main.FlyText(b, "miss", Color.white, false);
			SoundHelper.PlayAudio("miss");
			// Each miss against a defender with 复仇 raises any 物攻提高 buff by one level and resets it
			// to 15 turns, so level 2 becomes 3; with none present, a level-1 buff is added.
			if (b.GetTotalWordLevel("复仇") > 0)
			{
				bool stacked = false;
				foreach (Buff buff in b.listBuffs)
				{
					if (buff.wordId.IndexOf("物攻提高") == 0)
					{
						int buffLevel = Util.C2Int(buff.wordId.Split(new char[]
						{
							'-'
						})[1], false, -1);
						buff.lastTurns = 15;
						buff.wordId = "物攻提高-" + (buffLevel + 1);
						stacked = true;
					}
				}
				if (!stacked)
				{
					b.AddBuff(new Buff
					{
						wordId = "物攻提高-1",
						lastTurns = 15
					});
				}
			}
		}
	}

	/// <summary>
	/// Negative amounts are used as their magnitude. Sneak doubles and range scales by 0.75, but
	/// only the "p" and "m" paths use the multiplier; any other type subtracts the raw amount.
	/// </summary>
	public static void Damage(BattleObject a, BattleObject b, int damage, Color color, bool isSkill, string damageType = "p", bool sneak = false, bool range = false)
	{
		if (b.GetTotalWordLevel("无敌") > 0)
		{
			BattleMain.main.FlyText(b, "无敌", Color.yellow, false);
			return;
		}
		int num = damage;
		if (num < 0)
		{
			num = -num;
		}
		float multiplier = 1f;
		if (sneak)
		{
			multiplier *= 2f;
			if (Util.RandomRate(0.3f))
			{
				Team.main.ChangeLight(-0.15f * Team.main.GetLightMax());
			}
		}
		if (range)
		{
			multiplier *= 0.75f;
		}
		if (damageType == "p")
		{
			int defp = b.GetDefp();
			if (a != null && a.GetType() == typeof(Hero))
			{
				Hero hero = a as Hero;
				if (!isSkill && (hero.Is(MajorHelper.MajorType.healer) || hero.Is(MajorHelper.MajorType.tank)))
				{
					multiplier *= 0.3f;
				}
			}
			// Defense keeps half-damage over half-damage plus defense: 40 damage against defp 20
			// keeps 20 / 40 = 0.5, so 20 is dealt before crits and words.
			multiplier *= num / 2f / (num / 2f + defp);
			int totalWordLevel = b.GetTotalWordLevel("坚硬");
			if (totalWordLevel >= 0)
			{
				multiplier *= 1f - 0.05f * totalWordLevel;
			}
			totalWordLevel = a.GetTotalWordLevel("暴击");
			float critRate = 0.1f;
			if (totalWordLevel >= 0)
			{
				critRate += 0.02f * totalWordLevel;
			}
			totalWordLevel = a.GetTotalWordLevel("物理暴击");
			if (totalWordLevel >= 0)
			{
				critRate += 0.02f * totalWordLevel;
			}
			// The crit chance is 10% plus 2% per level of each crit word; a crit doubles the
			// damage and raises team san by 1.
			if (Util.RandomRate(critRate))
			{
				multiplier *= 2f;
				Team.main.ChangeSan(1f);
			}
			multiplier = Mathf.Max(0f, multiplier);
			// After the floor of 1 come the flat shield block, 10% per level of damage reduction
			// and a 0.8 cut below 40% hp, then the floor of 1 again. Physical immunity sets the
			// damage to 0 last.
			int finalDamage = Math.Max((int)(num * multiplier), 1);
			totalWordLevel = b.GetWordLevel("盾牌格挡");
			if (totalWordLevel >= 0)
			{
				finalDamage -= totalWordLevel * 4;
			}
			totalWordLevel = b.GetTotalWordLevel("减伤");
			if (totalWordLevel > 0)
			{
				finalDamage = (int)(finalDamage * (1f - 0.1f * totalWordLevel));
			}
			totalWordLevel = b.GetTotalWordLevel("血战到底");
			if (totalWordLevel > 0 && (float)b.hp / (float)b.GetHpMax() < 0.4f)
			{
				finalDamage = (int)(0.8f * finalDamage);
			}
			if (finalDamage < 1)
			{
				finalDamage = 1;
			}
			totalWordLevel = b.GetWordLevel("物免");
			if (totalWordLevel > 0)
			{
				finalDamage = 0;
			}
			b.ChangeHp(-finalDamage);
			BattleMain.main.FlyText(b, "-" + finalDamage.ToString(), color, false);
			return;
		}
		if (damageType == "m")
		{
			int defm = b.GetDefm();
			if (a.GetType() == typeof(Hero))
			{
				Hero hero = a as Hero;
				if (!isSkill && (hero.Is(MajorHelper.MajorType.healer) || hero.Is(MajorHelper.MajorType.tank)))
				{
					multiplier *= 0.3f;
				}
			}
			multiplier *= num / 2f / (num / 2f + defm);
			int totalWordLevel = a.GetTotalWordLevel("暴击");
			// Magic crits have no base chance, and magic resistance is applied after the crit
			// roll.
			float critRate = 0f;
			if (totalWordLevel >= 0)
			{
				critRate += 0.02f * totalWordLevel;
			}
			totalWordLevel = a.GetTotalWordLevel("魔法暴击");
			if (totalWordLevel >= 0)
			{
				critRate += 0.02f * totalWordLevel;
			}
			if (Util.RandomRate(critRate))
			{
				multiplier *= 2f;
				Team.main.ChangeSan(1f);
			}
			totalWordLevel = b.GetTotalWordLevel("抗魔");
			if (totalWordLevel >= 0)
			{
				multiplier *= 1f - 0.05f * totalWordLevel;
			}
			multiplier = Mathf.Max(0f, multiplier);
			int finalDamage = Math.Max((int)(num * multiplier), 1);
			totalWordLevel = b.GetTotalWordLevel("减伤");
			if (totalWordLevel > 0)
			{
				finalDamage = (int)(finalDamage * (1f - 0.1f * totalWordLevel));
			}
			totalWordLevel = b.GetTotalWordLevel("血战到底");
			if (totalWordLevel > 0 && (float)b.hp / (float)b.GetHpMax() < 0.4f)
			{
				finalDamage = (int)(0.8f * finalDamage);
			}
			totalWordLevel = b.GetWordLevel("魔免");
			if (totalWordLevel > 0)
			{
				finalDamage = 0;
			}
			b.ChangeHp(-finalDamage);
			BattleMain.main.FlyText(b, "-" + finalDamage.ToString(), color, false);
			return;
		}
		b.ChangeHp(-num);
		BattleMain.main.FlyText(b, "-" + num.ToString(), color, false);
	}

	/// <summary>
	/// a may be null, as for on-hit life steal, which skips the healer's bonus and crit. A crit
	/// multiplies healing by 1.5, and skill heals from non-healer heroes are cut to 30%. The
	/// target's healing words then adjust it by 10% per level, and at least 1 hp is restored. With
	/// no source, 受疗提高 at 0 and 受疗降低 at 2, value 20 heals 16.
	/// </summary>
	public static void Heal(BattleObject a, BattleObject b, int value, Color color, bool isSkill = false)
	{
		float num = 1f;
		int totalWordLevel = -1;
		if (a != null)
		{
			totalWordLevel = a.GetTotalWordLevel("治疗提高");
			num += 0.1f * totalWordLevel;
			totalWordLevel = a.GetTotalWordLevel("暴击");
			float critRate = 0.1f;
			if (totalWordLevel >= 0)
			{
				critRate += 0.02f * totalWordLevel;
			}
			totalWordLevel = a.GetTotalWordLevel("治疗暴击");
			if (totalWordLevel >= 0)
			{
				critRate += 0.02f * totalWordLevel;
			}
			if (Util.RandomRate(critRate))
			{
				num *= 1.5f;
			}
		}
		if (a != null && a.GetType() == typeof(Hero))
		{
			Hero hero = a as Hero;
			if (isSkill && !hero.Is(MajorHelper.MajorType.healer))
			{
				num *= 0.3f;
			}
		}
		totalWordLevel = b.GetTotalWordLevel("受疗提高");
		num *= 0.1f * totalWordLevel + 1f;
		totalWordLevel = b.GetTotalWordLevel("受疗降低");
		num *= 1f - 0.1f * totalWordLevel;
		num = Mathf.Max(0f, num);
		int amount = (int)Math.Max(num * value, 1.0);
		b.ChangeHp(amount);
		BattleMain.main.FlyText(b, "+" + amount.ToString(), color, false);
	}

	/// <summary>
	/// Resolves the skill first, then plays its animation keyed by skillId.
	/// </summary>
	public static void CastSkill(Hero hero, Skill skill, Monster monster)
	{
		Skill.Cast(hero, skill, monster);
		SkillCastAnimator.main.ShowAnimator(skill.skillId);
	}
}

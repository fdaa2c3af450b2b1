/*
 * Hero computes its battle stats on demand rather than storing them: a level curve for the major
 * is scaled by a per-stat rate, flat equipment bonuses are added, and the total passes through
 * WordFilter using every word that applies and is clamped at zero. Words come from the current
 * stage, the major, the equipment, the hero's own additions and active buffs. Skills come from the
 * major plus the equipment, either as bare ids or as Skill objects that are reset.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Hero : BattleObject {
	/// <summary>
	/// A new 32-hex-digit id without hyphens is made for each new instance.
	/// </summary>
	public string id = Guid.NewGuid().ToString("N");
	public string name;
	public int level; //等级
	public string majorId; //职业id
	public List<string> listEquipments = new List<string>(); // 装备id列表
	public List<Skill> listSkills = new List<Skill>(); // 职业 + 装备带来的技能列表

	public void InitSkill() {
	}

	// 判断英雄信息是否是某职业
	public bool Is(MajorHelper.MajorType mt) {
		return GetMajorData().majorType == mt;
	}
	// 获取职业数据
	public MajorHelper.MajorData GetMajorData() {
		return MajorHelper.GetMajorData(majorId);
	}

	// 根据字符串属性，获取实际属性
	public static int GetRealValue(string value, string prop, int level) {
		// "0" or an empty value means the stat is absent and gives 0; otherwise the curve from the
		// "职业" entry is evaluated at level and multiplied by the value's own rate, for example
		// curve 120.0 and rate 1.5 give 180, with fractions truncated.
		if (value == "0" || value == "") return 0;
		var rate = 1.0f;
		var strCurve = PropHelper.GetPropData("职业").dict[prop];
		var strRate = PropHelper.GetPropData(value).dict[prop];
		var curve = Util.GetRealValueF(strCurve, level);
		rate = Util.C2Float(strRate);
		return (int)(curve * rate);
	}

	// 获取攻击力
	override public int GetAtkp() {
		var ret = GetRealValue(MajorHelper.GetMajorData(majorId).strAtkp, "atkp", level);
		foreach (var e in listEquipments) {
			// Empty slots hold "" and are skipped; the same pattern repeats in every stat getter
			// below.
			if (e == "") continue;
			ret += EquipmentHelper.GetEquipmentData(e).atkp;
		}
		ret = WordFilter.FiltAtkp(ret, GetAllWords());
		// Word filters can push the total below zero, so it is clamped at 0.
		return Math.Max(0, ret);
	}
	// 获取魔法攻击
	override public int GetAtkm() {
		var ret = GetRealValue(MajorHelper.GetMajorData(majorId).strAtkm, "atkm", level);
		foreach (var e in listEquipments) {
			if (e == "") continue;
			ret += EquipmentHelper.GetEquipmentData(e).atkm;
		}
		ret = WordFilter.FiltAtkm(ret, GetAllWords());
		return Math.Max(0, ret);
	}
	// 获取物防
	override public int GetDefp() {
		var ret = GetRealValue(MajorHelper.GetMajorData(majorId).strDefp, "defp", level);
		foreach (var e in listEquipments) {
			if (e == "") continue;
			ret += EquipmentHelper.GetEquipmentData(e).defp;
		}
		ret = WordFilter.FiltDefp(ret, GetAllWords());
		return Math.Max(0, ret);
	}
	// 获取魔防
	override public int GetDefm() {
		var ret = GetRealValue(MajorHelper.GetMajorData(majorId).strDefm, "defm", level);
		foreach (var e in listEquipments) {
			if (e == "") continue;
			ret += EquipmentHelper.GetEquipmentData(e).defm;
		}
		ret = WordFilter.FiltDefm(ret, GetAllWords());
		return Math.Max(0, ret);
	}
	// 获取hp
	override public int GetHpMax() {
		var ret = GetRealValue(MajorHelper.GetMajorData(majorId).strHp, "hp", level);
		foreach (var e in listEquipments) {
			if (e == "") continue;
			ret += EquipmentHelper.GetEquipmentData(e).hp;
		}
		ret = WordFilter.FiltHp(ret, GetAllWords());
		return Math.Max(0, ret);
	}
	// 获取mp
	override public int GetMpMax() {
		var ret = GetRealValue(MajorHelper.GetMajorData(majorId).strMp, "mp", level);
		foreach (var e in listEquipments) {
			if (e == "") continue;
			ret += EquipmentHelper.GetEquipmentData(e).mp;
		}
		ret = WordFilter.FiltMp(ret, GetAllWords());
		return Math.Max(0, ret);
	}

	// 获取所有词条
	override public List<string> GetAllWords() {
		// Buff words go after all the other words.
		List<string> ret = GetWordsWithoutBuff();
		foreach (var b in GetBuffWords()) {
			ret.Add(b.wordId);
		}
		return ret;
	}
	// 获取除了buff外所有词条
	override public List<string> GetWordsWithoutBuff() {
		List<string> ret = new List<string>();
		// Stage words apply only while a stage is active and has a word list.
		if (Stage.currentStage != null && Stage.currentStage.listPlayerStageWords != null) {
			foreach(var w in Stage.currentStage.listPlayerStageWords) {
				if (w != "") {
					ret.Add(w);
				}
			}
        }
		foreach (var w in GetMajorData().listWords) {
			if (w == "") continue;
			ret.Add(w);
		}
		foreach (var e in listEquipments) {
			if (e == "") continue;
			// Equipment words are added without the empty-string check used for the other sources.
			foreach (var w in EquipmentHelper.GetEquipmentData(e).listAdditionWords) {
				ret.Add(w);
			}
		}
		foreach (var w in listAdditionWords) {
			if (w == "") continue;
			ret.Add(w);
		}
		return ret;
	}
	// 获取所有buff词条
	override public List<Buff> GetBuffWords() {
		List<Buff> ret = new List<Buff>();
		foreach (var b in listBuffs) {
			if (b.wordId == "") continue;
			// Only exactly 0 is excluded, so any other lastTurns value keeps the buff.
			if (b.lastTurns == 0) continue; // 持续0回合
			ret.Add(b);
		}
		return ret;
	}

	// 获取所有技能（不包含被动技能）
	public List<string> GetAllSkills() {
		// Returns ids only, major skills first, then each equipment's skills in slot order.
		List<string> ret = new List<string>();
		foreach (var s in GetMajorData().listSkills) {
			ret.Add(s);
		}
		foreach (var e in listEquipments) {
			if(!string.IsNullOrEmpty(e)) {
				foreach (var s in EquipmentHelper.GetEquipmentData(e).listAdditionSkills) {
					ret.Add(s);
				}
			}
		}
		return ret;
	}

	// 生成技能列表
	public void GenSkillList() {
		// Rebuilds from scratch; equipment skills record their equipId, and each Skill is Reset
		// right after it is added.
		listSkills.Clear();
		foreach (var s in GetMajorData().listSkills) {
			listSkills.Add(new Skill() { skillId = s });
			listSkills[listSkills.Count - 1].Reset();
        }
		foreach (var e in listEquipments) {
			if (!string.IsNullOrEmpty(e)) {
				foreach (var s in EquipmentHelper.GetEquipmentData(e).listAdditionSkills) {
					listSkills.Add(new Skill() { skillId = s, equipId = e });
					listSkills[listSkills.Count - 1].Reset();
				}
			}
		}
	}
}

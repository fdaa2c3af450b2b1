/*
 * Computes a monster's combat stats and word list from its table row, its level and the current
 * stage. Each stat getter scales a base value from GetRealValue by the elite and boss multipliers,
 * passes it through WordFilter with the full word list, and clamps it at zero. Words come from the
 * monster's table entry, with levels raised when auto-adjust is on, followed by stage words, extra
 * words and buff words.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Monster : BattleObject {

    public string monsterId = "";
    public int level;
    public bool isElite;
    public bool isBoss;

    public MonsterHelper.MonsterData GetMonsterData(){
        return MonsterHelper.GetMonsterData(this.monsterId);
    }

    /// <summary>
    /// Reads a level curve from the PropHelper row "怪物" and a rate from the row named by value,
    /// both in column prop, then multiplies them and truncates to int. A curve of 120 and a rate of
    /// 1.5 give 180. A value of "0" or blank returns 0 without any lookup.
    /// </summary>
    public static int GetRealValue(string value, string prop, int level){
        if(value == "0" || value.Trim() == ""){ return 0; }
        float rate = 1.0F;
        string strCurve = PropHelper.GetPropData("怪物").dict[prop];
        string strRate = PropHelper.GetPropData(value).dict[prop];
        float curve =  Util.GetRealValueF(strCurve, level);
        rate = Util.C2Float(strRate);
        return (int)(curve * rate);
    }

    public override int GetAtkp(){
        int ret = Monster.GetRealValue(this.GetMonsterData().strAtkp, "atkp", this.level);
        // The elite and boss multipliers stack. With both flags set, 100 becomes 115 and then
        // (int)149.5 = 149.
        if(this.isElite){
            ret = (int)(ret * 1.15);
        }
        if(this.isBoss){
            ret = (int)(ret * 1.30);
        }
        ret = WordFilter.FiltAtkp(ret, this.GetAllWords());
        return Math.Max(0, ret);
    }

    public override int GetAtkm(){
        int ret = Monster.GetRealValue(this.GetMonsterData().strAtkm, "atkm", this.level);
        if(this.isElite){
            ret = (int)(ret * 1.15);
        }
        if(this.isBoss){
            ret = (int)(ret * 1.30);
        }
        ret = WordFilter.FiltAtkm(ret, this.GetAllWords());
        return Math.Max(0, ret);
    }

    public override int GetDefp(){
        int ret = Monster.GetRealValue(this.GetMonsterData().strDefp, "defp", this.level);
        if(this.isElite){
            ret = (int)(ret * 1.10);
        }
        if(this.isBoss){
            ret = (int)(ret * 1.10);
        }
        ret = WordFilter.FiltDefp(ret, this.GetAllWords());
        return Math.Max(0, ret);
    }

    public override int GetDefm(){
        int ret = Monster.GetRealValue(this.GetMonsterData().strDefm, "defm", this.level);
        if(this.isElite){
            ret = (int)(ret * 1.10);
        }
        if(this.isBoss){
            ret = (int)(ret * 1.10);
        }
        ret = WordFilter.FiltDefm(ret, this.GetAllWords());
        return Math.Max(0, ret);
    }

    public override int GetHpMax(){
        int ret = Monster.GetRealValue(this.GetMonsterData().strHp, "hp", this.level);
        if(this.isElite){
            // The HP multipliers also stack, so an elite boss gets eight times the base HP before
            // word filtering.
            ret = ret * 2;
        }
        if(this.isBoss){
            ret = ret * 4;
        }
        ret = WordFilter.FiltHp(ret, this.GetAllWords());

        return Math.Max(0, ret);
    }


    public override List<string> GetAllWords(){
        List<string> ret = GetWordsWithoutBuff();

        foreach(Buff buff in GetBuffWords()){
            ret.Add(buff.wordId);
        }
        return ret;
    }

    /// <summary>
    /// Keeps table words first, then the current stage's words, then listAdditionWords, skipping
    /// empty strings.
    /// </summary>
    public override List<string> GetWordsWithoutBuff(){
        List<string> ret = new List<string>();
        List<string> retInner = new List<string>();
        List<string> words = GetMonsterData().listWords;
        foreach(string word in words){

            string wordInner = word;
            int wordLevel = 1;

            if(!BattleMain.main.isAutoAdjustMonsterWordLevel){
                retInner.Add(word);
                continue;
            }

            if(!WordHelper.GetWordData(wordInner).isAutoAdjust){
                retInner.Add(word);
                continue;
            }
            // A word shaped like "id-level" has its level raised to at least level / 10 + 1, so
            // "a-1" on a level-25 monster becomes "a-3". An auto-adjusting word without a dash is
            // not added.
            if(wordInner.IndexOf("-", StringComparison.Ordinal) >= 0){
                wordLevel = Util.C2Int(wordInner.Split('-')[1]);
                wordInner = wordInner.Split('-')[0];
                wordLevel = Mathf.Max(wordLevel, this.level / 10 + 1);
                retInner.Add(wordInner + "-" + wordLevel);
            }
        }
        foreach(string word in retInner){
            if(word == ""){ continue; }
            ret.Add(word);
        }

        if(Stage.currentStage != null && Stage.currentStage.listMonsterStageWords != null){
            foreach(string word in Stage.currentStage.listMonsterStageWords){
                if(word == ""){ continue; }
                ret.Add(word);
            }
        }

        foreach(string word in this.listAdditionWords){
            if(word == ""){ continue; }
            ret.Add(word);
        }
        return ret;
    }

    public override List<Buff> GetBuffWords(){
        List<Buff> ret = new List<Buff>();
        foreach(Buff buff in this.listBuffs){
            // A buff counts only if it has a word id and lastTurns is not 0, so negative turn
            // counts are kept.
            if(buff.wordId != "" && buff.lastTurns != 0){
                ret.Add(buff);
            }
        }
        return ret;
    }

    /// <summary>
    /// Searches the current stage's map linearly and returns null if no cell holds this monster.
    /// </summary>
    public MapData.MapUnit GetMapUnit(){
        foreach(var c in Stage.currentStage.mapData.listData){
            if(c.monster == this){
                return c;
            }
        }
        return null;
    }


}

/*
 * Holds a fighter's shared combat state (current hp and mp, extra word strings and active buffs)
 * with virtual stat getters that return 0 or empty lists unless a subclass overrides them. Word
 * levels are read from GetAllWords in "id" or "id-level" form. AddBuff may shorten harmful buffs
 * on exact Monster instances before storing them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Buff;

[Serializable]
public class BattleObject
{
    /// <summary>
    /// Extra word strings added at runtime, for example by Buff.Tick; the base GetAllWords here
    /// does not include them.
    /// </summary>
    public List<string> listAdditionWords = new List<string> { };
    /// <summary>
    /// Active buffs in insertion order; BuffContainer draws one icon per entry in this order.
    /// </summary>
    public List<Buff> listBuffs = new List<Buff> { };
    public int hp;
    public int mp;

    virtual public int GetAtkp()
    {
        return 0;
    }
    virtual public int GetAtkm()
    {
        return 0;
    }
    virtual public int GetDefp()
    {
        return 0;
    }
    virtual public int GetDefm()
    {
        return 0;
    }
    virtual public int GetHpMax()
    {
        return 0;
    }
    virtual public int GetMpMax()
    {
        return 0;
    }
    virtual public List<string> GetAllWords()
    {
        return new List<string>();
    }
    virtual public List<string> GetWordsWithoutBuff()
    {
        return new List<string>();
    }
    virtual public List<Buff> GetBuffWords()
    {
        return new List<Buff>();
    }
    /// <summary>
    /// Example: words ["A-2", "A-5", "A"] give 5 for "A", because no dash means level 1 and the
    /// highest level per id wins. An absent id gives 0.
    /// </summary>
    virtual public int GetWordLevel(string wordId)
    {
        List<string> listWords = GetAllWords();
        Dictionary<string, int> dicWordLevel = new Dictionary<string, int>();
        foreach (string word in listWords)
        {
            int level = 1;
            string str = word;
            if (str.IndexOf("-", StringComparison.Ordinal) != -1)
            {
                level = Util.C2Int(str.Split('-')[1]);
                str = str.Split('-')[0];
            }
            if(!dicWordLevel.ContainsKey(str) || dicWordLevel[str] < level)
            {
                dicWordLevel[str] = level;
            }
        }

        if (dicWordLevel.ContainsKey(wordId))
        {
            return dicWordLevel[wordId];
        }
        return 0;
    }
    /// <summary>
    /// Same parsing as GetWordLevel but sums every match: ["A-2", "A-5", "A"] give 2 + 5 + 1 = 8
    /// for "A".
    /// </summary>
    virtual public int GetTotalWordLevel(string wordId)
    {
        int ret = 0;
        List<string> listWords = GetAllWords();
        foreach (string word in listWords)
        {
            int level = 1;
            string str = word;
            if (str.IndexOf("-", StringComparison.Ordinal) != -1)
            {
                level = Util.C2Int(str.Split('-')[1]);
                str = str.Split('-')[0];
            }
            if (str == wordId)
            {
                ret += level;
            }
        }

        return ret;
    }
    virtual public void MakeFull()
    {
        hp = GetHpMax();
        mp = GetMpMax();
    }
    virtual public void ChangeHp(int value)
    {
        hp += value;
        hp = Math.Min(GetHpMax(), hp);
    }
    virtual public void ChangeMp(int value)
    {
        // Clamped to 0..max: mp 3 with max 5 and value -10 ends at 0. ChangeHp has no such floor.
        mp += value;
        mp = Math.Min(GetMpMax(), mp);
        mp = Math.Max(mp, 0);
    }
    virtual public void AddBuff(Buff buff) {
        string strColor = WordHelper.GetWordData(buff.wordId).strColor;
        // Only dot and debuff buffs lasting over one turn on exact Monster types shrink. A boss
        // keeps the ceiling of half (5 turns become 3) and an elite loses one, so neither drops
        // below 1 turn.
        if(strColor == "dot" || strColor == "debuff")
        {
            if(buff.lastTurns > 1 && GetType() == typeof(Monster))
            {
                Monster monster = this as Monster;
                if(monster.isBoss)
                {
                    buff.lastTurns = (buff.lastTurns + 1) / 2;
                }
                else if(monster.isElite)
                {
                    buff.lastTurns --;
                }
            }
        }
        listBuffs.Add(buff);
    }
    public bool IsMonster()
    {
        return GetType() == typeof(Monster);
    }
    public bool IsTeam()
    {
        return GetType() == typeof(Team);
    }
    public bool IsHero()
    {
        return GetType() == typeof(Hero);
    }
    public bool IsControlable()
    {
        return GetWordLevel("昏迷") <= 0;
    }
    public void ClearAllDot()
    {
        // Walks backwards so RemoveAt skips nothing; a bare id without "-level" is kept.
        for (int i = listBuffs.Count - 1; i >= 0; -- i )
        {
            Buff buff = listBuffs[i];
            if(buff.wordId.IndexOf("流血-") == 0 || buff.wordId.IndexOf("中毒-") == 0 || buff.wordId.IndexOf("燃烧-") == 0)
            {
                listBuffs.RemoveAt(i);
            }
        }
    }
}

/*
 * Treats the whole party as one BattleObject whose defence and HP are built from its heroes.
 * Tank-type heroes count in full and the others at half, using integer division. The sum is then
 * passed through WordFilter with the team's words, which come from the current stage, from
 * listAdditionWords and from buffs. Food, light and san are team gauges with a fixed maximum of
 * 100, and Team.main is the instance the HUD reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Team : BattleObject
{
    static public Team main;
    public List<Hero> listHeros;

    public float food;//生存相关信息 每小时减少越多，探险时间越久
    public float light;//亮度，探险时间越久会变得越暗，会影响战斗力，不影响tower
    public float san;//精神值，光暗会影响精神值的下降使得全属性下降


    /// <summary>
    /// Example: a tank with 30 plus others with 25 and 15 gives 30+12+7 = 49 before the filter.
    /// Null slots add nothing.
    /// </summary>
    public override int GetDefp()
    {
        int total = 0;
        foreach (Hero hero in listHeros)
        {
            if (hero != null)
            {
                if (hero.Is(MajorHelper.MajorType.tank))
                {
                    total += hero.GetDefp();
                }
                else
                {
                    total += hero.GetDefp() / 2;
                }
            }
        }

        total = WordFilter.FiltDefp(total, GetAllWords());

        return total;
    }

    public override int GetDefm()
    {
        int total = 0;
        foreach (Hero hero in listHeros)
        {
            if (hero != null)
            {
                if (hero.Is(MajorHelper.MajorType.tank))
                {
                    total += hero.GetDefm();
                }
                else
                {
                    total += hero.GetDefm() / 2;
                }
            }
        }

        total = WordFilter.FiltDefm(total, GetAllWords());

        return total;
    }

    public override int GetHpMax()
    {
        int total = 0;
        foreach (Hero hero in listHeros)
        {
            if (hero != null)
            {
                if (hero.Is(MajorHelper.MajorType.tank))
                {
                    total += hero.GetHpMax();
                }
                else
                {
                    total += hero.GetHpMax() / 2;
                }
            }
        }

        total = WordFilter.FiltHp(total, GetAllWords());

        return total;
    }

    /// <summary>
    /// Stage words are included only while a stage is loaded. Empty ids are dropped from all three
    /// sources.
    /// </summary>
    public override List<string> GetAllWords()
    {
        List<string> list = new List<string>();
        if (Stage.currentStage != null && Stage.currentStage.listPlayerStageWords != null)
        {
            foreach (string word in Stage.currentStage.listPlayerStageWords)
            {
                if (word != "")
                {
                    list.Add(word);
                }
            }
        }
        foreach (string word in listAdditionWords)
        {
            if (word != "")
            {
                list.Add(word);
            }
        }
        foreach (Buff buff in listBuffs)
        {
            if (buff.wordId != "")
            {
                list.Add(buff.wordId);
            }

        }
        return list;
    }
    public float GetFoodMax()
    {
        return 100;
    }
    public float GetSanMax()
    {
        return 100;
    }
    public float GetLightMax()
    {
        return 100;
    }

    /// <summary>
    /// Only the upper bound is applied to food. Light and san below are also floored at 0.
    /// </summary>
    public void ChangeFood(float value)
    {
        food += value;
        food = Mathf.Min(food, GetFoodMax());
    }
    public void ChangeLight(float value)
    {
        light += value;
        light = Mathf.Min(light, GetLightMax());
        light = Mathf.Max(0,light);
    }
    public void ChangeSan(float value)
    {
        san += value;
        san = Mathf.Min(san, GetSanMax());
        san = Mathf.Max(0, san);
    }

    /// <summary>
    /// The gauges are refilled after the base refill.
    /// </summary>
    public override void MakeFull()
    {
        base.MakeFull();
        food = GetFoodMax();
        san = GetSanMax();
        light = GetLightMax();
    }


    /// <summary>
    /// The team's own level is used when it is positive. Otherwise the highest hero level is
    /// returned, or -1 when there is no non-null hero.
    /// </summary>
    public override int GetWordLevel(string wordId)
    {
        int value = base.GetWordLevel(wordId);
        if(value > 0)
        {
            return value;
        }
        int max = -1;
        foreach (Hero hero in listHeros)
        {
            if (hero == null) continue;
            value = hero.GetWordLevel(wordId);
            if(value > max)
            {
                max = value;
            }
        }
        return max;
    }

    /// <summary>
    /// Adds only positive levels. For example, team 2 and heroes 1, 0 and 3 give 6.
    /// </summary>
    public override int GetTotalWordLevel(string wordId)
    {
        int totalvalue = 0;
        int value = base.GetTotalWordLevel(wordId);
        if (value > 0)
        {
            totalvalue = value;
        }
        foreach (Hero hero in listHeros)
        {
            if (hero == null) continue;
            value = hero.GetTotalWordLevel(wordId);
            if(value>0)
            {
                totalvalue += value;
            }
            
        }
        return totalvalue;
    }

    // 判定冒险者是否带回城卷轴
    public bool HasTownScroll()
    {
        // Returns true on the first skill of any hero whose skillId starts with the given prefix,
        // using an ordinal comparison.
        foreach (Hero hero in listHeros)
        {
            if (hero == null) continue;
            foreach (Skill skill in hero.listSkills)
            {
                if(skill.skillId.IndexOf("回城", StringComparison.Ordinal)==0)
                {
                    return true;
                }
            }
        }
        return false;
    }
}

/*
 * Applies word modifiers to combat stats. Each Filt method counts the matching entries in a word
 * list and adds or subtracts a fixed amount per level. Entries are 'id' or 'id-N', where N is the
 * level.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class WordFilter {
    /// <summary>
    /// Returns the highest level among 'id-N' entries for wordId. A bare 'id' entry contributes
    /// nothing, so a list with only bare ids gives 0.
    /// </summary>
    static int GetWordLevel(string wordId, List<string> list)
    {
        int ret = 0;
        foreach(string w in list)
        {
            if(w.Split('-')[0] != wordId)
            {
                continue;
            }
            if(w.IndexOf("-") != -1)
            {
                int level = Util.C2Int(w.Split('-')[1]);
                if (level > ret)
                {
                    ret = level;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Sums levels, counting a bare id as 1: ['a', 'a-2'] gives 3 for 'a'.
    /// </summary>
    static int GetTotalWordLevel(string wordId, List<string> list)
    {
        int ret = 0;
        foreach (string w in list)
        {
            if (w.Split('-')[0] != wordId)
            {
                continue;
            }
            int lev = 1;
            if (w.IndexOf("-") != -1)
            {
                lev = Util.C2Int(w.Split('-')[1]);
            }
            ret += lev;
        }
        return ret;
    }

    /// <summary>
    /// Each level of the first id adds 3 and each level of the second subtracts 3, so 10 with
    /// levels 2 and 1 gives 13. The result never goes below 0.
    /// </summary>
    public static int FiltAtkp(int value, List<string> listWords)
    {
        int lev = GetTotalWordLevel("物攻提高", listWords);
        if(lev > 0)
        {
            value += 3 * lev;
        }
        lev = GetTotalWordLevel("物攻下降", listWords);
        if (lev > 0)
        {
            value -= 3 * lev;
        }
        return Mathf.Max(0, value);
    }

    public static int FiltAtkm(int value, List<string> listWords)
    {
        int lev = GetTotalWordLevel("魔攻提高", listWords);
        if (lev > 0)
        {
            value += 3 * lev;
        }
        lev = GetTotalWordLevel("魔攻下降", listWords);
        if (lev > 0)
        {
            value -= 3 * lev;
        }
        return Mathf.Max(0, value);
    }

    /// <summary>
    /// Uses 2 per level and, unlike the attack filters, does not clamp the result, so defense can
    /// go negative.
    /// </summary>
    public static int FiltDefp(int value, List<string> listWords)
    {
        int lev = GetTotalWordLevel("物防提高", listWords);
        if (lev > 0)
        {
            value += 2 * lev;
        }
        lev = GetTotalWordLevel("物防下降", listWords);
        if (lev > 0)
        {
            value -= 2 * lev;
        }
        return value;
    }

    public static int FiltDefm(int value, List<string> listWords)
    {
        int lev = GetTotalWordLevel("魔防提高", listWords);
        if (lev > 0)
        {
            value += 2 * lev;
        }
        lev = GetTotalWordLevel("魔防下降", listWords);
        if (lev > 0)
        {
            value -= 2 * lev;
        }
        return value;
    }

    /// <summary>
    /// Returns the value unchanged.
    /// </summary>
    public static int FiltHp(int value, List<string> listWords)
    {
        return value;
    }

    public static int FiltMp(int value, List<string> listWords)
    {
        return value;
    }
}

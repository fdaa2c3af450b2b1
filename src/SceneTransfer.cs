/*
 * Static fields carry the team, stage, money, fame change and looted items between scenes, and
 * Loot adds each count to any amount already collected for that id.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SceneTransfer
{
    public static List<Hero> listHerosInTeam = new List<Hero>();
    public static int stageId = 0;
    public static int moneyTakeBack = 0;
    public static float fameChange;
    public static Dictionary<string, int> dictItemsTakeBack = new Dictionary<string, int>();
    public static void Loot(string rid, int num)
    {
        if (dictItemsTakeBack.ContainsKey(rid))
        {
            dictItemsTakeBack[rid] += num;
        }
        else dictItemsTakeBack[rid] = num;
    }
}

/*
 * Derives a building's upgrade cost, upgrade time and required stage from the level alone, using
 * fixed formulas; the building argument changes none of the results. A static helper looks up a
 * column index by name in the header row of a shared table of string rows.
 */
using System.Collections.Generic;

using UnityEngine;

public class BuildingUpgradeHelper {


    public class BuildingUpgradeData {
        public string id;
        public List<int> listCosts = new List<int>();

    }

    /// <summary>
    /// Cost is 100 * 2^lv - 100, so level 0 (the initial build) costs 0 and level 3 costs 800 - 100
    /// = 700.
    /// </summary>
    public int GetBuildingUpgradeCost(string building, int lv) {
        float k = 100;
        //lv代表等级，从0开始算0级就是初始建造
        return (int)k * (int)Mathf.Pow(2, lv) - 100;
    }

    /// <summary>
    /// Time doubles with each level from 30: level 0 gives 30 and level 2 gives 120.
    /// </summary>
    public float GetBuildingUpgradeTime(string building, int lv) {
        return 30 * Mathf.Pow(2, lv);
    }

    /// <summary>
    /// Required stage grows by 2 per level: level 1 gives -1 and level 3 gives 3.
    /// </summary>
    public int GetBuildingUpgradeNeedStage(string building, int lv) {
        return (lv * 2 - 3);
    }

    /*************************静态函数*********************/

    private static int GetPropIndex(string strProp) {
        // Returns -1 when the table or its header row is empty; otherwise it returns the header
        // index of the trimmed name, which is also -1 when the name is not found.
        if (data == null || data.Count == 0 || data[0].Count == 0) {
            Debug.LogError("no commodity data");
            return -1;
        }


        return data[0].IndexOf(strProp.Trim());
    }

    public static void Load() {

    }

    static Dictionary<string, BuildingUpgradeData> dictData = new Dictionary<string, BuildingUpgradeData>();
    static List<List<string>> data = new List<List<string>>();
}

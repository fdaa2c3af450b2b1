/*
 * Holds a quest's texts, need string and reward string. CanFinish parses strNeed with
 * Util.String2DictInt and returns whether GameHelper.CanTakeEquipment accepts the result.
 */
using UnityEngine;

[System.Serializable]
public class Quest {
    public string name="";
    public string desc="";
    public string strNeed="";
    public string strReward="";
    public int questLevel;
    public int ExpireTime;

    public bool CanFinish()
    {
        if (GameHelper.CanTakeEquipment(Util.String2DictInt(this.strNeed)))
        {
            return true;
        }
        return false;
    }
}

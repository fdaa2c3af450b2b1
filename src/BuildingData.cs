/*
 * Stores a building's level and upgrade timer, where a negative startUpgradeTime means no upgrade
 * is running. The first Upgrade call pays and starts the timer; a later call raises the level and
 * clears the timer through Cancel.
 */
using UnityEngine;

[System.Serializable]
public class BuildingData
{
    public string id = "";
    public string name = "";
    public int level = 0;
    public double startUpgradeTime = -1;
    public int reduceUpgradeTime = 0;

    public int GetLeftTime()
    {
        // Example: start 100, upgrade time 60, now 130 and reduction 10 give 20 seconds left.
        return (int)(startUpgradeTime + GameHelper.GetBuildingUpgradeTime(id, level) - GameData.main.time - reduceUpgradeTime);
    }

    public void Upgrade()
    {
        if (startUpgradeTime < 0)
        {
            if (GameData.main.money < GameHelper.GetBuildingUpgradeCost(this.id, this.level))
            {
                DialogAlert.main.Show("钱不够", null, "");
                return;
            }
            startUpgradeTime = GameData.main.time;
            reduceUpgradeTime = 0;
            GameData.main.money -= GameHelper.GetBuildingUpgradeCost(id, level);
            return;
        }

        level += 1;

        GameData.CheckAll();
        Cancel();
    }

    public void SpeedUp(int reduce)
    {
        reduceUpgradeTime = reduce;
    }

    public void Cancel()
    {
        reduceUpgradeTime = 0;
        startUpgradeTime = -1;
    }

}

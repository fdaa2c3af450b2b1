/*
 * Serializable record of one production or invention line: what it works on, how many, and when it
 * started, timed on the GameData.main.time clock.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

[System.Serializable]
public class WorkLine
{
    public enum WorkLineType
    {
        produce,
        invent,
    }
    public WorkLineType workLineType;
    public double startTime = -1;
    public int level = 1;
    public EquipmentHelper.StoreType storeType;
    public string equitmentId = "";
    public int num;
    public int totalTime;
    public int reduceTime;
    public bool bUpgrading;

    /// <summary>
    /// Example: startTime 100, totalTime 60 and reduceTime 10 at time 120 give 30. The value goes
    /// negative once the line has finished.
    /// </summary>
    public int GetLeftTime()
    {
        return (int)(startTime + totalTime - reduceTime - GameData.main.time);
    }
}

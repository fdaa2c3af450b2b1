/*
 * Holds a stage id and timings; GetLeftTime returns start plus total, minus reduction and current
 * game time, truncated.
 */
using System;
using UnityEngine;

[Serializable]
public class FarmStatus
{
    public int stageId;
    public double timeStart;
    public double timeTotal;
    public double timeReduce;
    public int dropOffset;

    public int GetLeftTime()
    {
        return (int)(timeStart + timeTotal - timeReduce - GameData.main.time);
    }
}

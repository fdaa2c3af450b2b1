/*
 * Serializable shop entry: item id, count, per-item sell timer and equipment flag.
 */
using UnityEngine;
using System;

[Serializable]
public class ItemInShopInfo
{
    public string id;
    public int num;
    public double leftSellTimeEach;
    public bool isEquipment = true;
}

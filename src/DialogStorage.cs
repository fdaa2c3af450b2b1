/*
 * Inventory dialog with three tabs: equipment from GameData.dictEquipment, then resources from
 * GameData.dictRes, split into those whose resType is not "消耗品" and those whose resType is. The
 * flags bEquip, bRes and bBox pick the tab; each Click method sets one of them, clears selectedId
 * and rebuilds the item grid through SetUI. Item icons report clicks through
 * IItemIconNumCtrlHandler.OnClick, which only stores selectedId, and Update then refreshes the
 * highlights, counts and detail panel every frame. Use applies the selected box item and Discard
 * removes a chosen quantity after two dialogs; both rebuild the grid and clear the selection when
 * the stock can no longer cover another take.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogStorage : Dialog, ItemIconNumCtrl.IItemIconNumCtrlHandler
{
	public static DialogStorage main = null;
    public GameObject goContainer;
    public GameObject goEquipmentInfo;
    public GameObject goTextInfo;
    public GameObject goButtonEquip;
    public GameObject goButtonRes;
    public GameObject goButtonBox;
    public Color colorButtonNormal;
    public Color colorButtonSelected;
    public GameObject prefabItemCtrl;
    public GameObject goButtonUse;
    public GameObject goButtonDiscard;
    /// <summary>
    /// An empty string means nothing is selected; Update then hides the discard button and the
    /// detail panels.
    /// </summary>
    public string selectedId = "";

    /// <summary>
    /// Each Click method leaves exactly one of these true. If all three are false, SetUI builds an
    /// empty grid.
    /// </summary>
    private bool bEquip = false;
    private bool bRes = false;
    private bool bBox = false;

    /// <summary>
    /// Returns early when this tab is already active, so repeated clicks neither reset the
    /// selection nor replay the sound; ClickRes and ClickBox follow the same pattern.
    /// </summary>
    public void ClickEquip()
    {
        if (bEquip)
        {
            return;
        }
        bEquip = true;
        bRes = false;
        bBox = false;
        selectedId = "";
        goButtonEquip.GetComponent<Image>().color = colorButtonSelected;
        goButtonRes.GetComponent<Image>().color = colorButtonNormal;
        goButtonBox.GetComponent<Image>().color = colorButtonNormal;
        SetUI();
        SoundHelper.PlayAudio("shubiaodianji1");
    }
    public void ClickRes()
    {
        if (bRes)
        {
            return;
        }
        bRes = true;
        bEquip = false;
        bBox = false;
        selectedId = "";
        goButtonEquip.GetComponent<Image>().color = colorButtonNormal;
        goButtonRes.GetComponent<Image>().color = colorButtonSelected;
        goButtonBox.GetComponent<Image>().color = colorButtonNormal;
        SetUI();
        SoundHelper.PlayAudio("shubiaodianji1");
    }
    public void ClickBox()
    {
        if (bBox)
        {
            return;
        }
        bRes = false;
        bEquip = false;
        bBox = true;
        selectedId = "";
        goButtonEquip.GetComponent<Image>().color = colorButtonNormal;
        goButtonRes.GetComponent<Image>().color = colorButtonNormal;
        goButtonBox.GetComponent<Image>().color = colorButtonSelected;
        SetUI();
        SoundHelper.PlayAudio("shubiaodianji1");
    }

    public override void Start()
    {
        base.Start();
        main = this;
        this.Update();
    }
    /// <summary>
    /// Destroys every icon and rebuilds the grid grouped by rarity from 6 downward. Within one
    /// rarity the order is the dictionary's enumeration order.
    /// </summary>
    public override void SetUI()
    {
        base.SetUI();
        Util.ClearTransformChildren(goContainer.transform);
        if (bEquip)
        {
            // The equipment loop stops at rarity 1, so equipment with rare 0 never appears, while
            // the resource loops include rarity 0. Each id is looked up once per rarity pass.
            for (int r = 6; r > 0; r--)
            {
                foreach (string id in GameData.dictEquipment.Keys)
                {
                    EquipmentHelper.EquipmentData data = EquipmentHelper.GetEquipmentData(id);
                    // Entries with a count below 1 stay in the dictionary but are not shown.
                    if (data.rare == r && GameData.dictEquipment[id] >= 1)
                    {
                        var go = GameObject.Instantiate(prefabItemCtrl, goContainer.transform);
                        ItemIconNumCtrl ctrl = go.GetComponent<ItemIconNumCtrl>();
                        ctrl.id = id;
                        ctrl.rare = data.rare;
                        ctrl.sprite = SpriteHelper.GetSprite(data.spriteId);
                        ctrl.bSelected = (selectedId == id);
                        ctrl.num = GameData.dictEquipment[id];
                        ctrl.cb = this;
                    }
                }
            }
        }
        else if(bRes)
        {
            for (int r = 6; r >= 0; r--)
            {
                foreach (string id in GameData.dictRes.Keys)
                {
                    ResHelper.ResData data = ResHelper.GetResData(id);
                    // Resources whose resType is "消耗品" are left out here and shown only in the box
                    // tab.
                    if (data.rare == r && GameData.dictRes[id] >= 1 && data.resType != "消耗品")
                    {
                        var go = GameObject.Instantiate(prefabItemCtrl, goContainer.transform);
                        ItemIconNumCtrl ctrl = go.GetComponent<ItemIconNumCtrl>();
                        ctrl.id = id;
                        ctrl.rare = data.rare;
                        ctrl.sprite = SpriteHelper.GetSprite(data.spriteId);
                        ctrl.bSelected = (selectedId == id);
                        // dictRes values are cast to int for display.
                        ctrl.num = (int)GameData.dictRes[id];
                        ctrl.cb = this;
                    }
                }
            }
        }
        else if (bBox)
        {
            for (int r = 6; r >= 0; r--)
            {
                foreach (string id in GameData.dictRes.Keys)
                {
                    ResHelper.ResData data = ResHelper.GetResData(id);
                    if (data.rare == r && GameData.dictRes[id] >= 1 && data.resType == "消耗品")
                    {
                        var go = GameObject.Instantiate(prefabItemCtrl, goContainer.transform);
                        ItemIconNumCtrl ctrl = go.GetComponent<ItemIconNumCtrl>();
                        ctrl.id = id;
                        ctrl.rare = data.rare;
                        ctrl.sprite = SpriteHelper.GetSprite(data.spriteId);
                        ctrl.bSelected = (selectedId == id);
                        ctrl.num = (int)GameData.dictRes[id];
                        ctrl.cb = this;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Runs every frame on the icons SetUI already built, so a changed selection shows without a
    /// rebuild.
    /// </summary>
    public override void Update()
    {
        base.Update();
        goButtonDiscard.SetActive(selectedId != "");
        // In the equipment tab only the highlight is refreshed; counts are not re-read. The detail
        // panel is a DialogSelectEquipmentDetailItem given the selected id.
        if (bEquip)
        {
            for (int i = 0; i < goContainer.transform.childCount; i++)
            {
                ItemIconNumCtrl ctrl = goContainer.transform.GetChild(i).GetComponent<ItemIconNumCtrl>();
                ctrl.bSelected = ctrl.id == selectedId;

            }
            goTextInfo.SetActive(false);
            if (string.IsNullOrEmpty(selectedId))
            {
                goEquipmentInfo.SetActive(false);
            }
            else
            {
                goEquipmentInfo.SetActive(true);
                DialogSelectEquipmentDetailItem equip = goEquipmentInfo.GetComponent<DialogSelectEquipmentDetailItem>();
                equip.eid = selectedId;
                equip.showInventInfo = false;
                equip.showProduceInfo = true;
            }
            goButtonUse.SetActive(false);
            return;
        }
        // In the resource tabs counts are re-read from dictRes every frame, so a changed amount
        // shows without calling SetUI. The indexer here expects every icon id to still be a key of
        // dictRes.
        for (int i = 0; i < goContainer.transform.childCount; i++)
        {
            ItemIconNumCtrl ctrl = goContainer.transform.GetChild(i).GetComponent<ItemIconNumCtrl>();
            ResHelper.ResData data = ResHelper.GetResData(ctrl.id);

            ctrl.bSelected = ctrl.id == selectedId;
            ctrl.num = (int)GameData.dictRes[ctrl.id];
        }
        goEquipmentInfo.SetActive(false);
        goButtonUse.SetActive(false);
        if (string.IsNullOrEmpty(selectedId))
        {
            goTextInfo.SetActive(false);
            return;
        }
        goTextInfo.SetActive(true);
        ResHelper.ResData resData = ResHelper.GetResData(selectedId);
        goTextInfo.GetComponent<Text>().text = resData.name + "\n" + resData.desc;
        // Use is offered only when the selected resource's resType is "消耗品".
        if (resData.resType == "消耗品")
        {
            goButtonUse.SetActive(true);
        }

    }
    /// <summary>
    /// Only stores the id; the highlight and detail panels follow on the next Update.
    /// </summary>
    void ItemIconNumCtrl.IItemIconNumCtrlHandler.OnClick(string id)
    {
        selectedId = id;
        SoundHelper.PlayAudio("shubiaodianji");
    }
    public override bool Show(bool fly = true)
    {
        // Opening the dialog always resets to the equipment tab with nothing selected, even when
        // that tab was the last one open.
        bEquip = false;
        ClickEquip();
        return base.Show(fly);
    }
    /// <summary>
    /// Branches on the selected id: ids containing "冒险祭海报" extend speedUpTime, ids containing "金币箱"
    /// add money, and any other id is opened through LootHelper.GetChestUseLoot. Every branch takes
    /// one unit, clears the selection when another unit cannot be taken, rebuilds the grid, and
    /// then the game is saved.
    /// </summary>
    public void Use()
    {
        if (selectedId.IndexOf("冒险祭海报") != -1)
        {
            // The base is 3600 seconds. The exact ids "大冒险祭海报" and "中冒险祭海报" raise it to 43200 and
            // 21600; any other matching id keeps 3600.
            int sec = 3600;
            if (selectedId == "大冒险祭海报")
            {
                sec *= 12;
            }
            if (selectedId == "中冒险祭海报")
            {
                sec *= 6;
            }
            // If a speed-up is still running, the new seconds extend its end; otherwise a new
            // period starts at the current time. For example, time 1000, speedUpTime 500 and sec
            // 3600 give 4600.
            if (GameData.main.speedUpTime > GameData.main.time)
            {
                GameData.main.speedUpTime += sec;
            }
            else
            {
                GameData.main.speedUpTime = GameData.main.time + sec;
            }
            DialogAlert.main.Show("冒险祭时间增加了" + Util.Time2String(sec));
            GameHelper.TakeRes(selectedId, 1);

            if (!GameHelper.CanTakeRes(new Dictionary<string, int>() { { selectedId, 1 } }))
            {
                selectedId = "";
            }
            SetUI();
        }
        else if (selectedId.IndexOf("金币箱") != -1)
        {
            // The amount is chosen by exact id, so a matching id not listed here adds 0 but still
            // uses up the item.
            int m = 0;
            if (selectedId == "小金币箱")
            {
                m = 10000;
            }
            if (selectedId == "中金币箱")
            {
                m = 50000;
            }
            if (selectedId == "大金币箱")
            {
                m = 100000;
            }
            GameData.main.money += m;

            GameHelper.TakeRes(selectedId, 1);

            if (!GameHelper.CanTakeRes(new Dictionary<string, int>() { { selectedId, 1 } }))
            {
                selectedId = "";
            }
            SetUI();
        }
        else
        {
            // Loot is rolled with the item's own rarity. Ids containing "装备" store the result as
            // equipment and all others store it as resources.
            Dictionary<string, int> dict = LootHelper.GetChestUseLoot(selectedId, ResHelper.GetResData(selectedId).rare);
            if (selectedId.IndexOf("装备") != -1)
            {
                GameHelper.StoreEquipment(dict);
            }
            else
            {
                GameHelper.StoreRes(dict);
            }

            GameHelper.TakeRes(selectedId, 1);

            if (!GameHelper.CanTakeRes(new Dictionary<string, int>() { { selectedId, 1 } }))
            {
                selectedId = "";
            }
            SetUI();
            // DialogGain appears only when the roll produced at least one entry.
            if (dict.Keys.Count > 0)
            {
                DialogGain.main.Show("您获得了", dict, 0);
            }
        }
        GameData.Save();
        SoundHelper.PlayAudio("shiquwupin");
    }
    /// <summary>
    /// Picks a quantity from 0 to the amount held with DialogSelectNumber, then asks DialogConfirm;
    /// choosing 0 or declining removes nothing. The closures read selectedId when they run, not
    /// when Discard was called.
    /// </summary>
    public void Discard()
    {
        if (selectedId == "")
        {
            return;
        }

        if (bEquip)
        {
            DialogSelectNumber.main.Show(0, GameHelper.GetEquipmentNum(selectedId), (int num) =>
            {
                if(num > 0)
                {
                    DialogConfirm.main.Show("丢弃" + num + "个" + EquipmentHelper.GetEquipmentData(selectedId).name + "?", () =>
                    {
                        GameHelper.TakeEquipment(selectedId, num);
                        // The selection clears when the stock cannot cover another discard of the
                        // same size. For example, holding 5 and discarding 3 leaves 2, fewer than
                        // 3, so it clears.
                        if (!GameHelper.CanTakeEquipment(selectedId, num))
                        {
                            selectedId = "";
                        }
                        SetUI();
                    });
                }

            });
        }
        else
        {
            DialogSelectNumber.main.Show(0, GameHelper.GetResNum(selectedId), (int num) =>
            {
                if (num > 0)
                {
                    DialogConfirm.main.Show("丢弃" + num + "个" + ResHelper.GetResData(selectedId).name + "?", () =>
                    {
                        GameHelper.TakeRes(selectedId, num);
                        if (!GameHelper.CanTakeRes(selectedId, num))
                        {
                            selectedId = "";
                        }
                        SetUI();
                    });
                }
            });
        }
    }
}

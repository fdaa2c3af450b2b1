/*
 * Runs a shop screen with two modes: selling equipment from storage and buying resources from a
 * rotating buy list. ShowSell and ShowBuy switch which containers are visible and set bSell.
 * Update then rebuilds every visible slot each frame from GameData: it resizes the containers to
 * match rack counts and storage contents, then writes sprite, price, count and rarity into each
 * ItemIconNumPriceCtrl. OnScrollValueChange swaps slots that are far off screen for empty
 * placeholders and turns on-screen placeholders back into prefab instances, so only nearby
 * sell-side slots carry a control. Clicks come back through the handler interfaces, which change
 * GameData and save it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogShop : Dialog , ItemIconNumPriceCtrl.IItemIconNumPriceCtrlHandler , DialogSelectNumber.IDialogSelectNumberHandler , DialogConfirm.IDialogConfirmYesHandler
{
    /// <summary>
    /// Static instance, assigned in Start; other code reaches the dialog through it.
    /// </summary>
    public static DialogShop main;

    /// <summary>
    /// Chooses which half of Update runs and how clicks are read; ShowSell and ShowBuy are the only
    /// places in this class that change it.
    /// </summary>
    public bool bSell = true;

    /// <summary>
    /// Equipment category filter; the empty string means no filter. SwitchType steps through the
    /// values and Update uses it both for the button label and to filter storage items.
    /// </summary>
    private string selectType = "";

    public Color colorButtonHighlight;
    public Color colorButtonNormal;

    public GameObject buttonSell;
    public GameObject buttonBuy;

    public GameObject svContent;

    public GameObject goBuildingBaseBar;
    public GameObject goForm;
    public GameObject goContainerSell;
    public GameObject goContainerQueue;
    public GameObject goContainerEquipment;
    public GameObject goContainerBuy;
    public GameObject goContainerRes;
    public GameObject prefabItemIconNumPriceCtrl;
    public GameObject goTextRefreshTime;
    public GameObject goSpliterSell;
    public GameObject goSpliterBuy;
    public GameObject goTextSelected;
    public GameObject goSliderRenqi;
    public GameObject buttonFilter;
    public GameObject goTextFame;
    public GameObject goButtonBuyAll;

    /// <summary>
    /// Set when a storage item is clicked; read later by OnDialogSelectNumberSelect to know which
    /// equipment to put on sale.
    /// </summary>
    private string selectedEquipmentId;
    /// <summary>
    /// Remembers which rack slot was clicked while the confirm dialog is open, because OnYes only
    /// gets a call id and not the slot.
    /// </summary>
    private GameObject goSellSlotToCancel;

    /// <summary>
    /// Sell mode shows the sell racks, the queue and storage and hides the buy-side containers; it
    /// also resets the filter to all categories.
    /// </summary>
    public void ShowSell()
    {
        buttonSell.GetComponent<Image>().color = colorButtonHighlight;
        buttonBuy.GetComponent<Image>().color = colorButtonNormal;
        goContainerSell.SetActive(true);
        goContainerQueue.SetActive(true);
        goContainerEquipment.SetActive(true);
        goContainerBuy.SetActive(false);
        goContainerRes.SetActive(false);
        goTextRefreshTime.SetActive(false);
        goSpliterSell.SetActive(true);
        goSpliterBuy.SetActive(false);
        bSell = true;

        selectType = "";

        buttonFilter.SetActive(true);

    }

    /// <summary>
    /// Buy mode shows the buy list, resource storage and refresh timer; the filter button is hidden
    /// but selectType is left as it was.
    /// </summary>
    public void ShowBuy()
    {
        buttonBuy.GetComponent<Image>().color = colorButtonHighlight;
        buttonSell.GetComponent<Image>().color = colorButtonNormal;
        goContainerSell.SetActive(false);
        goContainerQueue.SetActive(false);
        goContainerEquipment.SetActive(false);
        goContainerBuy.SetActive(true);
        goContainerRes.SetActive(true);
        goTextRefreshTime.SetActive(true);
        goSpliterSell.SetActive(false);
        goSpliterBuy.SetActive(true);
        bSell = false;

        buttonFilter.SetActive(false);
    }

    public override void Start()
    {
        // Sets the sell-mode layout before base.Start runs, so the dialog opens on the sell tab.
        ShowSell();

        base.Start();
        main = this;
    }

    /// <summary>
    /// Cycles the filter through a fixed ring of five values, e.g. "" -&gt; "武器" -&gt; ... -&gt;
    /// "杂货" -&gt; "" again. A value outside the ring matches no case and stays the same.
    /// </summary>
    public void SwitchType()
    {
        switch (selectType)
        {
            case "":
                selectType = "武器";
                break;

            case "武器":
                selectType = "护甲";
                break;

            case "护甲":
                selectType = "首饰";
                break;

            case "首饰":
                selectType = "杂货";
                break;

            case "杂货":
                selectType = "";
                break;
        }

    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // The filter label is rewritten every frame from selectType, so any change made by
        // SwitchType shows on the next frame.
        switch (selectType)
        {
            case "":
                buttonFilter.transform.Find("Text").GetComponent<Text>().text = "全";
                break;

            case "武器":
                buttonFilter.transform.Find("Text").GetComponent<Text>().text = "武";
                break;

            case "护甲":
                buttonFilter.transform.Find("Text").GetComponent<Text>().text = "防";
                break;

            case "首饰":
                buttonFilter.transform.Find("Text").GetComponent<Text>().text = "饰";
                break;

            case "杂货":
                buttonFilter.transform.Find("Text").GetComponent<Text>().text = "杂";
                break;
        }


        // Building stats are pushed each frame, so the bar and form follow the shop level as soon
        // as it changes.
        goBuildingBaseBar.GetComponent<BuildingBaseBar>().data = GameData.GetBuildingData("shop");

        goForm.GetComponent<FormContent>().SetData(new System.Collections.Generic.List<string>() {
            "销售速度",
            "货架数",
            "库房容量",
            "每堆上限"
        }, new System.Collections.Generic.List<string>() {
            GameHelper.GetShopSellValuePerSecond(GameData.GetBuildingData("shop").level).ToString() + "/s",
            GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level).ToString(),
            GameHelper.GetShopStoreRackNum(GameData.GetBuildingData("shop").level).ToString(),
            GameHelper.GetShopStackMax(GameData.GetBuildingData("shop").level).ToString()
        });


        // Cleared first, so the label only shows a name when sell mode has a selected equipment
        // id.
        goTextSelected.GetComponent<Text>().text = "";

        if (bSell)
        {
            if (!string.IsNullOrEmpty(selectedEquipmentId))
            {
                goTextSelected.GetComponent<Text>().text = EquipmentHelper.GetEquipmentData(selectedEquipmentId).name;
            }
            // Resizes the sell rack container to the rack count for the current shop level. New
            // children are only placeholders with a disabled Image; OnScrollValueChange later
            // replaces on-screen ones with real controls.
            if (goContainerSell.transform.childCount != GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level))
            {
                while (goContainerSell.transform.childCount < GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level))
                {
                    GameObject goTemp = new GameObject();
                    goTemp.AddComponent<Image>().enabled = false;
                    goTemp.transform.SetParent(goContainerSell.transform);
                }
                while (goContainerSell.transform.childCount > GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level))
                {
                    // Removes from the end so that sibling indexes of the remaining slots, which
                    // map to listShopSell positions, stay the same.
                    GameObject goTemp = goContainerSell.transform.GetChild(goContainerSell.transform.childCount - 1).gameObject;
                    goTemp.transform.SetParent(null);
                    Object.Destroy(goTemp);
                }
            }
            // The queue container is sized to the store rack count in the same way, using
            // placeholders.
            if (goContainerQueue.transform.childCount != GameHelper.GetShopStoreRackNum(GameData.GetBuildingData("shop").level))
            {
                while (goContainerQueue.transform.childCount < GameHelper.GetShopStoreRackNum(GameData.GetBuildingData("shop").level))
                {
                    GameObject goTemp = new GameObject();
                    goTemp.AddComponent<Image>().enabled = false;
                    goTemp.transform.SetParent(goContainerQueue.transform);
                }
                while (goContainerQueue.transform.childCount > GameHelper.GetShopStoreRackNum(GameData.GetBuildingData("shop").level))
                {
                    GameObject goTemp = goContainerQueue.transform.GetChild(goContainerQueue.transform.childCount - 1).gameObject;
                    goTemp.transform.SetParent(null);
                    Object.Destroy(goTemp);
                }
            }


            // The storage container needs one slot per owned equipment id that passes the current
            // filter; the loop further down fills slots by index and expects this count to match.
            int nCount = GameHelper.GetEquipmentTypeNumInStorage(selectType);
            if (goContainerEquipment.transform.childCount != nCount)
            {
                while (goContainerEquipment.transform.childCount < nCount)
                {
                    GameObject goTemp = new GameObject();
                    goTemp.AddComponent<Image>().enabled = false;
                    goTemp.transform.SetParent(goContainerEquipment.transform);
                }
                while (goContainerEquipment.transform.childCount > nCount)
                {
                    GameObject goTemp = goContainerEquipment.transform.GetChild(goContainerEquipment.transform.childCount - 1).gameObject;
                    goTemp.transform.SetParent(null);
                    Object.Destroy(goTemp);
                }
            }

            // The first GetShopSellRackNum entries of listShopSell are on the racks and are being
            // sold. Placeholder slots have no control and are skipped.
            for (int i = 0; i < GameData.main.listShopSell.Count && i < GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level); ++i)
            {
                ItemIconNumPriceCtrl iictrl = goContainerSell.transform.GetChild(i).GetComponent<ItemIconNumPriceCtrl>();
                if (iictrl == null) continue;
                int num = GameData.main.listShopSell[i].num;
                string id = GameData.main.listShopSell[i].id;
                double leftSellTimeEach = GameData.main.listShopSell[i].leftSellTimeEach;
                EquipmentHelper.EquipmentData eData = EquipmentHelper.GetEquipmentData(id);

                iictrl.spriteItem = SpriteHelper.GetSprite(eData.spriteId);
                iictrl.price = eData.price;
                iictrl.num = num;
                iictrl.rare = eData.rare;
                iictrl.showSlider = true;
                iictrl.min = 0;
                // The progress bar runs from 0 to the item's sellTime. With sellTime 10 and
                // leftSellTimeEach 3, value is 10 - 3 = 7.
                iictrl.max = eData.sellTime;
                iictrl.value = iictrl.max - (float)leftSellTimeEach;
                iictrl.showPrice = true;
                iictrl.cb = this;
            }

            //排队的商品
            for (int i = GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level); i < GameData.main.listShopSell.Count; ++i)
            {
                // Subtracts the rack count to turn a listShopSell index into a queue slot index.
                ItemIconNumPriceCtrl iictrl = goContainerQueue.transform.GetChild(i - GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level)).GetComponent<ItemIconNumPriceCtrl>();
                if (iictrl == null) continue;
                int num = GameData.main.listShopSell[i].num;
                string id = GameData.main.listShopSell[i].id;
                double leftSellTimeEach = GameData.main.listShopSell[i].leftSellTimeEach;
                EquipmentHelper.EquipmentData eData = EquipmentHelper.GetEquipmentData(id);

                iictrl.spriteItem = SpriteHelper.GetSprite(eData.spriteId);
                iictrl.price = eData.price;
                iictrl.num = num;
                iictrl.rare = eData.rare;
                // Queued items are not being sold yet, so they show no progress bar.
                iictrl.showSlider = false;
                iictrl.showPrice = true;
                iictrl.cb = this;
            }

            //销售的, 当前没有的
            for (int i = GameData.main.listShopSell.Count; i < goContainerSell.transform.childCount; ++i)
            {
                ItemIconNumPriceCtrl iictrl = goContainerSell.transform.GetChild(i).GetComponent<ItemIconNumPriceCtrl>();
                if (iictrl == null) continue;
                iictrl.showSlider = false;
                iictrl.spriteItem = null;
                iictrl.showPrice = true;
                iictrl.cb = null;
            }

            //排队的 当前没有的
            for (int i = System.Math.Max(GameData.main.listShopSell.Count - goContainerSell.transform.childCount, 0); i < goContainerQueue.transform.childCount; ++i)
            {
                ItemIconNumPriceCtrl iictrl = goContainerQueue.transform.GetChild(i).GetComponent<ItemIconNumPriceCtrl>();
                if (iictrl == null) continue;
                iictrl.showSlider = false;
                iictrl.spriteItem = null;
                iictrl.showPrice = true;
                iictrl.cb = null;
            }


            // Shared slot cursor across all rarity passes, so storage is laid out in groups by
            // rarity 1 through 6, in that order.
            int currentEquipmentContainerItemNum = 0;
            for (int j = 1; j <= 6; ++j)
            {
                System.Collections.Generic.List<EquipmentHelper.EquipmentData> listData = new System.Collections.Generic.List<EquipmentHelper.EquipmentData>();
                foreach (string id in GameData.dictEquipment.Keys)
                {
                    // Ids with a stored count below 1 are not shown.
                    if (GameData.dictEquipment[id] < 1) continue;
                    EquipmentHelper.EquipmentData eData = EquipmentHelper.GetEquipmentData(id);

                    if (eData.rare != j)
                    {
                        continue;
                    }

                    // A non-empty filter keeps only items whose store type name equals selectType.
                    if (selectType != "" && selectType != EquipmentHelper.GetStoreTypeName(eData.storeType))
                    {
                        continue;
                    }

                    // Insertion sort by price, highest first. The item is placed before the first
                    // entry that is cheaper. For example, with prices [50, 30], a new 40 goes to
                    // index 1, giving [50, 40, 30]. An equal price goes after the existing
                    // entries, so the order of dictionary keys is kept for ties.
                    bool bInsert = false;
                    for (int i = 0; i < listData.Count; ++i)
                    {
                        if (listData[i].price < eData.price)
                        {
                            bInsert = true;
                            listData.Insert(i, eData);
                            break;
                        }
                    }
                    if (!bInsert)
                    {
                        listData.Add(eData);
                    }
                }

                foreach (EquipmentHelper.EquipmentData eData in listData)
                {
                    // Every matching item moves the cursor forward, even when its slot is a
                    // placeholder, so later items still land in their own slot index.
                    ItemIconNumPriceCtrl iictrl = goContainerEquipment.transform.GetChild(currentEquipmentContainerItemNum).GetComponent<ItemIconNumPriceCtrl>();

                    if (iictrl == null)
                    {
                        ++currentEquipmentContainerItemNum;
                        continue;
                    }

                    iictrl.spriteItem = SpriteHelper.GetSprite(eData.spriteId);
                    iictrl.price = eData.price;
                    iictrl.num = GameData.dictEquipment[eData.id];
                    iictrl.rare = eData.rare;
                    iictrl.showSlider = false;
                    iictrl.showPrice = true;
                    iictrl.cb = this;
                    // The id is kept on the control so the click handler can tell which equipment
                    // was chosen.
                    iictrl.id = eData.id;
                    iictrl.showQuestMark = GameHelper.IsQuestItem(eData.id, true);
                    ++currentEquipmentContainerItemNum;
                }
            }

        }
        else
        {
            // Buy mode creates real prefab instances directly, without placeholders, so every buy
            // and resource slot has a control.
            if (goContainerBuy.transform.childCount != GameData.main.listShopBuy.Count)
            {
                while (goContainerBuy.transform.childCount < GameData.main.listShopBuy.Count)
                {
                    Object.Instantiate(prefabItemIconNumPriceCtrl, goContainerBuy.transform);
                }

                while (goContainerBuy.transform.childCount > GameData.main.listShopBuy.Count)
                {
                    GameObject goTemp = goContainerBuy.transform.GetChild(goContainerBuy.transform.childCount - 1).gameObject;
                    goTemp.transform.SetParent(null);
                    Object.Destroy(goTemp);
                }
            }

            // One slot is needed for each resource id with a stored count of at least 1, which
            // matches the filter in the fill loop below.
            int nCount = GameHelper.GetResTypeNumInStorage();
            if (goContainerRes.transform.childCount != nCount)
            {
                while (goContainerRes.transform.childCount < nCount)
                {
                    Object.Instantiate(prefabItemIconNumPriceCtrl, goContainerRes.transform);
                }

                while (goContainerRes.transform.childCount > nCount)
                {
                    GameObject goTemp = goContainerRes.transform.GetChild(goContainerRes.transform.childCount - 1).gameObject;
                    goTemp.transform.SetParent(null);
                    Object.Destroy(goTemp);
                }
            }

            for (int i = 0; i < GameData.main.listShopBuy.Count; ++i)
            {
                // Buy slot i shows listShopBuy[i]; the click handler relies on this to map the
                // slot's sibling index back to the list entry.
                ResHelper.ResData rData = ResHelper.GetResData(GameData.main.listShopBuy[i].id);
                ItemIconNumPriceCtrl iictrl = goContainerBuy.transform.GetChild(i).GetComponent<ItemIconNumPriceCtrl>();

                iictrl.spriteItem = SpriteHelper.GetSprite(rData.spriteId);
                iictrl.price = rData.price;
                iictrl.num = GameData.main.listShopBuy[i].num;
                iictrl.rare = rData.rare;
                iictrl.showSlider = false;
                iictrl.showPrice = true;
                iictrl.cb = this;
            }

            // Resource slots are filled in dictionary key order, skipping ids with less than 1 in
            // stock.
            int currentResContainerItemNum = 0;
            foreach (string id in GameData.dictRes.Keys)
            {
                if (GameData.dictRes[id] < 1)
                {
                    continue;
                }

                ItemIconNumPriceCtrl iictrl = goContainerRes.transform.GetChild(currentResContainerItemNum).GetComponent<ItemIconNumPriceCtrl>();
                ResHelper.ResData rData = ResHelper.GetResData(id);

                iictrl.spriteItem = SpriteHelper.GetSprite(rData.spriteId);
                iictrl.price = rData.price;
                // The stored amount is cast to int for display.
                iictrl.num = (int)GameData.dictRes[id];
                iictrl.rare = rData.rare;
                iictrl.showSlider = false;
                iictrl.cb = this;
                // Owned resources are shown without a price.
                iictrl.showPrice = false;

                ++currentResContainerItemNum;
            }

            // Countdown to the next buy-list refresh: 3600 - time + lastRefreshBuyListTime. With
            // time 5000 and last refresh at 4000, this gives 3600 - 5000 + 4000 = 2600.
            goTextRefreshTime.GetComponent<Text>().text = "刷新 " + Util.Time2String((int)(3600.0 - GameData.main.time + GameData.main.lastRefreshBuyListTime));
        }

        // The fame bar runs from 0 to GetFameMax, and the label shows the same ratio as a percent.
        goSliderRenqi.GetComponent<ActiveSliderControler>().InitValue(GameData.main.fame, 0, GameHelper.GetFameMax());
        goTextFame.GetComponent<Text>().text = "人气(" + Util.FormatPercent(GameData.main.fame / GameHelper.GetFameMax()) + ")";
        // Buy-all is shown only in buy mode, and is hidden again below when the buy list is empty.
        goButtonBuyAll.SetActive(!bSell);

        if (!bSell && GameData.main.listShopBuy.Count == 0)
        {
            goButtonBuyAll.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps real controls only on slots near the screen. A child whose world y lies outside [-300,
    /// Screen.height + 300] is swapped for a disabled-Image placeholder, and a placeholder inside
    /// that band becomes a prefab instance. For example, with a height of 1080 the band is -300 to
    /// 1380. The new object is moved to index i before the old one is detached, so slot order and
    /// index-based mapping stay the same.
    /// </summary>
    public void OnScrollValueChange()
    {
        //检查所有货架的ItemIconNumPriceCtrl
        GameObject container = goContainerSell;

        for (int i = 0; i < container.transform.childCount; ++i)
        {
            Transform child = container.transform.GetChild(i);

            if (child.position.y < -300 || child.position.y > Screen.height + 300)
            {
                //不在显示区域
                if (child.GetComponent<ItemIconNumPriceCtrl>() != null)
                {
                    //有ItemIconNumPriceCtrl
                    GameObject goTemp = new GameObject();
                    goTemp.AddComponent<Image>().enabled = false;
                    goTemp.transform.SetParent(container.transform);
                    // The new object is added at the end of the container, so it is moved to
                    // position i to take the old child's place.
                    goTemp.transform.SetSiblingIndex(i);

                    // The old child is detached at once, because Destroy only takes effect later;
                    // without this, childCount and sibling indexes would still include it during
                    // this loop.
                    child.SetParent(null);
                    Object.Destroy(child.gameObject);
                }
            }
            else
            {
                //在显示区域
                if (child.GetComponent<ItemIconNumPriceCtrl>() == null)
                {
                    GameObject goTemp = Instantiate(prefabItemIconNumPriceCtrl, container.transform);
                    goTemp.transform.SetSiblingIndex(i);
                    child.SetParent(null);
                    Object.Destroy(child.gameObject);
                }
            }
        }

        // The queue is handled the same way as the racks.
        container = goContainerQueue;

        for (int i = 0; i < container.transform.childCount; ++i)
        {
            Transform child = container.transform.GetChild(i);

            if (child.position.y < -300 || child.position.y > Screen.height + 300)
            {
                //不在显示区域
                if (child.GetComponent<ItemIconNumPriceCtrl>() != null)
                {
                    //有ItemIconNumPriceCtrl
                    GameObject goTemp = new GameObject();
                    goTemp.AddComponent<Image>().enabled = false;
                    goTemp.transform.SetParent(container.transform);
                    goTemp.transform.SetSiblingIndex(i);

                    child.SetParent(null);
                    Object.Destroy(child.gameObject);
                }
            }
            else
            {
                //在显示区域
                if (child.GetComponent<ItemIconNumPriceCtrl>() == null)
                {
                    GameObject goTemp = Instantiate(prefabItemIconNumPriceCtrl, container.transform);
                    goTemp.transform.SetSiblingIndex(i);
                    child.SetParent(null);
                    Object.Destroy(child.gameObject);
                }
            }
        }

        // The storage container is handled the same way, which is why Update skips placeholder
        // slots by checking for a null control.
        container = goContainerEquipment;

        for (int i = 0; i < container.transform.childCount; ++i)
        {
            Transform child = container.transform.GetChild(i);

            if (child.position.y < -300 || child.position.y > Screen.height + 300)
            {
                //不在显示区域
                if (child.GetComponent<ItemIconNumPriceCtrl>() != null)
                {
                    //有ItemIconNumPriceCtrl
                    GameObject goTemp = new GameObject();
                    goTemp.AddComponent<Image>().enabled = false;
                    goTemp.transform.SetParent(container.transform);
                    goTemp.transform.SetSiblingIndex(i);

                    child.SetParent(null);
                    Object.Destroy(child.gameObject);
                }
            }
            else
            {
                //在显示区域
                if (child.GetComponent<ItemIconNumPriceCtrl>() == null)
                {
                    GameObject goTemp = Instantiate(prefabItemIconNumPriceCtrl, container.transform);
                    goTemp.transform.SetSiblingIndex(i);
                    child.SetParent(null);
                    Object.Destroy(child.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Sums price times count over the whole buy list. For example, 3 at 20 plus 10 at 5 comes to
    /// 110. The sum is only checked against money here; the purchase happens in OnYes after the
    /// player confirms.
    /// </summary>
    public void BuyAll()
    {
        int num = 0;
        foreach (ItemInShopInfo iInfo in GameData.main.listShopBuy)
        {
            ResHelper.ResData rData = ResHelper.GetResData(iInfo.id);
            num += rData.price * iInfo.num;
        }

        if (num > GameData.main.money)
        {
            DialogAlert.main.Show("钱不够");
            return;
        }

        DialogConfirm.main.Show("是否花费" + Util.FormatNumber(num) + "购买全部材料", this, "buy_all");
    }


    #region callback
    /// <summary>
    /// Tells which container the clicked slot belongs to with IsChildOf, and reads its list
    /// position from the sibling index.
    /// </summary>
    void ItemIconNumPriceCtrl.IItemIconNumPriceCtrlHandler.OnItemIconNumPriceCtrlClick(GameObject go)
    {
        ItemIconNumPriceCtrl iictrl = go.GetComponent<ItemIconNumPriceCtrl>();

        if (bSell)
        {
            if (go.transform.IsChildOf(goContainerSell.transform))
            {
                // Taking an item off a rack asks for confirmation first, and the slot is kept for
                // OnYes.
                goSellSlotToCancel = go;
                DialogConfirm.main.Show("确定下架该商品么?", this, "cancel_sell");
            }
            else if (go.transform.IsChildOf(goContainerQueue.transform))
            {
                // Queued items are removed without confirmation. The queue index is offset by the
                // rack slot count to get the listShopSell index. For example, with 4 rack slots,
                // queue slot 1 maps to entry 5.
                GameHelper.ShopRemoveFromSellList(go.transform.GetSiblingIndex() + goContainerSell.transform.childCount);
                GameData.Save();
            }
            else if (go.transform.IsChildOf(goContainerEquipment.transform))
            {
                // Does nothing when racks and queue together are already full.
                if (GameData.main.listShopSell.Count >= GameHelper.GetShopSellRackNum(GameData.GetBuildingData("shop").level) + GameHelper.GetShopStoreRackNum(GameData.GetBuildingData("shop").level))
                {
                    return;
                }
                selectedEquipmentId = iictrl.id;
                // The amount to choose is capped at the smaller of the owned count and the
                // per-stack limit for the shop level. With 30 owned and a limit of 20, the upper
                // bound is 20.
                DialogSelectNumber.main.Show(0, System.Math.Min(GameHelper.GetEquipmentNum(selectedEquipmentId), GameHelper.GetShopStackMax(GameData.GetBuildingData("shop").level)), this, GameHelper.GetEquipmentNum(selectedEquipmentId));
            }
        }
        else
        {
            if (go.transform.IsChildOf(goContainerBuy.transform))
            {
                // Each click buys one unit of the clicked buy-list entry. The sibling index equals
                // the list index because Update fills slot i from listShopBuy[i].
                GameHelper.ShopBuyResFromShop(GameData.main.listShopBuy[go.transform.GetSiblingIndex()].id, 1);
                SoundHelper.PlayAudio("chushou");
                GameData.Save();
            }
        }
    }

    void DialogSelectNumber.IDialogSelectNumberHandler.OnDialogSelectNumberSelect(int num)
    {
        // Choosing zero cancels the action without changing data or saving.
        if (num == 0)
        {
            return;
        }
        GameHelper.ShopAddToSellList(selectedEquipmentId, num);
        SoundHelper.PlayAudio("chushou");
        GameData.Save();
    }

    void DialogConfirm.IDialogConfirmYesHandler.OnYes(string callId)
    {
        if (callId == "cancel_sell")
        {
            // The rack slot's sibling index is used directly as the listShopSell index, since rack
            // slots come first in that list.
            if (goSellSlotToCancel != null && goSellSlotToCancel.transform.GetSiblingIndex() >= 0)
            {
                GameHelper.ShopRemoveFromSellList(goSellSlotToCancel.transform.GetSiblingIndex());
                GameData.Save();
            }
        }

        if (callId == "buy_all")
        {
            // The total is worked out again at confirmation time, so the charge uses the list and
            // money as they are at that moment; if money is short now, nothing is bought.
            int num = 0;
            foreach (ItemInShopInfo iInfo in GameData.main.listShopBuy)
            {
                ResHelper.ResData rData = ResHelper.GetResData(iInfo.id);
                num += rData.price * iInfo.num;
            }

            if (num > GameData.main.money)
            {
                return;
            }

            GameData.main.money -= num;

            // Adds up counts for repeated ids into one entry per resource. Two entries with the
            // same id and counts 3 and 2 become 5, which is then stored and shown in one line of
            // the gain dialog.
            System.Collections.Generic.Dictionary<string, int> dict = new System.Collections.Generic.Dictionary<string, int>();
            foreach (ItemInShopInfo iInfo in GameData.main.listShopBuy)
            {
                if (dict.ContainsKey(iInfo.id))
                {
                    dict[iInfo.id] += iInfo.num;
                }
                else
                {
                    dict[iInfo.id] = iInfo.num;
                }
            }
            // The buy list is emptied before storing and saving, so the save does not keep the
            // bought entries.
            GameData.main.listShopBuy.Clear();
            GameHelper.StoreRes(dict);
            GameData.Save();

            DialogGain.main.Show("购买了", dict);
            SoundHelper.PlayAudio("chushou");


        }
    }
    #endregion
}

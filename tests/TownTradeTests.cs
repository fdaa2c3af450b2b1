using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop, black market, class guild, quests and storage (J17–J26).</summary>
public class TownTradeTests {
    /// <summary>
    /// Builds the selector for the i-th child of a container, so a click hits a fixed slot rather
    /// than a name.
    /// </summary>
    static string Slot<T>(GameObject container, int i) where T : Component {
        var slot = container.transform.GetChild(i).GetComponent<T>();
        return Play.Which<T>(c => c == slot);
    }

    /// <summary>Passes game time: the clock is the wall clock, so the last time seen is moved back.</summary>
    static void Pass(int seconds) {
        GameData.main.time -= seconds;
        Play.Run("frames 1");
    }

    /// <summary>Opens the store, which a factory opens (J5).</summary>
    static void OpenShop() {
        Play.SetLevel("weapon", 1);
        Play.Run("tap building_store");
        Play.Run("frames 2");
    }

    [Fact]
    public void J17_EquipmentPutOnSaleSellsAsTimePasses() {
        Play.TownWithoutTutorial();
        GameData.dictEquipment["木剑"] = 4;
        OpenShop();
        Play.Run("click " + Slot<ItemIconNumPriceCtrl>(DialogShop.main.goContainerEquipment, 0));
        Play.Run("frames 1");
        // The slider starts at the whole stock of 4.
        Assert.Contains("goTextNum: 4(库存4)", Play.Screen());
        Play.Run("call Slider.set_value 2");
        Play.Run("frames 1");
        Assert.Contains("goTextNum: 2(库存4)", Play.Screen());
        Play.Run("call DialogSelectNumber.Confirm");
        // Stock leaves storage at confirm: 4 → 2.
        Assert.Equal(2, GameData.dictEquipment["木剑"]);
        Assert.Equal("木剑", GameData.main.listShopSell.Single().id);
        Assert.Contains("\"listShopSell\":[{\"id\":\"木剑\",\"num\":2", Play.SaveText());
        long money = GameData.main.money;
        // 200 seconds sells one of the two but not both.
        Pass(200);
        Assert.Equal(1, GameData.main.listShopSell[0].num);
        var sword = EquipmentHelper.GetEquipmentData("木剑");
        Assert.Equal(money + sword.price, GameData.main.money);
        // For instance, levelReal 2 and 3 of a material priced 10 give a price of 2 × 15 + 3 × 10
        // = 60.
        Assert.Equal(sword.levelReal * 15 + sword.dictProduceRes.Sum(r => ResHelper.GetResData(r.Key).price * r.Value), sword.price);
        // One sale gives 1 fame, shown as 1%.
        Assert.Equal(1, GameData.main.fame);
        Assert.Contains("goTextFame: 人气(1%)", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void FestivalDoublesTheSellingSpeed() {
        Play.TownWithoutTutorial();
        GameData.main.listShopSell.Add(new ItemInShopInfo { id = "木剑", num = 3, leftSellTimeEach = 160 });
        // With the festival running, 100 seconds sells an item that had 160 seconds left, which
        // normal speed could not do. The range leaves room for wall-clock drift.
        GameData.main.speedUpTime = GameData.main.time + 3600;
        Pass(100);
        Assert.Equal(2, GameData.main.listShopSell[0].num);
        Assert.InRange(GameData.main.listShopSell[0].leftSellTimeEach, 136, 140.01);
        Play.NoExceptions();
    }

    [Fact]
    public void NothingGoesOnSaleForACountOfZeroOrWhenRacksAreFull() {
        Play.TownWithoutTutorial();
        GameData.dictEquipment["木剑"] = 3;
        OpenShop();
        string slot = "click " + Slot<ItemIconNumPriceCtrl>(DialogShop.main.goContainerEquipment, 0);
        Play.Run(slot);
        // A count of 0 puts nothing on sale.
        DialogSelectNumber.main.slider.value = 0;
        Play.Run("call DialogSelectNumber.Confirm");
        Assert.Empty(GameData.main.listShopSell);
        // Five entries fill the racks. The number dialog then never opens and the stock is
        // untouched.
        for (int i = 0; i < 5; i++) GameData.main.listShopSell.Add(new ItemInShopInfo { id = "小刀", num = 1, leftSellTimeEach = 100 });
        Play.Run(slot);
        Assert.False(DialogSelectNumber.main.isShow);
        Assert.Equal(3, GameData.dictEquipment["木剑"]);
        Play.NoExceptions();
    }

    [Fact]
    public void J18_GoodsAreTakenBackFromShelfAfterConfirmAndFromQueueAtOnce() {
        Play.TownWithoutTutorial();
        GameData.main.listShopSell.Add(new ItemInShopInfo { id = "木剑", num = 2, leftSellTimeEach = 100 });
        GameData.main.listShopSell.Add(new ItemInShopInfo { id = "小刀", num = 4, leftSellTimeEach = 100 });
        OpenShop();
        // The first entry sits on the shelf and the rest are queued. A queued entry comes back at
        // once with no prompt: 小刀 returns all 4.
        Play.Run("click " + Slot<ItemIconNumPriceCtrl>(DialogShop.main.goContainerQueue, 0));
        Assert.Equal(4, GameData.dictEquipment["小刀"]);
        Play.Run("click " + Slot<ItemIconNumPriceCtrl>(DialogShop.main.goContainerSell, 0));
        Play.Run("frames 1");
        Assert.Contains("goText: 确定下架该商品么?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Assert.Equal(2, GameData.dictEquipment["木剑"]);
        Assert.Empty(GameData.main.listShopSell);
        Assert.Contains("\"listShopSell\":[]", Play.SaveText());
        Play.NoExceptions();
    }

    [Fact]
    public void J19_MaterialsAreBoughtOneByOneAndAll() {
        Play.TownWithoutTutorial();
        // Two seconds let the first tick fill the buy list with 5 units in all.
        Pass(2);
        var offered = GameData.main.listShopBuy;
        Assert.Equal(5, offered.Sum(i => i.num));
        var ids = offered.Select(i => i.id).ToList();
        string first = ids[0];
        int price = ResHelper.GetResData(first).price;
        long money = GameData.main.money;
        OpenShop();
        Play.Run("call DialogShop.ShowBuy");
        Play.Run("frames 1");
        Play.Run("click " + Slot<ItemIconNumPriceCtrl>(DialogShop.main.goContainerBuy, 0));
        // One click buys one unit at its resource price.
        Assert.Equal(1, GameData.dictRes[first]);
        Assert.Equal(money - price, GameData.main.money);
        Assert.Equal(4, offered.Sum(i => i.num));
        // The total is taken after the single buy, over the 4 units left, and must match the
        // confirm text.
        int total = offered.Sum(i => i.num * ResHelper.GetResData(i.id).price);
        Play.Run("call DialogShop.BuyAll");
        Play.Run("frames 1");
        Assert.Contains("goText: 是否花费" + total + "购买全部材料", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 6");
        // Buy-all moves every unit into storage and empties the list.
        Assert.Equal(5, ids.Sum(id => GameData.dictRes[id]));
        Assert.Equal(money - price - total, GameData.main.money);
        Assert.Empty(GameData.main.listShopBuy);
        Assert.Contains("goTextInfo: 购买了", Play.Screen());
        Play.NoExceptions();
    }

    [Fact]
    public void ShortOfMoneyBuyAllSaysSoAndOneBuyDoesNothing() {
        Play.TownWithoutTutorial();
        GameData.main.listShopBuy.Clear();
        GameData.main.listShopBuy.Add(new ItemInShopInfo { id = "胶水", num = 3, isEquipment = false });
        // 4 gold is short of even one 胶水. The single buy adds nothing, buy-all alerts, and neither
        // touches the list or the money.
        GameData.main.money = 4;
        OpenShop();
        Play.Run("call DialogShop.ShowBuy");
        Play.Run("frames 1");
        Play.Run("click " + Slot<ItemIconNumPriceCtrl>(DialogShop.main.goContainerBuy, 0));
        Assert.False(GameData.dictRes.ContainsKey("胶水"));
        Play.Run("call DialogShop.BuyAll");
        Play.Run("frames 1");
        Assert.Contains("goText: 钱不够", Play.Screen());
        Assert.Equal(3, GameData.main.listShopBuy[0].num);
        Assert.Equal(4, GameData.main.money);
        Play.NoExceptions();
    }

    [Fact]
    public void J20_BlackMarketSwapsVouchersForGoodsAfterConfirm() {
        Play.TownWithoutTutorial();
        Play.Run("tap building_blackmarket");
        Play.Run("frames 1");
        // Slot 0 is a 小金币箱 for 5 vouchers: 20 → 15.
        Play.Run("click " + Slot<DialogBlackMarketItem>(DialogBlackMarket.main.goContent, 0));
        Play.Run("frames 1");
        Assert.Contains("goTextDesc: 小金币箱 打开获得10000金币", Play.Screen());
        Play.Run("call DialogBlackMarket.Buy");
        Play.Run("frames 1");
        Assert.Contains("goText: 确定要花费5个黑市券交换1个小金币箱么?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 2");
        Assert.Equal(15, GameData.main.moneyAdv);
        Assert.Equal(1, GameData.dictRes["小金币箱"]);
        Assert.Contains("goTextInfo: 购买", Play.Screen());
        Assert.Contains("小金币箱:1", Play.SaveText());
        Play.NoExceptions();
    }

    [Fact]
    public void BlackMarketShortOfMaterialsSaysSo() {
        Play.TownWithoutTutorial();
        Play.Run("tap building_blackmarket");
        Play.Run("frames 1");
        // Slot 10 needs materials a fresh town does not hold, and the vouchers stay at 20.
        Play.Run("click " + Slot<DialogBlackMarketItem>(DialogBlackMarket.main.goContent, 10));
        Play.Run("call DialogBlackMarket.Buy");
        Play.Run("frames 1");
        Assert.Contains("goText: 您的材料不够换这个东西", Play.Screen());
        Assert.Equal(20, GameData.main.moneyAdv);
        Play.NoExceptions();
    }

    static string MajorCard(string id) {
        // Single throws if the card is missing or shown twice.
        var card = Engine.Find<DialogMajorItem>().Single(m => m.majorId == id);
        return Play.Which<DialogMajorItem>(m => m == card);
    }

    [Fact]
    public void J21_ClassGuildUnlocksALevelOneClassAtOnceAndAnotherForGold() {
        Play.TownWithoutTutorial();
        Play.SetLevel("shop", 1);
        Play.Run("tap building_zhiye");
        Play.Run("frames 1");
        // A level-one class unlocks on click, with no cost prompt.
        Play.Run("click " + MajorCard("见习骑士"));
        Play.Run("frames 1");
        Assert.Contains("goText: 解锁成功", Play.Screen());
        Assert.Contains("见习骑士", GameData.main.listMajorBought);
        Assert.Contains("\"listMajorBought\":[\"见习骑士\"]", Play.SaveText());
        Play.Run("call DialogAlert.Hide");
        // Option #0 pays in gold: 20000 − 10000 = 10000.
        GameData.main.money = 20000;
        Play.Run("frames 1");
        Play.Run("click " + MajorCard("盗贼"));
        Play.Run("frames 1");
        Assert.Contains("花费10K金币解锁 盗贼", Play.Screen());
        Play.Run("call DialogSelectItem#0.Click");
        Play.Run("frames 1");
        Assert.Contains("goText: 解锁将花费10000金币，确定么?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Assert.Equal(10000, GameData.main.money);
        Assert.Contains("盗贼", GameData.main.listMajorBought);
        Assert.Contains("盗贼", Play.SaveText());
        Play.NoExceptions();
    }

    [Theory]
    [InlineData(0, "金币不够")]
    [InlineData(1, "黑市券不够")]
    public void ClassGuildShortOfCurrencySaysWhich(int option, string alert) {
        Play.TownWithoutTutorial();
        Play.SetLevel("shop", 1);
        Play.Run("tap building_zhiye");
        Play.Run("frames 1");
        Play.Run("click " + MajorCard("盗贼"));
        Play.Run("frames 1");
        Play.Run("call DialogSelectItem#" + option + ".Click");
        Play.Run("frames 1");
        Assert.Contains("goText: " + alert, Play.Screen());
        Assert.Empty(GameData.main.listMajorBought);
        Play.NoExceptions();
    }

    /// <summary>Opens the quest board, once the first tick has brought a quest, and the quest's detail.</summary>
    static Quest OpenFirstQuest() {
        // Two seconds let the first tick bring a quest, which slot 0 needs.
        Pass(2);
        Play.Run("call GameMain.ClickUI quest");
        Play.Run("frames 1");
        Play.Run("click " + Slot<DialogQuestItem>(DialogQuest.main.goContainer, 0));
        Play.Run("frames 1");
        return GameData.main.listQuests[0];
    }

    [Fact]
    public void J22_QuestIsSubmittedForItsRewardAndFameAndReplaced() {
        Play.TownWithoutTutorial();
        var quest = OpenFirstQuest();
        // Single assumes the quest needs one kind of item and rewards one kind.
        var need = Util.String2DictInt(quest.strNeed).Single();
        var reward = Util.String2DictInt(quest.strReward).Single();
        Play.Run("call DialogQuestDetail.Finish");
        Play.Run("frames 1");
        Assert.Contains("goText: 没有足够的物品", Play.Screen());
        Play.Run("call DialogAlert.Hide");
        // One more than needed, so exactly 1 is left after submitting.
        GameData.dictEquipment[need.Key] = need.Value + 1;
        long money = GameData.main.money;
        int adv = GameData.main.moneyAdv;
        Play.Run("call DialogQuestDetail.Finish");
        Play.Run("frames 1");
        Assert.Contains("goText: 确定提交物品以完成任务么?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 2");
        Assert.Equal(1, GameData.dictEquipment[need.Key]);
        // Submitting gives 6 fame from a start of 0.
        Assert.Equal(6, GameData.main.fame);
        if (reward.Key == "金币") Assert.Equal(money + reward.Value, GameData.main.money);
        else if (reward.Key == "黑市券") Assert.Equal(adv + reward.Value, GameData.main.moneyAdv);
        else Assert.Equal(reward.Value, GameData.dictRes[reward.Key]);
        Assert.Contains("goTextInfo: 商队支付了", Play.Screen());
        Assert.NotSame(quest, GameData.main.listQuests[0]);
        Assert.Contains(GameData.main.listQuests[0].strNeed, Play.SaveText());

        // With nothing invented no quest can be made. The list stays empty and the failure is
        // logged with its level.
        GameData.main.listEquipmentInvented.Clear();
        GameData.main.listQuests.Clear();
        Pass(1);
        Assert.Empty(GameData.main.listQuests);
        Assert.Contains("Error: generate quest fail, level:0", Play.Log);
        Play.NoExceptions();
    }

    [Fact]
    public void J23_QuestIsRerolledAndExtendedForVouchers() {
        Play.TownWithoutTutorial();
        var quest = OpenFirstQuest();
        int expire = quest.ExpireTime;
        Play.Run("call DialogQuestDetail.Extend");
        Play.Run("frames 1");
        Assert.Contains("goText: 是否要花费2黑市券延长任务24小时?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        // Extending adds 86400 seconds for 2 vouchers: 20 → 18.
        Assert.Equal(expire + 86400, quest.ExpireTime);
        Assert.Equal(18, GameData.main.moneyAdv);
        Play.Run("call DialogQuestDetail.GiveUp");
        Play.Run("frames 1");
        Assert.Contains("goText: 确定花费2黑市券更换任务么?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        // Rerolling costs another 2 (18 → 16), and the new quest keeps the old questLevel.
        Assert.Equal(16, GameData.main.moneyAdv);
        Assert.NotSame(quest, GameData.main.listQuests[0]);
        Assert.Equal(quest.questLevel, GameData.main.listQuests[0].questLevel);
        Assert.Contains("\"moneyAdv\":16", Play.SaveText());
        Play.NoExceptions();
    }

    [Theory]
    [InlineData("GiveUp", "更换任务需要2黑市券")]
    [InlineData("Extend", "券不够哦")]
    public void QuestShortOfVouchersSaysSo(string method, string text) {
        Play.TownWithoutTutorial();
        var quest = OpenFirstQuest();
        // 1 voucher is short of the 2 either action costs.
        GameData.main.moneyAdv = 1;
        Play.Run("call DialogQuestDetail." + method);
        // One action asks to confirm before finding the shortfall, so the confirm is answered only
        // if it shows.
        if (DialogConfirm.main.isShow) Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        Assert.Contains("goText: " + text, Play.Screen());
        Assert.Equal(1, GameData.main.moneyAdv);
        Assert.Same(quest, GameData.main.listQuests[0]);
        Play.NoExceptions();
    }

    static void OpenStorage() {
        Play.Run("call GameMain.ClickUI storage");
        Play.Run("frames 1");
    }

    static string Item(string id) {
        var item = Engine.Find<ItemIconNumCtrl>().Single(c => c.id == id);
        return Play.Which<ItemIconNumCtrl>(c => c == item);
    }

    [Fact]
    public void J24_StorageTabsListTheirItemsAndShowTheSelectedOne() {
        Play.TownWithoutTutorial();
        GameData.dictEquipment["木剑"] = 2;
        GameData.dictRes["胶水"] = 3;
        GameData.dictRes["小金币箱"] = 1;
        OpenStorage();
        Play.Run("click " + Item("木剑"));
        Play.Run("frames 2");
        var screen = Play.Screen();
        Assert.Contains("goTextNum: 2", screen);
        Assert.Contains("goTextName: 木剑", screen);
        OpenStorage();
        // Reopening storage clears the selection.
        Assert.Equal("", DialogStorage.main.selectedId);
        Play.Run("call DialogStorage.ClickRes");
        Play.Run("frames 1");
        // The resource tab lists neither equipment nor boxes, though 小金币箱 is in dictRes.
        Assert.Equal(new[] { "胶水" }, Engine.Find<ItemIconNumCtrl>().Select(c => c.id));
        Play.Run("click " + Item("胶水"));
        Play.Run("frames 1");
        Assert.Contains("goTextInfo: 胶水\\n黏糊糊的", Play.Screen());
        // The use button shows for boxes only.
        Assert.DoesNotContain("goButtonUse", Play.Screen());
        Play.Run("call DialogStorage.ClickBox");
        Play.Run("frames 1");
        Play.Run("click " + Item("小金币箱"));
        Play.Run("frames 1");
        Assert.Contains("goTextInfo: 小金币箱\\n打开获得10000金币", Play.Screen());
        Assert.Contains("goButtonUse", Play.Screen());
        Play.NoExceptions();
    }

    static void SelectBox(string id) {
        OpenStorage();
        Play.Run("call DialogStorage.ClickBox");
        Play.Run("click " + Item(id));
        Play.Run("frames 1");
    }

    [Fact]
    public void J25_PosterAddsFestivalTimeAndChestGivesItsLoot() {
        Play.TownWithoutTutorial();
        GameData.dictRes["小冒险祭海报"] = 2;
        GameData.dictRes["优秀装备宝箱"] = 1;
        SelectBox("小冒险祭海报");
        Play.Run("call DialogStorage.Use");
        Play.Run("frames 1");
        Assert.Contains("goText: 冒险祭时间增加了01:00:00", Play.Screen());
        // A small poster adds 3600 seconds, and the range leaves room for time passing.
        Assert.InRange(GameData.main.speedUpTime - GameData.main.time, 3590, 3600);
        Assert.Equal(1, GameData.dictRes["小冒险祭海报"]);
        // The selection stays while some of the item are left. After the last one it clears, as in
        // BoxesGiveGoldOrFame.
        Assert.Equal("小冒险祭海报", DialogStorage.main.selectedId);
        Play.Run("call DialogAlert.Hide");
        Play.Run("click " + Item("优秀装备宝箱"));
        Play.Run("call DialogStorage.Use");
        Play.Run("frames 6");
        Assert.False(GameData.dictRes.ContainsKey("优秀装备宝箱"));
        // The chest gives 5 pieces of equipment.
        Assert.Equal(5, GameData.dictEquipment.Values.Sum());
        Assert.Contains("goTextInfo: 您获得了", Play.Screen());
        Assert.Contains("小冒险祭海报:1", Play.SaveText());
        Play.NoExceptions();
    }

    [Theory]
    [InlineData("小金币箱", 10000, 0)]
    [InlineData("小人气箱", 0, 25)]
    public void BoxesGiveGoldOrFame(string box, int gold, int fame) {
        Play.TownWithoutTutorial();
        GameData.dictRes[box] = 1;
        long money = GameData.main.money;
        SelectBox(box);
        Play.Run("call DialogStorage.Use");
        Assert.Equal(money + gold, GameData.main.money);
        Assert.Equal(fame, GameData.main.fame);
        Assert.Equal("", DialogStorage.main.selectedId);
        Play.NoExceptions();
    }

    [Fact]
    public void PosterTimeIsAddedOntoARunningFestival() {
        Play.TownWithoutTutorial();
        GameData.dictRes["中冒险祭海报"] = 1;
        GameData.main.speedUpTime = GameData.main.time + 100;
        double end = GameData.main.speedUpTime;
        SelectBox("中冒险祭海报");
        Play.Run("call DialogStorage.Use");
        // Poster time goes onto the running festival's end, not onto now: end + 21600.
        Assert.Equal(end + 6 * 3600, GameData.main.speedUpTime);
        Play.NoExceptions();
    }

    [Fact]
    public void J26_DiscardAsksHowManyThenConfirmsAndTheyAreGone() {
        Play.TownWithoutTutorial();
        GameData.dictEquipment["木剑"] = 2;
        OpenStorage();
        Play.Run("click " + Item("木剑"));
        Play.Run("call DialogStorage.Discard");
        // The slider's maximum is the stock, and confirming without moving it discards all 2.
        Assert.Equal(2, DialogSelectNumber.main.slider.maxValue);
        Play.Run("call DialogSelectNumber.Confirm");
        Play.Run("frames 1");
        Assert.Contains("goText: 丢弃2个木剑?", Play.Screen());
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        // The entry stays in the dictionary at 0, yet no icon is listed and the selection clears.
        Assert.Equal(0, GameData.dictEquipment["木剑"]);
        Assert.Empty(Engine.Find<ItemIconNumCtrl>());
        Assert.Equal("", DialogStorage.main.selectedId);
        Play.NoExceptions();
    }

    [Fact]
    public void DiscardingSomeOfAResourceKeepsTheRest() {
        Play.TownWithoutTutorial();
        GameData.dictRes["胶水"] = 3;
        OpenStorage();
        Play.Run("call DialogStorage.ClickRes");
        Play.Run("click " + Item("胶水"));
        Play.Run("call DialogStorage.Discard");
        DialogSelectNumber.main.slider.value = 1;
        Play.Run("call DialogSelectNumber.Confirm");
        Play.Run("call DialogConfirm.ClickYes");
        Play.Run("frames 1");
        // A partial discard keeps the rest and keeps the item selected.
        Assert.Equal(2, GameData.dictRes["胶水"]);
        Assert.Equal("胶水", DialogStorage.main.selectedId);
        Play.NoExceptions();
    }
}

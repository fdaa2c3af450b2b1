/*
 * Game-over prompt that offers ways to continue — a rewarded video, a 底力券 ticket or paying 黑市券
 * (moneyAdv) — or to give up. Update recomputes every frame which options are affordable and
 * enables and tints their buttons. The click handlers recheck, spend and hide, and GiveUp calls
 * BattleMain.GameOver. Either ad path ends by clearing BattleMain.advReady and setting its timer
 * to -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class DialogGameover : Dialog
{
    public static DialogGameover main;

    public Color colorEnable;
    public Color colorDisable;

    public Button buttonGuanggao;
    public Button buttonDili;
    public Button buttonDianquan;

    public Text textButtonDili;
    public Text textButtonDianquan;

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        main = this;
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        bool advReady = false;
        bool diliReady = false;
        bool dianquanReady = false;

        advReady = BattleMain.main.advReady;
        diliReady = GameHelper.CanTakeRes(new Dictionary<string, int>() { { "底力券", 1 } });
        textButtonDili.GetComponent<Text>().text = "使用底力券(1/" + GameHelper.GetResNum("底力券") + ")";

        var price = 1;
        var stageId = BattleMain.main.GetBigStageId();
        // Example: stage id 25 gives 1 + 2 = 3. Stage id 9999 gives 1000, which is over 100, so
        // floorIndex is used instead: floor 23 gives 3. ClickDianquan repeats this formula, so the
        // two must stay in sync.
        price = 1 + stageId / 10;
        if (price > 100)
        {
            price = 1 + BattleMain.main.floorIndex / 10;
        }
        dianquanReady = GameData.main.moneyAdv >= price;
        textButtonDianquan.GetComponent<Text>().text = "使用黑市券(" + price + "/" + GameData.main.moneyAdv + ")";


        buttonGuanggao.GetComponent<Button>().interactable = advReady;
        buttonGuanggao.GetComponent<Image>().color = advReady ? colorEnable : colorDisable;
        buttonDili.GetComponent<Button>().interactable = diliReady;
        buttonDili.GetComponent<Image>().color = diliReady ? colorEnable : colorDisable;
        buttonDianquan.GetComponent<Button>().interactable = dianquanReady;
        buttonDianquan.GetComponent<Image>().color = dianquanReady ? colorEnable : colorDisable;
    }

    public void ClickGuanggao()
    {
        if (!BattleMain.main.advReady)
        {
            DialogAlert.main.Show("广告还未准备好",null);
            return;
        }
        // The dialog is hidden before the ad starts, whichever path is taken.
        Hide();
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        //start the Advertisement
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo", options);
        }
        else if (Mintegral.isVideoReadyToPlay("YOUR_MINTEGRAL_UNIT_ID"))
        {
            // These events are only subscribed on this path, and the closed handler unsubscribes
            // all of them.
            MintegralManager.onRewardedVideoLoadSuccessEvent += onRewardedVideoLoadSuccessEvent;
            MintegralManager.onRewardedVideoLoadedEvent += onRewardedVideoLoadedEvent;
            MintegralManager.onRewardedVideoFailedEvent += onRewardedVideoFailedEvent;
            MintegralManager.onRewardedVideoShownFailedEvent += onRewardedVideoShownFailedEvent;
            MintegralManager.onRewardedVideoShownEvent += onRewardedVideoShownEvent;
            MintegralManager.onRewardedVideoClickedEvent += onRewardedVideoClickedEvent;
            MintegralManager.onRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
            Mintegral.showRewardedVideo("YOUR_MINTEGRAL_UNIT_ID", "rewardid", "userId");
        }
        else
        {
            Debug.Log("UnityAdsFailed");
        }
    }

    void onRewardedVideoLoadSuccessEvent(string adUnitId)
    {
    }

    void onRewardedVideoLoadedEvent(string adUnitId)
    {

    }
    void onRewardedVideoFailedEvent(string errorMsg)
    {

    }
    void onRewardedVideoShownFailedEvent(string adUnitId)
    {

    }
    void onRewardedVideoShownEvent()
    {
    }
    void onRewardedVideoClickedEvent(string errorMsg)
    {

    }
    void onRewardedVideoClosedEvent(MintegralManager.MTGRewardData rewardData)
    {
        // Resets the ad state regardless of the reward data.
        BattleMain.main.advReady = false;
        BattleMain.main.timer = -1;
        MintegralManager.onRewardedVideoLoadSuccessEvent -= onRewardedVideoLoadSuccessEvent;
        MintegralManager.onRewardedVideoLoadedEvent -= onRewardedVideoLoadedEvent;
        MintegralManager.onRewardedVideoFailedEvent -= onRewardedVideoFailedEvent;
        MintegralManager.onRewardedVideoShownFailedEvent -= onRewardedVideoShownFailedEvent;
        MintegralManager.onRewardedVideoShownEvent -= onRewardedVideoShownEvent;
        MintegralManager.onRewardedVideoClickedEvent -= onRewardedVideoClickedEvent;
        MintegralManager.onRewardedVideoClosedEvent -= onRewardedVideoClosedEvent;
    }


    public void HandleShowResult(ShowResult result)
    {
        // The result value is not inspected; any outcome clears advReady.
        BattleMain.main.advReady = false;
        BattleMain.main.timer = -1;
    }

    public void ClickDianquan()
    {
        var price = 1;
        var stageId = BattleMain.main.GetBigStageId();
        price = 1 + stageId / 10;
        if (price > 100)
        {
            price = 1 + BattleMain.main.floorIndex / 10;
        }

        if (price > GameData.main.moneyAdv)
        {
            DialogAlert.main.Show("钱不够",null);
            return;
        }
        // The price is deducted before hiding; there is no further effect here beyond closing the
        // dialog.
        GameData.main.moneyAdv -= price;
        Hide();
    }

    public void ClickDili()
    {
        // Returns without feedback when no ticket can be taken.
        if (!GameHelper.CanTakeRes(new Dictionary<string, int>() { { "底力券", 1 } }))
        {
            return;
        }
        GameHelper.TakeRes(new Dictionary<string, int>() { { "底力券", 1 } });
        Hide();
    }
    public void GiveUp()
    {
        Hide();
        BattleMain.main.GameOver();
    }
}

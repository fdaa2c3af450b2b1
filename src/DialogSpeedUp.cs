/*
 * Offers three ways to cut a remaining wait shown as a countdown: watching a rewarded video, or
 * paying moneyAdv to skip half or all of the remaining time. Show stores the seconds left, the
 * suType and the handler, then subscribes to the MintegralManager rewarded-video events, which
 * Hide removes again. Update counts time down each frame, works out which of the three buttons are
 * usable and refreshes their labels. Each successful choice hides the dialog and passes the
 * seconds to skip to IDialogSpeedUpHandler.OnSpeedUp. The video path ends in HandleShowResult for
 * Unity Ads or in onRewardedVideoClosedEvent for Mintegral, and both clear GameMain.main.advReady
 * and set its timer to -1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class DialogSpeedUp : Dialog
{
    /// <summary>
    /// Receives the number of seconds to skip; the receiver applies them, because this dialog only
    /// passes the count on.
    /// </summary>
    public interface IDialogSpeedUpHandler
    {
        void OnSpeedUp(int sec);
    }
    public static DialogSpeedUp main = null;
    public GameObject goTextTime;
    public GameObject goButton1;
    public GameObject goButton2;
    public GameObject goButton3;
    public GameObject goText1;
    public GameObject goText2;
    public GameObject goText3;
    public Color colorButtonEnable;
    public Color colorButtonDisable;

    private const string _UnitId = "YOUR_MINTEGRAL_UNIT_ID";

    private IDialogSpeedUpHandler cb = null;
    /// <summary>
    /// Seconds still to wait. Update subtracts Time.deltaTime every frame, so the value can go
    /// negative, and then all three buttons are disabled.
    /// </summary>
    private float time = 0;
    /// <summary>
    /// When it equals "saodang", the video option is disabled and its label changes.
    /// </summary>
    private string suType;

    /// <summary>
    /// Update recomputes these flags every frame; the Click methods only read them.
    /// </summary>
    private bool enable1 = false;
    private bool enable2 = false;
    private bool enable3 = false;
    private float lockTime;

    /// <summary>
    /// Tries Unity Ads first, then the Mintegral video, and shows an alert only when neither is
    /// ready. The reward is not granted here but later, in HandleShowResult or
    /// onRewardedVideoClosedEvent.
    /// </summary>
    public void Click1()
    {
        if (!enable1)
        {
            return;
        }
        // showad
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            if (Advertisement.IsReady("rewardedVideo"))
            {
                Advertisement.Show("rewardedVideo", options);
                return;
            }
            else
            {
                Debug.Log("UnityAdsFailed");
                return;
            }
        }

        // On the Mintegral path the reward arrives through onRewardedVideoClosedEvent, which Show
        // subscribes.
        if (Mintegral.isVideoReadyToPlay(_UnitId))
        {
            Mintegral.showRewardedVideo(_UnitId, "rewardid", "userId");
            return;
        }
        DialogAlert.main.Show("广告还没有准备好");
    }
    /// <summary>
    /// Pays the half-skip cost and reports (int)(time + 2) / 2 seconds. For example, time 9.5 gives
    /// (int)11.5 = 11, and 11 / 2 = 5 seconds.
    /// </summary>
    public void Click2()
    {
        if (!enable2)
        {
            return;
        }

        Hide();
        // The cost comes from the truncated remaining seconds, the same formula Update uses to
        // enable this button.
        GameData.main.moneyAdv -= GameHelper.GetSpeedUpCost((int)(time), true);
        cb.OnSpeedUp((int)(time + 2) / 2);
    }
    /// <summary>
    /// Pays the full-skip cost and reports the remaining time plus two, truncated. For example,
    /// time 9.5 reports 11.
    /// </summary>
    public void Click3()
    {
        if (!enable3)
        {
            return;
        }
        Hide();
        GameData.main.moneyAdv -= GameHelper.GetSpeedUpCost((int)(time), false);
        cb.OnSpeedUp((int)(time + 2));

    }
    /// <summary>
    /// All three buttons start disabled each frame and are enabled only while time is still
    /// positive, so nothing can be bought once the countdown reaches zero.
    /// </summary>
    public override void Update()
    {
        base.Update();
        enable1 = false;
        enable2 = false;
        enable3 = false;

        time -= Time.deltaTime;

        if (time > 0)
        {
            // The video button needs both an ad that GameMain flags as ready and a suType other
            // than "saodang".
            enable1 = GameMain.main.advReady && suType != "saodang";
            // Each paid option checks its own cost against moneyAdv, so either one can be enabled
            // without the other.
            if (GameHelper.GetSpeedUpCost((int)(time), true) <= GameData.main.moneyAdv)
            {
                enable2 = true;
            }
            if (GameHelper.GetSpeedUpCost((int)(time), false) <= GameData.main.moneyAdv)
            {
                enable3 = true;
            }
        }

        goButton1.GetComponent<Image>().color = enable1 ? colorButtonEnable : colorButtonDisable;
        goButton2.GetComponent<Image>().color = enable2 ? colorButtonEnable : colorButtonDisable;
        goButton3.GetComponent<Image>().color = enable3 ? colorButtonEnable : colorButtonDisable;

        if (suType != "saodang")
        {
            goText1.GetComponent<Text>().text = "看广告加速" + Util.Time2String(GameHelper.GetAdvertisementSpeedUpTime());
        }
        else
        {
            goText1.GetComponent<Text>().text = "无法使用广告加速扫荡";
        }
        // These labels show the same second counts that Click2 and Click3 pass to OnSpeedUp.
        goText2.GetComponent<Text>().text = "使用" + GameHelper.GetSpeedUpCost((int)(time), true) + "黑市券加速" + Util.Time2String((int)(time + 2) / 2);
        goText3.GetComponent<Text>().text = "使用" + GameHelper.GetSpeedUpCost((int)(time), false) + "黑市券加速" + Util.Time2String((int)((time + 2)));

        goTextTime.GetComponent<Text>().text = Util.Time2String((int)(time));
    }
    /// <summary>
    /// Registers the singleton and runs Update once, so colours and labels are set before the
    /// dialog's first regular Update.
    /// </summary>
    public override void Start()
    {
        base.Start();
        main = this;
        this.Update();
    }
    /// <summary>
    /// The countdown, type and handler are stored before the base Show is called. If that call
    /// returns false, the ad events are not subscribed.
    /// </summary>
    public void Show(int time, string suType, IDialogSpeedUpHandler cb)
    {
        this.suType = suType;
        this.time = time;
        this.cb = cb;
        if (!Show())
        {
            return;
        }

        // The return values are ignored; these calls only query each ad source's readiness when
        // the dialog opens.
        Mintegral.isVideoReadyToPlay(_UnitId);
        Advertisement.IsReady("rewardedVideo");

        // Hide removes these subscriptions only while isShow is true, so closing must go through
        // that override to keep the next Show from adding the handlers a second time.
        MintegralManager.onRewardedVideoLoadSuccessEvent += onRewardedVideoLoadSuccessEvent;
        MintegralManager.onRewardedVideoLoadedEvent += onRewardedVideoLoadedEvent;
        MintegralManager.onRewardedVideoFailedEvent += onRewardedVideoFailedEvent;
        MintegralManager.onRewardedVideoShownFailedEvent += onRewardedVideoShownFailedEvent;
        MintegralManager.onRewardedVideoShownEvent += onRewardedVideoShownEvent;
        MintegralManager.onRewardedVideoClickedEvent += onRewardedVideoClickedEvent;
        MintegralManager.onRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
    }
    public override void Hide()
    {
        if (this.isShow)
        {
            MintegralManager.onRewardedVideoLoadSuccessEvent -= onRewardedVideoLoadSuccessEvent;
            MintegralManager.onRewardedVideoLoadedEvent -= onRewardedVideoLoadedEvent;
            MintegralManager.onRewardedVideoFailedEvent -= onRewardedVideoFailedEvent;
            MintegralManager.onRewardedVideoShownFailedEvent -= onRewardedVideoShownFailedEvent;
            MintegralManager.onRewardedVideoShownEvent -= onRewardedVideoShownEvent;
            MintegralManager.onRewardedVideoClickedEvent -= onRewardedVideoClickedEvent;
            MintegralManager.onRewardedVideoClosedEvent -= onRewardedVideoClosedEvent;
        }
        base.Hide();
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

    /// <summary>
    /// Grants the ad speed-up whatever rewardData holds, then saves and resets the ad state in
    /// GameMain.
    /// </summary>
    void onRewardedVideoClosedEvent(MintegralManager.MTGRewardData rewardData)
    {
        DialogAlert.main.Show("加速成功");
        this.Hide();
        cb.OnSpeedUp(GameHelper.GetAdvertisementSpeedUpTime());
        GameData.Save();
        GameMain.main.advReady = false;
        GameMain.main.timer = -1;
    }


    /// <summary>
    /// Finished and Skipped both grant GetAdvertisementSpeedUpTime and any other result grants
    /// nothing. The save and the reset of advReady and timer happen in every case.
    /// </summary>
    public void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished || result == ShowResult.Skipped)
        {
            DialogAlert.main.Show("加速成功");
            this.Hide();
            cb.OnSpeedUp(GameHelper.GetAdvertisementSpeedUpTime());
        }
        GameData.Save();
        GameMain.main.advReady = false;
        GameMain.main.timer = -1;
    }

}

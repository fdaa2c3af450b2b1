// Stand-in for the Mintegral ads SDK (Mintegral, MintegralManager). An ad service is not rebuilt:
// no rewarded video is ever ready, unless a test's own call to MakeReady makes one; showing it
// then shows and closes it at once.
using System;

public static class Mintegral {
    static string readyUnit;

    public static void initMTGSDK(string appId, string appKey) { }
    public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { }
    public static void requestRewardedVideo(string adUnitId) { }
    public static bool isVideoReadyToPlay(string adUnitId) { return readyUnit == adUnitId; }
    public static void showRewardedVideo(string adUnitId, string rewardId, string userId) {
        if (!isVideoReadyToPlay(adUnitId)) {
            MintegralManager.onRewardedVideoShownFailedEvent?.Invoke(adUnitId);
            return;
        }
        readyUnit = null;
        MintegralManager.onRewardedVideoShownEvent?.Invoke();
        MintegralManager.onRewardedVideoClosedEvent?.Invoke(new MintegralManager.MTGRewardData());
    }

    /// <summary>For tests only: one rewarded video of that unit becomes ready.</summary>
    public static void MakeReady(string adUnitId) { readyUnit = adUnitId; }
}

public class MintegralManager {
    public class MTGRewardData { }

    public static Action<string> onRewardedVideoLoadSuccessEvent;
    public static Action<string> onRewardedVideoLoadedEvent;
    public static Action<string> onRewardedVideoFailedEvent;
    public static Action<string> onRewardedVideoShownFailedEvent;
    public static Action onRewardedVideoShownEvent;
    public static Action<string> onRewardedVideoClickedEvent;
    public static Action<MTGRewardData> onRewardedVideoClosedEvent;
}

// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements). An ad service is not rebuilt: no ad
// is ever ready, unless a test's own call to MakeReady makes one, and Show then ends it with the
// result that call gave.
using System;

namespace UnityEngine.Advertisements {

    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        static string readyPlacement;
        static ShowResult readyResult;

        public static void Initialize(string gameId, bool testMode) { }
        public static bool IsReady(string placementId) { return readyPlacement == placementId; }
        public static void Show(string placementId, ShowOptions options) {
            if (!IsReady(placementId)) return;
            readyPlacement = null;
            options?.resultCallback?.Invoke(readyResult);
        }

        /// <summary>For tests only: one ad of that placement becomes ready and will end with the result.</summary>
        public static void MakeReady(string placementId, ShowResult result) {
            readyPlacement = placementId;
            readyResult = result;
        }
    }
}

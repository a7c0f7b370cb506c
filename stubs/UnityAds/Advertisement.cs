// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): initialises at once, has every
// placement ready, and "shows" an ad by finishing it on the next frame with StandInAds.NextResult
// (Finished unless a test sets another). What was shown is kept in StandInAds.Shown.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode) { isInitialized = true; }

        public static bool IsReady() { return IsReady(null); }

        public static bool IsReady(string placementId) { return isInitialized && !isShowing; }

        public static void Show() { Show(null, null); }

        public static void Show(string placementId, ShowOptions options = null)
        {
            if (!IsReady(placementId)) return;
            isShowing = true;
            StandInAds.Shown.Add(placementId ?? "video");
            ShowResult result = StandInAds.NextResult;
            Player.Later(() =>
            {
                isShowing = false;
                if (options != null && options.resultCallback != null) options.resultCallback(result);
            });
        }
    }

    public static class StandInAds
    {
        public static readonly List<string> Shown = new List<string>();
        public static ShowResult NextResult = ShowResult.Finished;
    }
}

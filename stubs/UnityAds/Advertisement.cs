// Stand-in for the Unity Ads service: it prints the ad it shows and reports the result when the
// placeholder ad's length (3 s of unscaled time) has passed. Ready and Finished unless the host or
// a test says otherwise.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        public const float PlaceholderLength = 3;
        public static bool SimulatedReady = true;
        public static ShowResult SimulatedResult = ShowResult.Finished;
        public static bool isShowing { get; private set; }

        internal static void ResetService() { SimulatedReady = true; SimulatedResult = ShowResult.Finished; isShowing = false; }

        public static bool IsReady(string placementId = null) { return SimulatedReady && !isShowing; }

        public static void Show(string placementId, ShowOptions options)
        {
            isShowing = true;
            Host.Print("ad shown: " + (placementId ?? "(default placement)"));
            Host.After(PlaceholderLength, () =>
            {
                isShowing = false;
                Host.Print("ad result: " + SimulatedResult);
                options?.resultCallback?.Invoke(SimulatedResult);
            });
        }
    }
}

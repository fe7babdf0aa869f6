// Stand-in for Unity Ads' UnityEngine.Advertisements (not the SDK): nothing is ever loaded. It is
// supported and initialized after Initialize, but no placement is ever ready; a Show answers Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public enum DebugLevel { None = 0, Error = 1, Warning = 2, Info = 4, Debug = 8 }

        public static DebugLevel debugLevel { get; set; }
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get { return false; } }

        public static void Initialize(string gameId, bool testMode) { isInitialized = true; }

        public static bool IsReady(string placementId) { return false; }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
        }
    }
}

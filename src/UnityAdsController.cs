/*
 * Initializes Unity Ads with the Android game id on start, and again before each show. When a
 * global event asks, it plays the "video" placement. A non-zero "ads_disable" in PlayerPrefs skips
 * the ad. A ready or unready placement is logged to MainSettings.GA as a true or false show, and
 * for a ready one the outcome arrives later in HandleShowResult.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using ru.galnenex.narde;

/// <summary>
/// Shows a Unity Ads video on "on_show_unity_interstitial". It always answers with
/// end_interstitial_showed or end_interstitial_not_loaded.
/// </summary>
public class UnityAdsController : AssignerBase, IAssigner
{
    /// <summary>
    /// This flag is passed to Advertisement.Initialize as the test-mode setting.
    /// </summary>
    public bool enableTestMode = false;

	/// <summary>
	/// The placement id used for both the readiness check and the show.
	/// </summary>
	private string zoneId = "video";


    private string iosGameId = "YOUR_IOS_GAME_ID";
    private string androidGameId = "YOUR_ANDROID_GAME_ID";

    public override void _Start()
    {
        Advertisement.debugLevel = Advertisement.DebugLevel.Info;
        Initialize();
    }

    private void Initialize()
    {
        string gameId = null;

        // gameId is always the Android id; iosGameId is not read here.
        gameId = androidGameId;

        // Once the SDK reports that it is initialized, calling Initialize again does nothing.
        if (!Advertisement.isInitialized)
        {
            // Make sure we have a valid game ID.
            if (string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("Failed to initialize Unity Ads. Game ID is null or empty.");
            }
            // A quick check to make sure Unity Ads is supported on this
            // Platform.
            else if (!Advertisement.isSupported)
            {
                Debug.LogWarning("Unable to initialize Unity Ads. Platform not supported.");
            }
            // Make sure Unity Ads has not already been initialized.
            else if (Advertisement.isInitialized)
            {
                Debug.Log("Unity Ads is already initialized.");
            }
            else
            {
                Debug.Log(string.Format("Initialize Unity Ads using Game ID {0} with Test Mode {1}.", gameId,
                    enableTestMode ? "enabled" : "disabled"));

                Advertisement.Initialize(gameId, enableTestMode);
            }
        }
    }

    protected override void HandleOnGlobalEvent(object sender, ru.galnenex.logic.LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_show_unity_interstitial":
                ShowInterstitial();
                break;
        }
    }

    private void ShowInterstitial()
    {
        Initialize();

        // A missing key defaults to 0, so ads are on unless "ads_disable" has been set to a
        // non-zero value.
        if (PlayerPrefs.GetInt("ads_disable", 0) == 0)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;

            Debug.Log("Advertisement.IsReady: " + Advertisement.IsReady(zoneId));
            Debug.Log("Advertisement.isInitialized: " + Advertisement.isInitialized);
            Debug.Log("Advertisement.isShowing: " + Advertisement.isShowing);
            Debug.Log("Advertisement.isSupported: " + Advertisement.isSupported);

            // An unready placement is answered at once with "end_interstitial_not_loaded" rather
            // than through the callback.
            if (Advertisement.IsReady(zoneId))
            {
                MainSettings.GA.LogEvent(new EventHitBuilder()
                    .SetEventCategory("Ads")
                    .SetEventAction("Showing interstitial true")
                    .SetEventLabel("Unity"));

                // The outcome is reported asynchronously through options.resultCallback.
                Advertisement.Show(zoneId, options);
            }
            else
            {
                MainSettings.GA.LogEvent(new EventHitBuilder()
                    .SetEventCategory("Ads")
                    .SetEventAction("Showing interstitial false")
                    .SetEventLabel("Unity"));

                SendActiveLogic("end_interstitial_not_loaded");
            }
        }
        else
        {
            SendActiveLogic("end_interstitial_not_loaded");
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        // Finished and Skipped both report "end_interstitial_showed"; only Failed reports
        // "end_interstitial_not_loaded".
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Video completed.");
                SendActiveLogic("end_interstitial_showed");
                break;
            case ShowResult.Skipped:
                Debug.Log("Video was skipped.");
                SendActiveLogic("end_interstitial_showed");
                break;
            case ShowResult.Failed:
                Debug.Log("Video failed to show.");
                SendActiveLogic("end_interstitial_not_loaded");
                break;
        }
    }
}

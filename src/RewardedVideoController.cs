/*
 * Bridges global logic events to Unity Ads rewarded video. on_get_adcolony_state is answered with
 * end_get_adcolony_state, carrying whether the rewardedVideo placement is ready, and
 * on_show_adcolony plays that placement. Initialize, run from _Start, builds the show options once
 * with the escaped AfApi.UUID as gamerSid.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using ru.galnenex.narde;
using ru.galnenex.logic;

public class RewardedVideoController : AssignerBase, IAssigner
{
    private string app_id = string.Empty;
    private string zone_id = string.Empty;
    private string zoneId = "rewardedVideo";
    private int currency;
    private ShowOptions opt;

    public override void _Start()
    {
        app_id = "YOUR_APP_ID";
        zone_id = "YOUR_ZONE_ID";

        Initialize();
    }

    private void isIncentivizedAdRdy(bool ready)
    {
        // The readiness flag is forwarded unchanged, true or false.
        Debug.Log("isIncentivizedAdRdy: " + ready);
        if (ready)
        {
            SendActiveLogic("end_get_adcolony_state", true);
        }
        else
        {
            SendActiveLogic("end_get_adcolony_state", false);
        }

    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_show_adcolony":
                PlayIncentivized();
                break;
            case "on_get_adcolony_state":
                isIncentivizedAdRdy(Advertisement.IsReady(zoneId));
                break;
        }
    }

    #region AdColony Controler

    public void Initialize()
    {
        opt = new ShowOptions()
        {
            gamerSid = Uri.EscapeDataString(AfApi.UUID)
        };
    }

    public void PlayIncentivized()
    {
        if (Advertisement.IsReady(zoneId))
        {
            Debug.Log("Play AdColony V4VC Ad");
            Advertisement.Show(zoneId, opt);
        }
        else
        {
            // When the ad is not ready, the same false state is reported that a readiness query
            // would send.
            SendActiveLogic("end_get_adcolony_state", false);
            Debug.Log("V4VC Ad Not Available");
        }
    }
    #endregion
}

/*
 * Manages one interstitial ad in response to global logic events: "on_load_interstitial" recreates
 * the ad and requests it, and "on_show_interstitial" shows it if it has loaded or else falls back
 * by sending "on_show_unity_interstitial". The ad object is shared state that InitAd creates and
 * DeInitAd tears down, so a load event must come before a show can succeed. A failed load is
 * retried after a 30-second pause. Closing the ad destroys it, logs an analytics event and
 * notifies the active logic with "end_interstitial_showed".
 */
using System;
using UnityEngine;
using ru.galnenex.data;
using ru.galnenex.logic;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class AdMobController : AssignerBase, IAssigner
{
	InterstitialAd interstitial;
	/// <summary>
	/// Set by Load when the request carries a gender, a birthdate or keywords; it picks the
	/// analytics action text when the ad closes or a show fails.
	/// </summary>
	bool isTarget;
	bool pauseBeforeLoadRunning;
	int loadCtr = 3;
	static Dictionary<string, int> ua;
	string idInterstitial = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

	public override void _Start()
	{
		base._Start();
	}

	void InitAd()
	{
		// Any previous ad is released first, so its handlers are unsubscribed and it cannot keep
		// raising events into this controller.
		DeInitAd();

		interstitial = new InterstitialAd(idInterstitial);
		interstitial.OnAdClosed += HandleAdClosed;
		interstitial.OnAdFailedToLoad += HandleAdFailedToLoad;
	}

	void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
	{
		MonoBehaviour.print("Interstitial event: AdFailedToLoad: " + e.Message);
		StartCoroutine(PauseBeforeLoad());
	}

	IEnumerator PauseBeforeLoad()
	{
		// The guard keeps at most one pending retry, so several failures within the same 30
		// seconds trigger only one reload.
		if (!pauseBeforeLoadRunning)
		{
			pauseBeforeLoadRunning = true;
			yield return new WaitForSeconds(30f);
			Load();
			pauseBeforeLoadRunning = false;
		}
	}

	void HandleAdClosed(object sender, System.EventArgs e)
	{
		// The ad is destroyed after every close, so another "on_load_interstitial" is needed
		// before the next show can succeed.
		DeInitAd();
		MainSettings.GA.LogEvent(new EventHitBuilder()
		  .SetEventCategory("Ads")
		  .SetEventAction(isTarget ? "Showing target interstitial true" : "Showing interstitial true")
		  .SetEventLabel("AdMob"));
		SendActiveLogic("end_interstitial_showed", null);
	}

	void DeInitAd()
	{
		if(interstitial != null)
		{
			interstitial.OnAdClosed -= HandleAdClosed;
			interstitial.OnAdFailedToLoad -= HandleAdFailedToLoad;
			interstitial.Destroy();
			interstitial = null;
		}
	}

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
	{
		switch (args.EventName)
		{
			case "on_load_interstitial":
				InitAd();
				Load();
				break;
			case "on_show_interstitial":
				Show();
				break;
		}
	}

	void Load()
	{
		// Any exception while building or sending the request is only logged, which leaves the ad
		// unloaded without telling callers.
		try
		{

			loadCtr++;
			if (!interstitial.IsLoaded())
			{
				var request = new AdRequest.Builder();
				// Only a positive gender value is sent, cast directly to the SDK Gender enum.
				if (StaticHelpers.User.Gender > 0)
				{
					request.SetGender((Gender)StaticHelpers.User.Gender);
				}
				// DateTime.MinValue is treated as "no birthdate given".
				if (StaticHelpers.User.Birthdate > DateTime.MinValue)
				{
					request.SetBirthday(StaticHelpers.User.Birthdate);
				}

				// Interests is comma-separated and empty entries are dropped. For example, "a,,b"
				// gives the keywords "a" and "b".
				string[] items = StaticHelpers.User.Interests.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				print(items.Length);
				foreach (string keyword in items)
				{
					request.AddKeyword(keyword);
				}

				isTarget = StaticHelpers.User.Gender > 0 || StaticHelpers.User.Birthdate > DateTime.MinValue || items.Length > 0;

				// Load the interstitial with the request.
				interstitial.LoadAd(request.Build());
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	void Show()
	{
		try
		{
			loadCtr = 3;
			Debug.LogError("interstitial.IsLoaded: " + (interstitial != null && interstitial.IsLoaded()));
			if (interstitial != null && interstitial.IsLoaded())
			{
				interstitial.Show();
			}
			else
			{
				// With no ad ready, the ad is released and the show is handed to another ad
				// provider through the event below.
				DeInitAd();
				MainSettings.GA.LogEvent(new EventHitBuilder()
					  .SetEventCategory("Ads")
					  .SetEventAction(isTarget ? "Showing target interstitial false" : "Showing interstitial false")
					  .SetEventLabel("AdMob"));
				SendEvent(new LogicEventArgs("on_show_unity_interstitial"));

			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

}

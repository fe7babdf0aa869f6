/*
 * Shows a flashing bad-signal indicator with sound when Show is called, unless the "game"
 * controller state is active or the component is kicked. While the indicator is shown, Update
 * toggles the flash image every FlashInterval seconds. After the component has been kicked for 7
 * seconds, Update clears the flag and calls Show. The "on_offline_ui_mode" event hides the
 * indicator when offline mode is switched on.
 */
using ru.galnenex.data;
using ru.galnenex.logic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BadConnectionScript : AssignerBase, IAssigner {
	public float FlashInterval = 1f;
	public GameObject BadSignalObject;
	public Image FlashImage;
	public AudioSource Audio;

	bool isFlashing = false;
	float flashTimer = 0f;

	bool isOffline = false;

	bool isShow = false;

	bool kicked;
	float kickedTimer = 0;
	static Dictionary<string, int> ub;
	public bool Kicked {
		get {
			return kicked;
		}
		set {
			kicked = value;
			// Clearing the flag resets the timer, so the next kick again waits a full 7 seconds.
			if(!kicked)
			{
				kickedTimer = 0;
			}
		}
	}

	public override void _Start()
	{
		Hide();
	}

	public void Show()
	{
		if (!Controller.Active.Equals(Controller["game"]) && !Kicked)
		{

			this.isShow = true;
			isFlashing = true;
			// The timer starts full, so the first toggle comes one interval after showing.
			flashTimer = FlashInterval;
			FlashImage.enabled = true;
			BadSignalObject.SetActive(true);
			Audio.Play();
		}
	}

	public void Hide()
	{
		this.isShow = false;
		isFlashing = false;
		BadSignalObject.SetActive(false);
	}

	void Update() {
		if(isFlashing && isShow)
		{
			flashTimer -= Time.deltaTime;
			if(flashTimer <= 0)
			{
				flashTimer = FlashInterval;
				FlashImage.enabled = !FlashImage.enabled;
			}
		}

		if(Kicked)
		{
			kickedTimer += Time.deltaTime;
			if(kickedTimer >= 7f)
			{
				Kicked = false;
				Show();
			}

		}
	}

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
	{
		switch (args.EventName)
		{
			case "on_offline_ui_mode":
				// Args[0] must hold a bool, or the cast throws.
				isOffline = (bool)args.Args[0];
				if (isOffline)
				{
					Hide();
				}
				break;
		}
	}
}

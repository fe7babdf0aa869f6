/*
 * Keeps four player settings in PlayerPrefs under audio, help, move and side, each shown by a
 * slider and a localized label. _Start loads the stored values into the sliders and labels. Each
 * switch method flips one stored value, saves it and redraws its slider and label from the new
 * value. Settings events from the logic show or hide the panel, and other events go to the base
 * class.
 */
using UnityEngine;
using UnityEngine.UI;
using ru.galnenex.logic;

public class SettingsController : UIComponent {
	public SliderComponent SoundSlider;
	public SliderComponent HintsSlider;
	public SliderComponent MoveSlider;
	public SliderComponent ColorSlider;
	public Text SoundText;
	public Text HintsText;
	public Text MoveText;
	public Text ColorText;

	public override void _Start ()
	{
		base._Start ();

		//method to check if volume is on or off
		AudioListener.volume = PlayerPrefs.GetInt ("audio", 1);
		// When a key is absent, the defaults are sound on, hints on, full move and white side. The
		// stored audio int became the volume as is, so 1 is full volume and 0 is mute.
		SoundSlider.SetOn (AudioListener.volume == 1);
		if (AudioListener.volume == 1) {
			SoundText.text = TextManager.GetString ("Sound On");
		} else {
			SoundText.text = TextManager.GetString ("Sound Off");
		}
		//method to check if help is on or off
		bool hints = PlayerPrefs.GetInt ("help", 1) == 1;
		HintsSlider.SetOn (hints);
		if (hints) {
			HintsText.text = TextManager.GetString ("Hints On");
		} else {
			HintsText.text = TextManager.GetString ("Hints Off");
		}
		//method to check which move is on (1 := fast)
		bool fastMove = PlayerPrefs.GetInt ("move", 0) == 1;
		// Here only the label and slider show the stored move mode. StaticHelpers.FastMove is
		// assigned in MoveSwitch.
		MoveSlider.SetOn (fastMove);
		if (fastMove) {
			MoveText.text = TextManager.GetString ("Fast move");
		} else {
			MoveText.text = TextManager.GetString ("Full move");
		}
		//method to check which color to use (0 := white)
		bool white = PlayerPrefs.GetInt ("side", 0) == 0; 
		// For this slider, on means white, which is the stored value 0. For the other three
		// sliders, on matches the stored value 1.
		ColorSlider.SetOn (white);
		if (white) {
			ColorText.text = TextManager.GetString ("White");
		} else {
			ColorText.text = TextManager.GetString ("Black");
		}
	}

	//switcher for sound
	public void VolumeSwitch()
	{
		// The first call after startup only sets the slider's Inited flag and returns, so one call
		// is absorbed without toggling. The other three switch methods follow the same pattern.
		if (!SoundSlider.Inited) {
			SoundSlider.Inited = true;
			return;
		}

		// The flip uses the stored value, not the current volume. A stored 1 gives volume 0 and
		// saves 0, and any other stored value gives volume 1 and saves 1.
		float volume = PlayerPrefs.GetInt ("audio", 1);
		AudioListener.volume = volume == 1 ? 0 : 1;
		PlayerPrefs.SetInt ("audio", (int)AudioListener.volume);
		PlayerPrefs.Save();
		SoundSlider.SetOn (AudioListener.volume == 1);
		if (AudioListener.volume == 1) {
			SoundText.text = TextManager.GetString ("Sound On");
		} else {
			SoundText.text = TextManager.GetString ("Sound Off");
		}
	}
	//switcher for hints
	public void HintsSwitch()
	{
		if (!HintsSlider.Inited) {
			HintsSlider.Inited = true;
			return;
		}

		float help = PlayerPrefs.GetInt ("help", 1);
		PlayerPrefs.SetInt ("help", help == 1 ? 0 : 1);
		PlayerPrefs.Save();
		if (PlayerPrefs.GetInt ("help", 1) == 1) {
			HintsSlider.SetOn (true);
			HintsText.text = TextManager.GetString ("Hints On");
		} else {
			HintsSlider.SetOn (false);
			HintsText.text = TextManager.GetString ("Hints Off");
		}
	}
	//switcher for move
	public void MoveSwitch()
	{
		if (!MoveSlider.Inited) {
			MoveSlider.Inited = true;
			return;
		}

		int move = PlayerPrefs.GetInt ("move", 0);
		PlayerPrefs.SetInt ("move", move == 1 ? 0 : 1);
		PlayerPrefs.Save();
		if (PlayerPrefs.GetInt ("move", 0) == 1) {
			StaticHelpers.FastMove = true;
			MoveText.text = TextManager.GetString ("Fast move");
		} else {
			StaticHelpers.FastMove = false;
			MoveText.text = TextManager.GetString ("Full move");
		}
		MoveSlider.SetOn (StaticHelpers.FastMove);
	}
	//method to keep played color
	public void ColorSwitch()
	{
		if (!ColorSlider.Inited) {
			ColorSlider.Inited = true;
			return;
		}

		int side = PlayerPrefs.GetInt ("side", 0);
		PlayerPrefs.SetInt ("side", side == 1 ? 0 : 1);
		PlayerPrefs.Save();
		if (PlayerPrefs.GetInt ("side", 0) == 0) {
			ColorSlider.SetOn (true);
			ColorText.text = TextManager.GetString ("White");
		} else {
			ColorSlider.SetOn (false);
			ColorText.text = TextManager.GetString ("Black");
		}
	}

	override protected void HandleOnGlobalEvent (object sender, LogicEventArgs args)
	{
		switch (args.EventName) {
		case "on_show_settings":
			Show ();
			break;
		case "on_close_menus":
		case "on_hide_settings":
			Hide ();
			break;
		default:
			base.HandleOnGlobalEvent (sender, args);
			break;
		}
	}
}

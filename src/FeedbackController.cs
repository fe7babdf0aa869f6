/*
 * Runs a feedback form. It mirrors the typed text into a display label and, when the send button
 * is clicked, sends that text as an end_feedback_message logic message, then clears both the
 * stored text and the input field. Show and hide events, plus on_close_menus, open and close the
 * panel, and all other events go to the base handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackController : UIComponent
{
	public Text SendFeedbackBtnText;
	public Text BackBtnText;
	public Text PlaceholderText;
	public Text FeedbackText;
	public Text TitleText;
	public Text SecondTextText;
	public InputField InputFieldText;
	public Button SendFeedbackBtn;

	/// <summary>
	/// Holds the last text from OnTextChanged; the send listener reads it at click time.
	/// </summary>
	string feedback;

	public override void _Start ()
	{
		SendFeedbackBtn.onClick.AddListener(() => {
			// Sent before the clearing below, so the message carries the text typed so far.
			SendActiveLogic("end_feedback_message", new string[] { feedback });
			SetText(string.Empty);
			InputFieldText.text = string.Empty;
		});
		base._Start ();
	}

	public void OnTextChanged(string text)
	{
		SetText(text);
	}

	private void SetText(string text) {
		feedback = text;
		FeedbackText.text = feedback;
	}

	protected override void InitText()
	{
		SendFeedbackBtnText.text = TextManager.GetString("SEND");
		BackBtnText.text = TextManager.GetString("BACK");
		PlaceholderText.text = TextManager.GetString("Type message here...");
		TitleText.text = TextManager.GetString("FEEDBACK");
		SecondTextText.text = TextManager.GetString("TELL US ABOUT YOUR PROBLEM##SO WE CAN MAKE OUR GAME BETTER");
	}

	protected override void HandleOnGlobalEvent(object sender, ru.galnenex.logic.LogicEventArgs args)
	{
		switch (args.EventName)
		{
		case "on_show_fdb":
			Show();
			break;
		case "on_close_menus":
		case "on_hide_fdb":
			Hide();
			break;
		default:
			base.HandleOnGlobalEvent(sender, args);
			break;
		}
	}
}

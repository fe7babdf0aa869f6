/*
 * Shows connection status for online play: a spinning status bar while a check runs, an online
 * button dimmed and made non-interactive until a positive status arrives, and a dismissable info
 * message. CheckStatus starts the spinner, and SetStatus stops it. The message panel is hidden by
 * disabling it and moving it to y = 1000, and shown by moving it back to the y recorded in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineMsgView : MonoBehaviour
{
	public Button onlineBtn;
	public Image icon;
	public Text textBtn;
	public Image statusBar;
	public float rotateSpeed = 500f;
	public Image infoMsgBack;
	public Text infoMsg;

	private bool isStatusBarActive;
	private Vector3 startPosition;

	void Start () 
	{
		if (statusBar)
			statusBar.enabled = true;
		SetActiveBtn (false);

		// Read before HideMsg moves the panel, so it records the visible position.
		startPosition = (infoMsgBack).transform.position;
		HideMsg ();
	}

	public void CheckStatus()
	{
		isStatusBarActive = true;
		if (statusBar)
			statusBar.enabled = true;
		SetActiveBtn (false);
		HideMsg ();

	}

	public void SetStatus(bool status)
	{
		isStatusBarActive = false;
		statusBar.enabled = false;
		if (status)
		{
			SetActiveBtn(true);
		}
	}

	public void ShowInfoMsg(string msg)
	{
		if (infoMsg)
		{
			infoMsg.text = msg;
			infoMsg.enabled = true;
		}

		if (infoMsgBack)
		{
			infoMsgBack.enabled = true;
			(infoMsgBack).transform.position = new Vector3((infoMsgBack).transform.position.x,startPosition.y,(infoMsgBack).transform.position.z);
		}
	}

	/// <summary>
	/// Inactive is drawn at half alpha (0.5), active at full alpha (1).
	/// </summary>
	private void SetActiveBtn(bool isActive)
	{
		if (isActive == false)
		{
			onlineBtn.interactable = false;
			icon.color = new Color(icon.color.r,icon.color.g,icon.color.b,0.5f);
			textBtn.color = new Color(icon.color.r,icon.color.g,icon.color.b,0.5f);
		}
		else
		{
			onlineBtn.interactable = true;
			icon.color = new Color(icon.color.r,icon.color.g,icon.color.b,1f);
			textBtn.color = new Color(icon.color.r,icon.color.g,icon.color.b,1f);
		}
	}

	void Update () 
	{
		if (isStatusBarActive)
		{
			// Spins at rotateSpeed degrees per second, 500 by default.
			statusBar.transform.Rotate (Vector3.back,rotateSpeed * Time.deltaTime);
		}
	}

	public void HideMsg()
	{
		if (infoMsg)
		{
			infoMsg.enabled = false;
		}
		
		if (infoMsgBack)
		{
			infoMsgBack.enabled = false;
			(infoMsgBack).transform.position = new Vector3((infoMsgBack).transform.position.x,1000f,(infoMsgBack).transform.position.z);
		}
	}

	public void OnBtnClick(string nameBtn)
	{
		switch (nameBtn)
		{
		case "mainBg":
		case "msgBg":
			HideMsg();
			break;
		}
	}
}

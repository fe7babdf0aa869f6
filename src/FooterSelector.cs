/*
 * Switches one footer tab between a highlighted look (light cyan text and icon, with the selector
 * marker shown) and a dimmed one (lavender, with the marker hidden).
 */
using UnityEngine;
using UnityEngine.UI;

public class FooterSelector : MonoBehaviour {
	public Text Text;
	public Image Icon;
	public GameObject Selector;

	Color32 showcolor = new Color32(200, 255, 255, 255);
	Color32 hidecolor = new Color32(183, 176, 245, 255);

	public void Show()
	{
		Text.color = showcolor;
		Icon.color = showcolor;
		Selector.SetActive(true);
	}

	public void Hide()
	{
		Text.color = hidecolor;
		Icon.color = hidecolor;
		Selector.SetActive(false);
	}
}

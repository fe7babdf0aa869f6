/*
 * Fills one daily-bonus row: the localized day label counted from one, so day 0 shows as "Day 1",
 * and the reward followed by the localized word for coins.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusElementView : MonoBehaviour
{
	public Text Day;
	public Image Collected;
	public Text Reward;
	public GameObject Marked;

	public void Init (int day, int reward)
	{
		Day.text = TextManager.GetString ("Day") + " " + (day + 1);
		Reward.text = reward + " " + TextManager.GetString ("coins");
	}
}

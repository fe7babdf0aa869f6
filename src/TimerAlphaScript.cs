/*
 * Counts down a turn timer each frame and shows it as a radial fill plus an m:ss label. Once the
 * main seconds run out, the timer turns red and draws down the overtime pool kept in
 * StaticHelpers. StartAlphaTimer arms and shows the timer, and PauseAlphaTimer freezes it without
 * hiding it. StopAlphaTimer hides it, and UpdatePassedTime overwrites the seconds left.
 */
using UnityEngine;
using UnityEngine.UI;



public class TimerAlphaScript : MonoBehaviour
{

    public Image Timer;
    public Image TimerBorder;
    public Text TimerText;

    Color Green = new Color(17f / 255f, 255f / 255f, 17f / 255f);
    Color Red = new Color(245f / 255f, 25f / 255f, 35f / 255f);

    float seconds;
    float maxSeconds;
    float overtimeSeconds;

    bool start;
    bool overtime;

    bool isPause;

    // Update is called once per frame
	void Update () {
        
        
            // All three must hold; a game end freezes the display where it is without hiding it.
            if (start && !isPause && !StaticHelpers.EndGame)
            {
                seconds -= Time.deltaTime;
                if (seconds > 0)
                {
                    Timer.fillAmount = seconds / maxSeconds;
                    // D2 pads the seconds, so 65.7 seconds shows as "1:05".
                    TimerText.text = string.Format("{0}:{1}", (int)(seconds / 60f), ((int)(seconds % 60)).ToString("D2"));
                }
                else
                {
                    Timer.color = Red;
                    // Overtime lives in StaticHelpers and StartAlphaTimer never resets it, so it
                    // carries across turns.
                    StaticHelpers.OvertimeGameCurrentTimer -= Time.deltaTime;
                    Timer.fillAmount = (StaticHelpers.OvertimeGameCurrentTimer / (StaticHelpers.OvertimeGameTimer));
                    TimerText.text = string.Format("{0}:{1}", (int)(StaticHelpers.OvertimeGameCurrentTimer / 60f), ((int)(StaticHelpers.OvertimeGameCurrentTimer % 60)).ToString("D2"));
                    // Once overtime reaches zero the countdown stops until StartAlphaTimer is
                    // called again, and the red colour stays until then.
                    start = StaticHelpers.OvertimeGameCurrentTimer > 0;
                }
            }
	}

    public void StartAlphaTimer(float maxSec)
    {
        maxSeconds = maxSec;
        seconds = maxSec;
        start = true;
        isPause = false;
        Timer.color = Green;
        Timer.enabled = true;
        TimerBorder.enabled = true;
        TimerText.enabled = true;
    }

    public void PauseAlphaTimer(bool p)
    {

        Debug.Log("timer paused " + p);

        isPause = p;
    }

    public void StopAlphaTimer()
    {
        start = false;
        Timer.fillAmount = 1f;
        Timer.enabled = false;
        TimerBorder.enabled = false;
        TimerText.enabled = false;

    }


    /// <summary>
    /// Only the remaining seconds change, so the fill is measured against the maxSeconds last given
    /// to StartAlphaTimer.
    /// </summary>
    public void UpdatePassedTime(float seconds)
    {
        this.seconds = seconds;
    }
}

/*
 * Counts down the tournament clock stored in StaticHelpers while the timer is shown, tinting the
 * image from green toward red and writing m:ss. A frame counter runs whether or not the clock is
 * running, and every 251st frame it puts the Photon ping into the label instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentTimerScript : MonoBehaviour {

    public Text TimerText;
    public Image TimerImage;





    Color Green = new Color(17f / 255f, 255f / 255f, 17f / 255f);
    Color Red = new Color(245f / 255f, 25f / 255f, 35f / 255f);


    bool start;

    int f = 0;

    void Update()
    {

        if (start)
        {
            StaticHelpers.TournamentCurrentTimer -= Time.deltaTime;
            
            // The fraction of time used, for example 150 of 600 seconds left gives 0.75, which is
            // mostly red.
            float fill = 1f - (StaticHelpers.TournamentCurrentTimer / StaticHelpers.TournamentTimer);

            TimerImage.color = Color.Lerp(Green, Red, fill);
            TimerText.text = string.Format("{0}:{1}", (int)(StaticHelpers.TournamentCurrentTimer / 60f), ((int)(StaticHelpers.TournamentCurrentTimer % 60)).ToString("D2"));
            start = StaticHelpers.TournamentCurrentTimer > 0;
        }

        f++;

        if (f > 250)
        {
            f = 0;
            // On a running clock the next frame writes the time back over this.
            TimerText.text = PhotonNetwork.GetPing().ToString();    
        }
    }



    public void Show(bool enabled)
    {
        start = enabled;
        TimerImage.enabled = enabled;
        TimerText.enabled = enabled;
        

    }

}

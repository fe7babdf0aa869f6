/*
 * Shows game UI by enabling the GameUI canvas and hides it by disabling every cached canvas.
 */
using UnityEngine;

public class GameUIComponent : MonoBehaviour {

    public TimerAlphaScript MyTimer;
    public TimerAlphaScript OppTimer;
    public TournamentTimerScript TournamentTimer;

    public Canvas GameUI;
    public Canvas[] Canvases;

    void Start () {
	
	}

	void Update () {
	
	}

    public void Show()
    {
        GetAllCanvases();
        GameUI.enabled = true;
    }

    public void Hide()
    {
        EnableCanvases(false);
    }

    private void GetAllCanvases()
    {
        // Fills the cache once; a non-empty assigned array is kept, and canvases on inactive
        // objects are skipped by GetComponentsInChildren.
        if(Canvases.Length == 0)
        {
            Canvases = GetComponentsInChildren<Canvas>();
        }
    }

    private void EnableCanvases(bool enabled)
    {
        GetAllCanvases();
        foreach(Canvas c in Canvases)
        {
            c.enabled = enabled;
        }
    }
}

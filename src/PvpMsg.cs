/*
 * Drives a PvP status indicator made of a spinning status bar, an icon, and an info message with
 * its background. Start and CheckStatus show the bar and icon and hide the message. Only
 * CheckStatus also sets the flag that makes Update spin the bar each frame. SetStatus clears that
 * flag and hides the bar, and ShowInfoMsg sets and reveals the message text.
 */
using UnityEngine;

public class PvpMsg : MonoBehaviour {

    public SpriteRenderer statusBar ;
    public SpriteRenderer icon ;
    public SpriteRenderer infoMsgBack;
    public TextMesh infoMsg ;

    public float rotateSpeed = 500f ;
    private bool isStatusBarActive = false ;

    void Start() {
        if (statusBar)
            statusBar.GetComponent<Renderer> ().enabled = true ;

        if (icon)
            icon.GetComponent<Renderer> ().enabled = true ;

        if (infoMsg)
            infoMsg.GetComponent<Renderer>().enabled = false;


        if (infoMsgBack) {
            infoMsgBack.GetComponent<Renderer>().enabled = false;
            // Local y is set to the main camera's orthographic size, which is half the view height
            // in world units; Camera.main must exist when Start runs.
            infoMsgBack.transform.localPosition = new Vector3(0.0f, Camera.main.GetComponent<Camera>().orthographicSize, -1.0f);
        }

    }

    public void CheckStatus( ) {
        isStatusBarActive = true ;

        if (statusBar)
            statusBar.GetComponent<Renderer> ().enabled = true ;

        if (icon)
            icon.GetComponent<Renderer> ().enabled = true ;

        if (infoMsg) {
            infoMsg.GetComponent<Renderer>().enabled = false;
        }

        if (infoMsgBack) {
            infoMsgBack.GetComponent<Renderer>().enabled = false;
        }

    }

    public void  SetStatus( bool status ) {
        isStatusBarActive = false ;
        // Clearing isStatusBarActive stops Update from rotating the bar; the icon is hidden only
        // when status is true, otherwise it keeps its current visibility.
        statusBar.GetComponent<Renderer> ().enabled = false ;
        if ( status ) {
            icon.GetComponent<Renderer> ().enabled = false ;
        }
    }
    
    /// <summary>
    /// Show info-message and background
    /// </summary>
    public void ShowInfoMsg(string msg) {
        if (infoMsg) {
            infoMsg.text = msg;

            infoMsg.GetComponent<Renderer>().enabled = true;
        }

        if (infoMsgBack) {
            infoMsgBack.GetComponent<Renderer>().enabled = true;
        }

    }

	void Update () {
        if ( isStatusBarActive ) {
            // The angle is scaled by frame time, so the default 500 turns the bar 500 degrees per
            // second, about 8.3 degrees per frame at 60 fps.
            statusBar.transform.Rotate (Vector3.back, rotateSpeed * Time.deltaTime);
        }
	}

}

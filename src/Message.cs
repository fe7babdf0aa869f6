/*
 * Drives a popup message: SetText fills its text, Show moves it to x = 0, and Hide parks it at x =
 * 1000, keeping z. While the text equals the localized searching string, a sprite animation loops
 * until Hide stops it. After two frames its buttons are added to the shared Buttons object, and a
 * three-button layout is labelled Resume, Main Menu and Restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Message:GameComponentBase,IGameComponent
{
    public TextMesh Text;
    public Native2dSimpleButtonWithText[] btns;
    public SpriteRenderer anim;
    public Sprite[] anims;

    private NativeButtonsBase buttons;

    /// <summary>
    /// Hides the animation first, then restarts it only for the localized searching text at 25 fps,
    /// a 0.04 s frame.
    /// </summary>
    public virtual void SetText(params object[] args)
    {
        if (Text)
        {
            Text.text = args[0] as string;
            
        }

        if (anim)
        {
            anim.GetComponent<Renderer>().enabled = false;
        }

        if (args[0] as string == TextManager.GetString("Searching for##opponent") && this != null)
        {
            StartCoroutine("StartAnim", 25f);
        }
    }

    public override void Show(params object[] args)
    {
        if (!this)
            return;

        if (anim)
        {
            anim.GetComponent<Renderer>().enabled = false;
        }

        transform.position = new Vector3(0f, 0f, transform.position.z);
        base.Show(new object[] {});
    }

    public override void Hide(params object[] args)
    {
        if (!this)
            return;
        transform.position = new Vector3(1000f, 0f, transform.position.z);
        StopCoroutine("StartAnim");
        if (anim)
            anim.GetComponent<Renderer>().enabled = false;
        base.Hide(new object[] {});
    }

    IEnumerator Start()
    {
        // The labels are set before the waits only for the three-button pause layout, the one
        // InitText labels.
        if (this != null && btns.Length == 3)
        {
            InitText();
        }
        // Waits two frames before joining the shared Buttons object.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        buttons = GameObject.Find("Buttons").GetComponent<NativeButtonsBase>();
        // Appends to the existing list rather than replacing it.
        buttons.buttons.AddRange(btns);
        if (anim)
        {
            anim.GetComponent<Renderer>().enabled = false;
        }
        buttons.Start();
        if (btns.Length == 3)
        {
            InitText();    
        }
    }

    protected void InitText()
    {
        btns[0].textOnButton.text = TextManager.GetString("Resume");
        btns[1].textOnButton.text = TextManager.GetString("Main Menu");
        btns[2].textOnButton.text = TextManager.GetString("Restart");
    }

    /// <summary>
    /// Resets i to -1 after the last sprite, so the loop runs until StopCoroutine in Hide; with no
    /// sprites it only enables the renderer.
    /// </summary>
    protected IEnumerator StartAnim(float fps)
    {
        anim.GetComponent<Renderer>().enabled = true;
        for (int i = 0; i < anims.Length; i++)
        {
            anim.sprite = anims[i];
            yield return new WaitForSeconds(1 / fps);
            if (i == anims.Length - 1)
                i = -1;
        }
    }

    void Update() 
  
    {
    }

    /// <summary>
    /// Removes only this message's buttons from the shared list.
    /// </summary>
    protected void OnDestroy()
    {
        if (buttons != null)
        {
            foreach (var b in btns)
                buttons.buttons.Remove(b);
        }
    }
}

/*
 * Turns a sprite GameObject into a button pressed by the left mouse button or a configurable key.
 * Update finds presses by raycasting from the view camera at this object's 3D or 2D collider. It
 * then calls Down, and Up on release; these swap sprites, time the hold and raise one of three
 * click events based on the disabled flag and clickByDown. Start resolves the camera, caches the
 * SpriteRenderer, reapplies the current state's sprite and adds a thin BoxCollider if there is no
 * collider.
 */
using System;
using System.Collections;
using UnityEngine;


public class Native2dSimpleButton : GameComponentBase
{
    public Camera viewCamera;
    public KeyCode buttonKeyPress;

    public Sprite buttonDownSprite;
    public Sprite buttonUpSprite;
    public Sprite buttonPressedSprite;
    public Sprite buttonDisabledSprite;

    public AudioClip buttonDownSound;
    public AudioClip buttonUpSound;
    public AudioClip buttonPressedSound;
    public bool buttonDisable;
    /// <summary>
    /// Seconds held, reset in Down and advanced by Update while pressed, so events see 0 on press
    /// and the held time on release.
    /// </summary>
    private float durationOfPressing;
    private bool buttonPressed;
    private GameObject targetObject;
    public event EventHandler OnClickEnable;
    public event EventHandler OnClickDisable;
    public event EventHandler OnClickInactive;
    private SpriteRenderer sprite;
    private string messageName = string.Empty;
    /// <summary>
    /// When true OnClickEnable fires on press, otherwise on release, because Down and Up pass
    /// opposite values to SendEventClick.
    /// </summary>
    public bool clickByDown = false;

    public bool ButtonDisable
    {
        get { return buttonDisable; }
        set { buttonDisable = value; }
    }
    public int PosOriginNum { get; set; }
    public bool Enabled
    {
        get{ return !buttonDisable; }
        set
        {
            if (value) Enable();
            else Disable();
        }
    }

    public virtual void Disable()
    {
        buttonDisable = true;
        if (buttonDisabledSprite != null)
            if (sprite != null)
                sprite.sprite = buttonDisabledSprite;
    }
    /// <summary>
    /// Only an already disabled object named "Undo" is re-enabled at once; every other call defers
    /// the change to the end of the frame through EnableWait.
    /// </summary>
    public virtual void Enable()
    {
        if (buttonDisable && name == "Undo")
        {
            buttonDisable = false;
            if (buttonUpSprite != null)
                if (sprite != null)
                    sprite.sprite = buttonUpSprite;
        }
        else
        {
            StartCoroutine(EnableWait());
        }
    }
    private IEnumerator EnableWait()
    {
        yield return new WaitForEndOfFrame();
        if (buttonDisable)
        {
            buttonDisable = false;
            if (buttonUpSprite != null)
                if (sprite != null)
                    sprite.sprite = buttonUpSprite;
        }
    }
    protected virtual void Start()
    {
        if (viewCamera == null)
        {
            Transform _parent = transform;
            // Walks up from this object to the nearest Camera in the hierarchy; Camera.main is the
            // fallback when none is found.
            while (_parent && _parent.GetComponent<Camera>() == null)
                _parent = _parent.parent;

            if (_parent && _parent.GetComponent<Camera>() != null)
                viewCamera = _parent.GetComponent<Camera>();

            if (viewCamera == null) viewCamera = Camera.main;
        }
        sprite = GetComponent<SpriteRenderer>();

        RefreshButton();

        if (GetComponent<Collider>() == null && GetComponent<Collider2D>() == null)
        {
            // Without a collider the raycasts in Update could never hit this button; only the
            // box's depth is set, to 0.2.
            BoxCollider boxColl = gameObject.AddComponent<BoxCollider>();
            Vector3 _size = boxColl.size;

            _size.z = 0.2f;

            boxColl.size = _size;
        }
    }
    public void RefreshButton()
    {
        // Flipping then assigning Enabled reapplies the current state: disabled flips to false,
        // Enabled = false calls Disable and it ends disabled with its disabled sprite; enabled
        // flips to true and Enable restores the up sprite.
        buttonDisable = !buttonDisable;
        Enabled = buttonDisable;
    }
    private void PlaySound(AudioClip source)
    {
        if (GetComponent<AudioSource>() && source != null)
        {
            GetComponent<AudioSource>().PlayOneShot(source);
        }
    }
    public virtual void Down()
    {
        durationOfPressing = 0;
        if (!buttonDisable && buttonDownSprite != null) sprite.sprite = buttonDownSprite;
        if (buttonDisable && buttonPressedSprite != null && targetObject && messageName.Length > 0 && clickByDown == true && !buttonDisable)
        {
            targetObject.SendMessage(messageName);
        }

        SendEventClick(clickByDown);
        buttonPressed = true;
    }
    public virtual void Up()
    {
        if (!buttonDisable && buttonUpSprite != null)
            sprite.sprite = buttonUpSprite;

        if (buttonDisable && buttonDisabledSprite != null && targetObject && messageName.Length > 0 && clickByDown == false && !buttonDisable)
        {
            targetObject.SendMessage(messageName);
        }

        SendEventClick(!clickByDown);
        buttonPressed = false;
    }
    protected void Update()
    {
        // A key press calls Down and returns, so that frame checks no release and adds no hold
        // time.
        if(Input.GetKeyDown(buttonKeyPress))
        {
            Down();
            return;
        }
        else if (!buttonPressed && Input.GetMouseButtonDown(0))
        {
            Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
            if (GetComponent<Collider>() != null)
            {
                RaycastHit hit;
                if (GetComponent<Collider>().Raycast(ray, out hit, 100000000f))
                {
                    // This ray stops 0.01 short of this collider, so any hit means another
                    // collider lies in front and takes the click.
                    if (Physics.Raycast(ray, hit.distance - 0.01f))
                    {
                    }
                    else
                    {
                        Down();
                    }
                }
            }
            else if (GetComponent<Collider2D>() != null)
            {
                // Only the first 2D hit along the ray counts, so the press registers only when
                // that hit is this object.
                RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 100000000f);
                
                if (hit.collider != null && gameObject.Equals(hit.collider.gameObject))
                {
                    Down();
                }
            }
        }

        if (buttonPressed && (Input.GetMouseButtonUp(0) || Input.GetKeyUp(buttonKeyPress)))
        {
            Up();
        }

        if (buttonDisable && !buttonPressed && buttonDisabledSprite != null) sprite.sprite = buttonDisabledSprite;

        if (buttonPressed)
        {
            durationOfPressing += Time.deltaTime;
        }
    }

    /// <summary>
    /// An enabled button raises OnClickEnable only for downClick true; a disabled one raises
    /// OnClickInactive for true and OnClickDisable for false.
    /// </summary>
    private void SendEventClick(bool downClick)
    {
        if (buttonDisable)
        {
            if (!downClick && OnClickDisable != null)
            {
                OnClickDisable(this, new SimpleButtonEventArgs(string.Empty, durationOfPressing, clickByDown));
            }
            if (downClick && OnClickInactive != null)
            {
                OnClickInactive(this, new SimpleButtonEventArgs(string.Empty, durationOfPressing, clickByDown));
            }
        }
        else if (downClick && OnClickEnable != null) OnClickEnable(this, new SimpleButtonEventArgs(string.Empty, durationOfPressing, clickByDown));
    }

    /// <summary>
    /// The button stays pressed until Update sees the next mouse or key release.
    /// </summary>
    public void SendPress()
    {
        Down();
    }
}

public class SimpleButtonEventArgs : EventArgs
{
    /// <summary>
    /// The button passes durationOfPressing then clickByDown, landing in Args[0] and Args[1].
    /// </summary>
    public SimpleButtonEventArgs(string eventName, params object[] args)
    {
        EventName = eventName;
        Args = args;
    }

    public string EventName { get; set; }
    public object[] Args { get; set; }
}

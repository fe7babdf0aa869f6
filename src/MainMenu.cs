/*
 * Runs the main menu: labels its buttons through TextManager and from four PlayerPrefs flags
 * (audio, help, rnd, side), then after one frame registers them with the scene object named
 * Buttons. The Pvp, BT, Settings and Records windows are parked at x = 1000 and moved into view by
 * the Show*Window methods when their first argument is true. Four buttons flip and save a setting
 * when clicked and relabel themselves. Start raises OnResult with EventMenuCreated once setup is
 * done and runs again on each later enable. The public methods take their values as params
 * object[] with the value at index 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ru.galnenex.logic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : GameComponentBase, IGameComponent
{
    /// <summary>
    /// Found by name in Start; its button list is replaced there and cleared in OnDestroy.
    /// </summary>
    private NativeButtonsBase buttons;
    /// <summary>
    /// InitTexts labels indices 0 to 7, 9, 11 and 12, so the array needs at least 13 elements; only
    /// active entries are registered with the Buttons object.
    /// </summary>
    public Native2dSimpleButtonWithText[] btns;
    public Native2dSimpleButtonWithText audioBtn, helpBtn, randomBtn, colorSideBtn, ChatBtn, DiceStatBtn, AccountBtn;
    public SpriteRenderer back;
    public TextMesh title;
    public GameObject PvpWIndow, SettingsWIndow, RecordsWindow, BTWIndow;
    private PvpMsg pvpmsg;
    /// <summary>
    /// Keeps Start, which runs again on each later enable, from attaching the four click handlers
    /// more than once.
    /// </summary>
    private bool btnsInited;
    private bool started;

    public Sprite[] ChatBtnsSprites;
    /// events 

    public override event DLogicEvent OnResult;

    void OnEnable()
    {
        // Unity calls Start once on its own after the first enable, so it is started by name
        // here only on a later enable.
        if (started)
            StartCoroutine("Start");
    }

    /// <summary>
    /// Labels are set once before the frame wait and again after OnResult is raised.
    /// </summary>
    IEnumerator Start()
    {
        started = true;
        if (this != null)
        {
            InitTexts();
            // The stored 0 or 1 becomes the listener volume, and the label compares the volume
            // with exactly 1.
            AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
            if (AudioListener.volume == 1f)
            {
                audioBtn.textOnButton.text = TextManager.GetString("Sound On");
            }
            else
            {
                audioBtn.textOnButton.text = TextManager.GetString("Sound Off");
            }
            if (PlayerPrefs.GetInt("help", 1) == 1)
            {
                helpBtn.textOnButton.text = TextManager.GetString("Hints On");
            }
            else
            {
                helpBtn.textOnButton.text = TextManager.GetString("Hints Off");
            }

            if (PlayerPrefs.GetInt("rnd", 0) == 1)
            {
                randomBtn.textOnButton.text = TextManager.GetString("Random.org On");
            }
            else
            {
                randomBtn.textOnButton.text = TextManager.GetString("Random.org Off");
            }

            if (PlayerPrefs.GetInt("side", 0) == 0)
            {
                colorSideBtn.textOnButton.text = TextManager.GetString("White");
            }
            else
            {
                colorSideBtn.textOnButton.text = TextManager.GetString("Black");
            }
            DiceStatBtn.textOnButton.text = TextManager.GetString("Analytics");
            AccountBtn.textOnButton.text = TextManager.GetString("Account");
        }
        // Waits until the end of the frame before looking up the Buttons object and registering
        // with it.
        yield return new WaitForEndOfFrame();
        buttons = GameObject.Find("Buttons").GetComponent<NativeButtonsBase>();
        // Assigning a new list drops anything already registered on the shared Buttons object,
        // such as buttons added by a Message.
        buttons.buttons = new List<Native2dSimpleButton>();
        foreach (var b in btns)
            if (b.gameObject.activeSelf)
                buttons.buttons.Add(b);
        // These six buttons are added whether or not they are active, unlike the entries of btns.
        buttons.buttons.Add(audioBtn);
        buttons.buttons.Add(helpBtn);
        buttons.buttons.Add(randomBtn);
        buttons.buttons.Add(ChatBtn);
        buttons.buttons.Add(DiceStatBtn);
        buttons.buttons.Add(AccountBtn);
        // Called after the list is filled so the Buttons object starts with this menu's buttons.
        buttons.Start();
        // Russian and Spanish move the hints button slightly right, German scales the btns[1]
        // label to 0.9, and every other language keeps the hints button at x = 0.
        if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Spanish)
        {
            helpBtn.transform.localPosition = new Vector3(0.2866135f, 2.1f, -0.01f);
        }
        else if (Application.systemLanguage == SystemLanguage.German)
        {
            btns[1].textOnButton.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
        else
        { 
            helpBtn.transform.localPosition = new Vector3(0f, 2.1f, -0.01f);
        }
        // pvpmsg is read only here, so the status methods need PvpWIndow assigned and Start
        // already past this point.
        if (PvpWIndow)
        {
            PvpWIndow.transform.position = new Vector3(1000f, 0f, -1f);
            pvpmsg = PvpWIndow.GetComponent<PvpMsg>();
        }

        if (BTWIndow)
        {
            BTWIndow.transform.position = new Vector3(1000f, 0f, -1f);
        }

        if (RecordsWindow)
        {
            RecordsWindow.transform.position = new Vector3(1000f, 0f, -1f);
        }

        if (SettingsWIndow)
        {
            SettingsWIndow.transform.position = new Vector3(1000f, 0f, -1f);
        }

        // OnResult is raised with no null check, so a handler must be attached before Start
        // reaches this line.
        OnResult(this, new LogicEventArgs("EventMenuCreated"));
        InitTexts();
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
        if (AudioListener.volume == 1f)
        {
            audioBtn.textOnButton.text = TextManager.GetString("Sound On");
        }
        else
        {
            audioBtn.textOnButton.text = TextManager.GetString("Sound Off");
        }
        if (PlayerPrefs.GetInt("help", 1) == 1)
        {
            helpBtn.textOnButton.text = TextManager.GetString("Hints On");
        }
        else
        {
            helpBtn.textOnButton.text = TextManager.GetString("Hints Off");
        }
        if (PlayerPrefs.GetInt("rnd", 0) == 1)
        {
            randomBtn.textOnButton.text = TextManager.GetString("Random.org On");
        }
        else
        {
            randomBtn.textOnButton.text = TextManager.GetString("Random.org Off");
        }
        if (PlayerPrefs.GetInt("side", 0) == 0)
        {
            colorSideBtn.textOnButton.text = TextManager.GetString("White");
        }
        else
        {
            colorSideBtn.textOnButton.text = TextManager.GetString("Black");
        }

        // Handlers are attached only on the first run, so they hold across disable and enable and
        // are removed in OnDestroy.
        if (!btnsInited)
        {
            audioBtn.OnClickEnable += VolumeSwitch;
            helpBtn.OnClickEnable += HintsSwitch;
            randomBtn.OnClickEnable += RndSwitch;
            colorSideBtn.OnClickEnable += ColorSwitch;
            btnsInited = true;
        }
    }

    void InitTexts()
    {
        btns[0].textOnButton.text = TextManager.GetString("Single player");
        btns[1].textOnButton.text = TextManager.GetString("Multiplayer");
        btns[2].textOnButton.text = TextManager.GetString("Shop");
        btns[3].textOnButton.text = TextManager.GetString("Hot Seat");
        btns[4].textOnButton.text = TextManager.GetString("Rules");
        btns[5].textOnButton.text = TextManager.GetString("Ratings");
        btns[6].textOnButton.text = TextManager.GetString("Online");
        btns[7].textOnButton.text = TextManager.GetString("Top Scores");
        btns[9].textOnButton.text = TextManager.GetString("Settings");
        btns[11].textOnButton.text = TextManager.GetString("Create");
        btns[12].textOnButton.text = TextManager.GetString("Join");
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            btns[12].textOnButton.fontSize = 60;
        }
        AccountBtn.textOnButton.text = TextManager.GetString("Account");
        title.text = TextManager.GetString("RUSSIAN NARDE");
    }

    /// <summary>
    /// Stored 1 gives volume 0 and any other value gives volume 1; the new volume is saved as an
    /// int. Example: stored 1, volume becomes 0, 0 is saved, and the label reads Sound Off.
    /// </summary>
    void VolumeSwitch(object sender, EventArgs e)
    {
        float val = PlayerPrefs.GetInt("audio", 1);
        AudioListener.volume = val == 1 ? 0 : 1;
        PlayerPrefs.SetInt("audio", (int) AudioListener.volume);
        PlayerPrefs.Save();
        if (AudioListener.volume == 1f)
        {
            audioBtn.textOnButton.text = TextManager.GetString("Sound On");
        }
        else
        {
            audioBtn.textOnButton.text = TextManager.GetString("Sound Off");
        }
    }

    /// <summary>
    /// Flips help between 1 and 0, with any value other than 1 becoming 1, then reads the saved
    /// value back to choose the label.
    /// </summary>
    void HintsSwitch(object sender, EventArgs e)
    {
        float val = PlayerPrefs.GetInt("help", 1);
        PlayerPrefs.SetInt("help", val == 1 ? 0 : 1);
        PlayerPrefs.Save();
        if (PlayerPrefs.GetInt("help", 1) == 1)
        {
            helpBtn.textOnButton.text = TextManager.GetString("Hints On");
        }
        else
        {
            helpBtn.textOnButton.text = TextManager.GetString("Hints Off");
        }
    }
    /// <summary>
    /// Same flip for rnd, whose default when unset is 0, so the first click stores 1 and shows
    /// Random.org On.
    /// </summary>
    void RndSwitch(object sender, EventArgs e)
    {
        int val = PlayerPrefs.GetInt("rnd", 0);
        PlayerPrefs.SetInt("rnd", val == 1 ? 0 : 1);
        PlayerPrefs.Save();
        if (PlayerPrefs.GetInt("rnd", 0) == 1)
        {
            randomBtn.textOnButton.text = TextManager.GetString("Random.org On");
        }
        else
        {
            randomBtn.textOnButton.text = TextManager.GetString("Random.org Off");
        }
    }
    /// <summary>
    /// Side 0 is labelled White and 1 Black; any other stored value flips to 0.
    /// </summary>
    void ColorSwitch(object sender, EventArgs e)
    {
        int val = PlayerPrefs.GetInt("side", 0);
        PlayerPrefs.SetInt("side", val == 1 ? 0 : 1);
        PlayerPrefs.Save();
        if (PlayerPrefs.GetInt("side", 0) == 0)
        {
            colorSideBtn.textOnButton.text = TextManager.GetString("White");
        }
        else
        {
            colorSideBtn.textOnButton.text = TextManager.GetString("Black");
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// args[0] must be a boxed bool.
    /// </summary>
    public void SetOnlineStatus(params object[] args)
    {
        pvpmsg.SetStatus((bool)args[0]);
    }

    public void SetStatusMessage(params object[] args)
    {
        // args[0] is cast to string, so a non-string value throws rather than showing nothing.
        pvpmsg.ShowInfoMsg((string)args[0]);
    }

    public void CheckOnlineStatus(params object[] args)
    {
        pvpmsg.CheckStatus();
    }

    /// <summary>
    /// The Unity null test skips playing once the object has been destroyed; an AudioSource is
    /// expected on the same object.
    /// </summary>
    public void PlaySound(params object[] args)
    {
        if(this)
            this.GetComponent<AudioSource>().Play();
    }

    IEnumerator DisBtn()
    {
        yield return new WaitForEndOfFrame();
        foreach (Native2dSimpleButton b in buttons.buttons)
            b.Enabled = false;
    }

    /// <summary>
    /// args[0] must be a boxed float; it sets red, green and blue to the same value with alpha 1,
    /// so 0.5 tints the background mid-grey and 1 leaves it untinted.
    /// </summary>
    public void Fade(params object[] args)
    {
        if (!this)
            return;
        float val = (float)args[0];
        back.color = new Color(val, val, val);
    }

    /// <summary>
    /// True moves the window to (0, -0.5, -1) and false parks it back at x = 1000; a missing window
    /// is ignored.
    /// </summary>
    public void ShowPvpWindow(params object[] args)
    {
        if (PvpWIndow == null)
        {
            return;
        }
        if ((bool)args[0])
        {
            PvpWIndow.transform.position = new Vector3(0f, -0.5f, -1f);
        }
        else
        {
            PvpWIndow.transform.position = new Vector3(1000f, 0f, -1f);
        }
    }

    /// <summary>
    /// Shown at z = -1.5 rather than -1, so it sits nearer the camera than the other windows at the
    /// same spot.
    /// </summary>
    public void ShowBTWindow(params object[] args)
    {
        if (BTWIndow == null)
        {
            return;
        }
        if ((bool)args[0])
        {
            BTWIndow.transform.position = new Vector3(0f, -0.5f, -1.5f);
        }
        else
        {
            BTWIndow.transform.position = new Vector3(1000f, 0f, -1f);
        }
    }

    /// <summary>
    /// Shown at the origin with z = -1.
    /// </summary>
    public void ShowSettingsWindow(params object[] args)
    {
        if (SettingsWIndow == null)
        {
            return;
        }
        if ((bool)args[0])
        {
            SettingsWIndow.transform.position = new Vector3(0f, 0f, -1f);
        }
        else
        {
            SettingsWIndow.transform.position = new Vector3(1000f, 0f, -1f);
        }
    }

    /// <summary>
    /// Same placement as the settings window.
    /// </summary>
    public void ShowRecordsWindow(params object[] args)
    {
        if (RecordsWindow == null)
        {
            return;
        }
        if ((bool)args[0])
        {
            RecordsWindow.transform.position = new Vector3(0f, 0f, -1f);
        }
        else
        {
            RecordsWindow.transform.position = new Vector3(1000f, 0f, -1f);
        }
    }

    /// <summary>
    /// Clears the shared button list, removes the four click handlers from buttons that still
    /// exist, then asks Unity to unload unreferenced assets.
    /// </summary>
    void OnDestroy()
    {
        if (buttons)
        {
            buttons.buttons.Clear();
        }
        if (audioBtn)
            audioBtn.OnClickEnable -= VolumeSwitch;
        if (helpBtn)
            helpBtn.OnClickEnable -= HintsSwitch;
        if (randomBtn)
            randomBtn.OnClickEnable -= RndSwitch;
        if (colorSideBtn)
            colorSideBtn.OnClickEnable -= ColorSwitch;
        Resources.UnloadUnusedAssets();
    }

    void OnApplicationPause(bool pauseStatus)
    {

    }
}

/*
 * Shows one money-game entry in a scrolling list: a localized header, the bet, the player count, a
 * board sprite, and a blue or gold neon frame for regular or tournament games. Init fills the
 * widgets once from the model and subscribes handlers to the model's change events. Later updates
 * arrive as single-argument payloads that each handler casts to the type it expects. Init also
 * registers this instance as the model's view, which is how removal code reaches it. Clicks go
 * back to the parent view together with the model.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ItemMoneyGameView : MonoBehaviour, IScrollableElement
{
    public GameObject GameObject { get; private set; }
    public int Index { get; private set; }

    public Sprite[] boardSpr;
    public Image boardImage;
    public Text paid;
    public Text countPlayers;
    public Text header;
    public Image LeftNeon;
    public Image RightNeon;
    public Image TopNeon;
    public Image BotNeon;

    public Image BetColor;
    public Image ColorShadow;

    public Sprite BlueNeon;
    public Sprite BlueNeonTop;
    public Sprite BlueBet;

    public Sprite GoldNeon;
    public Sprite GoldNeonTop;
    public Sprite GoldBet;

    public GameObject TournamentImages;
    public Text TournamentAmountText;
    public Text TournamentPrizeText;

    public GameObject Lock;

    public IMoneyGame model;
    public OnlineView parent;

    public Image lvlBg;
    public Text lvlText;
    public Button button;

    public Canvas Canvas { get; private set; }
    public Canvas Canv;

    /// <summary>
    /// im must be a MoneyGameModel, since it is cast without a check. A count of -1 or lower leaves
    /// the player label blank.
    /// </summary>
    public void Init(string headerText, int paid, int count, IMoneyGame im, bool isTournament = false)
    {
        header.text = TextManager.GetString(headerText.ToUpper());
        this.paid.text = TextManager.GetString("Bet") + " " + paid;

        if (count > -1)
        {
            countPlayers.text = TextManager.GetString("PLAYERS") + ": " + count;
        }
        else
        {
            countPlayers.text = string.Empty;
        }

        // SingleOrDefault yields no sprite when none is named headerText and throws if two share
        // that name. The match uses headerText as given, while the header is looked up
        // upper-cased.
        boardImage.sprite = boardSpr.SingleOrDefault(b => b.name.Equals(headerText));

        model = im;
        if (Lock!=null)
        {
            // Lock is optional. When present it shows exactly when the game is inactive, the
            // opposite of the button's interactable state.
            Lock.SetActive(!(im as MoneyGameModel).activeGame);
        }
        button.interactable = (im as MoneyGameModel).activeGame;
        this.SetTournament(isTournament);
        this.SetLvl((im as MoneyGameModel).activeGame);
        (this.model as MoneyGameModel).view = this;
        (this.model as MoneyGameModel).OnActiveChange += HandleOnActiveChange;
        (this.model as MoneyGameModel).OnCountPlayerChange += HandleOnCountPlayerChange;
        (this.model as MoneyGameModel).OnCountMaxChange += HandleOnCountMaxChanged;
        (this.model as MoneyGameModel).OnCostChange += HandleOnCostChange;
        (this.model as MoneyGameModel).OnTournamentChanged += HandleOnTournamentChanged;
        (this.model as MoneyGameModel).OnPrizeChanged += HandleOnPrizeChanged;
        (this.model as MoneyGameModel).OnSiblingIndexChanged += HandleOnSiblingIndexChanged;
        (model as MoneyGameModel).OnEnableStateChanged += HandleOnEnable;

        this.name = headerText;

        GameObject = this.gameObject;
        // Canvas exposes the inspector-assigned Canv only once Init has run.
        Canvas = Canv;
    }

    void HandleOnEnable(params object[] args)
    {
        bool f = (bool)args[0];
    }

    /// <summary>
    /// Keeps Index and the transform's place among its siblings in line with the model. The
    /// transform is moved only when its current sibling index differs.
    /// </summary>
    void HandleOnSiblingIndexChanged(params object[] args)
    {
        int newIndex = (int)args[0];

        Index = newIndex;

        if (this.transform.GetSiblingIndex() != newIndex)
            this.transform.SetSiblingIndex(newIndex);
    }

    void Update()
    {
    }

    /// <summary>
    /// Integer division drops the remainder, so a prize of 25500 shows as "25 K" and anything under
    /// 1000 shows as "0 K".
    /// </summary>
    void HandleOnPrizeChanged(params object[] args)
    {
        TournamentAmountText.text = (((int)args[0] / 1000).ToString() + " K");
        TournamentPrizeText.text = TextManager.GetString("1st prize").ToUpper();
    }

    /// <summary>
    /// Unlike the player-count handler, this receives a ready-made string. Null or empty clears the
    /// label.
    /// </summary>
    void HandleOnCountMaxChanged(params object[] args)
    {
        string str = (string)args[0];
        if (!string.IsNullOrEmpty(str))
        {
            countPlayers.text = TextManager.GetString("PLAYERS") + ": " + str;
        }
        else
        {
            countPlayers.text = string.Empty;
        }
    }


    void HandleOnTournamentChanged(params object[] args)
    {
        this.SetTournament((bool)args[0]);
    }

    private Color goldText = new Color(1f, 1f, 0.8f);
    private Color blueText = new Color(0.827451f, 0.96862745f, 1f);

    /// <summary>
    /// Swaps every neon edge and the bet plate between the gold and blue sprite sets and tints the
    /// bet text to match. The tournament images, shadow and prize texts are shown only for
    /// tournaments.
    /// </summary>
    private void SetTournament(bool isTournament)
    {
        if (isTournament)
        {
            LeftNeon.sprite = GoldNeon;
            RightNeon.sprite = GoldNeon;
            TopNeon.sprite = GoldNeonTop;
            BotNeon.sprite = GoldNeonTop;

            BetColor.sprite = GoldBet;
            paid.color = goldText;
        }
        else
        {
            LeftNeon.sprite = BlueNeon;
            RightNeon.sprite = BlueNeon;
            TopNeon.sprite = BlueNeonTop;
            BotNeon.sprite = BlueNeonTop;

            BetColor.sprite = BlueBet;
            paid.color = blueText;
        }

        TournamentImages.SetActive(isTournament);

        ColorShadow.enabled = isTournament;
        TournamentAmountText.enabled = isTournament;
        TournamentPrizeText.enabled = isTournament;
    }


    /// <summary>
    /// Rewrites the whole label in the same "Bet &lt;amount&gt;" form that Init uses.
    /// </summary>
    void HandleOnCostChange(params object[] args)
    {
        int data = (int)args[0];

        paid.text = TextManager.GetString("Bet") + " " + data.ToString();
    }


    void HandleOnCountPlayerChange(params object[] args)
    {
        int par = (int)args[0];

        if (par > -1)
        {
            countPlayers.text =  TextManager.GetString("PLAYERS") + ": " + par;
        }
        else
        {
            countPlayers.text = string.Empty;
        }
    }

    /// <summary>
    /// One flag drives the lock overlay, button clickability and level badge together, so these
    /// never disagree.
    /// </summary>
    void HandleOnActiveChange(params object[] args)
    {
        if (Lock != null)
        {
            Lock.SetActive(!(bool)args[0]);
        }
        button.interactable = (bool)args[0];

        this.SetLvl((bool)args[0]);
    }

    /// <summary>
    /// Shows the required level only while the game is inactive, reading model.Level at call time.
    /// The label puts "LVL" on one line and the number on the next.
    /// </summary>
    private void SetLvl(bool isActive)
    {
        if (lvlBg == null && lvlText == null)
        {
            return;
        }

        if (isActive == false)
        {
            lvlBg.enabled = true;
            lvlText.enabled = true;

            lvlText.text = TextManager.GetString("LVL") + '\n' + model.Level.ToString();
        }
        else
        {
            lvlBg.enabled = false;
            lvlText.enabled = false;

            lvlText.text = string.Empty;
        }
    }

    public void OnClickBtn()
    {
        parent.OnItemClickBtn(model);
    }

    public void BtnEnable()
    {
        button.interactable = true;
    }

    public void BtnDisable()
    {
        button.interactable = false;
    }

    /// <summary>
    /// Destruction is delayed by 0.1 seconds rather than happening at once.
    /// </summary>
    public void Destroy()
    {
        UnityEngine.Object.Destroy(this.gameObject, 0.1f);
    }
}

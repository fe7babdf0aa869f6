/*
 * Switches between the main menu, game, shop and pop-up screens under one Unity object, and
 * reports each switch by raising OnResult with an event name such as EventLoadedGame. Screens are
 * loaded from Resources by prefab name through InstantiateGO. InstantiateGO first destroys the
 * current pop-up kept in go, then hides the shop, menu or game unless it is the one requested. The
 * menu, game and shop objects are kept and shown again, while statistics, leaderboard and help
 * live in go, so only one of them exists at a time. OnResult is invoked without a null check, so a
 * handler must be attached before any Load method runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ru.galnenex.logic;

public class NardiMain : GameComponentBase, IGameComponent
{
    public GameObject MainMenu;
    public Canvas MenuAll;
    public GameObject Game;
    public GameObject LeaderBoard;
    public GameObject Help;
    public GameObject Shop;
    public GameObject Statistic;
    public NativeButtonsBase nbb;
    public bool IsTESTPos;
    public bool IsTEST_Photon;
    private GameObject go;
    private GameObject menu;
    private GameObject game;
    private HashSet<string> images = new HashSet<string>();
    private float timer = 3f;

    public override event DLogicEvent OnResult;

    private void Start()
    {
        // Test flags take effect only in debug builds; in Photon test mode the host and port come
        // from PlayerPrefs, falling back to built-in defaults.
        TESTNardi.IsTEST = IsTESTPos && Debug.isDebugBuild;
        TESTNardi.IsTESTPhoton = IsTEST_Photon && Debug.isDebugBuild;
        if (TESTNardi.IsTESTPhoton)
        {
            MainSettings.IP = PlayerPrefs.GetString("host", "192.168.88.86");
            MainSettings.PVP_PORT = PlayerPrefs.GetInt("port", 8090);
        }        
        // The menu starts as the scene's MainMenu object, so ShowMenu shows it again instead of
        // loading a new one.
        menu = MainMenu;
    }

    void Update()
    {

    }

    void OnDestroy()
    {

    }

    public void LoadMenu(params object[] args)
    {
        if (Shop != null)
        {
            Shop.GetComponentInChildren<ShopView>().Hide();
        }
        if (game != null)
        {
            game.GetComponent<Game>().Hide();
        }

        ShowMenu();

        OnResult(this, new LogicEventArgs("EventLoadedMainMenu"));
    }

    public void LoadStatistic(params object[] args)
    {
        go = InstantiateGO("DiceStatistic");

        OnResult(this, new LogicEventArgs("EventLoadedStatistic"));
    }

    public void LoadLeaderBoard(params object[] args)
    {
        go = InstantiateGO("Scoreboardcontroller");

        OnResult(this, new LogicEventArgs("EventLoadedLeaderBoard"));
    }

    public void LoadGame(params object[] args)
    {
        HideMenu();

        // An existing game is configured before InstantiateGO shows it again; args[0] must be a
        // bool for hotseat, and args[1] becomes null if it is not a string.
        if (game != null)
        {
            Game gameComp = game.GetComponent<Game>();
            gameComp.btnBase = nbb;
            if (args.Length > 0 && gameComp != null)
            {
                gameComp.IsHotseat = (bool)args[0];
            }
            if (args.Length > 1 && gameComp != null)
            {
                gameComp.customBoard = args[1] as string;
            }          
        }

        // For an existing game this returns the same object, so the settings below are applied a
        // second time; otherwise the prefab is instantiated and configured here.
        game = InstantiateGO("Game");
        Game gameComp2 = game.GetComponent<Game>();
        gameComp2.btnBase = nbb;
        if (args.Length > 0 && gameComp2 != null)
        {
            gameComp2.IsHotseat = (bool)args[0];
        }
        if (args.Length > 1 && gameComp2 != null)
        {
            gameComp2.customBoard = args[1] as string;
        }

        OnResult(this, new LogicEventArgs("EventLoadedGame"));
    }

    public void LoadHelp(params object[] args)
    {
        go = InstantiateGO("Help");

        OnResult(this, new LogicEventArgs("EventLoadedHelp"));
    }

    public void LoadShop(params object[] args)
    {
        if (menu != null)
        {
            menu.GetComponentInChildren<OnlineView>().Hide();
        }
        if (game != null)
        {
            game.GetComponent<Game>().Hide();
        }
        // The shop is created once and kept; on later calls it is shown again and any open pop-up
        // in go is destroyed.
        if (Shop == null)
        {
            Shop = InstantiateGO("Shop");
        }
        else
        {
            Shop.GetComponentInChildren<ShopView>().Show();

            if (go != null)
            {
                Destroy(go);
                go = null;
            }
        }

        OnResult(this, new LogicEventArgs("EventLoadedShop"));
    }

    private GameObject InstantiateGO(GameObject proto)
    {
        Destroy(go);
        go = null;

        // Frees assets the destroyed pop-up no longer uses before cloning proto.
        Resources.UnloadUnusedAssets();
        GameObject g = Instantiate(proto);
        g.name = proto.name;
        g.transform.parent = transform;

        return g;
    }

    private GameObject InstantiateGO(string protoName)
    {
        if (go != null)
        {
            Destroy(go);
            go = null;
        }
        if (Shop != null && protoName != "Shop")
        {
            Shop.GetComponentInChildren<ShopView>().Hide();
        }
        if (this.menu != null && protoName != "MainMenu")
        {
            this.menu.GetComponentInChildren<OnlineView>().HideMenuComplete();
        }
        if (this.game != null && protoName != "Game")
        {
            this.game.GetComponent<Game>().Hide();
        }

        GameObject g;
        // The game object is reused rather than reloaded; any other name loads the prefab of that
        // name, which is renamed to drop Unity's (Clone) suffix and parented to this object.
        if (game != null && protoName == "Game")
        {
            game.GetComponent<Game>().Show();
            g = game;
        }
        else
        {
            UnityEngine.Object prefabType = Resources.Load(protoName, typeof(GameObject));
            g = Instantiate(prefabType, Vector3.zero, new Quaternion()) as GameObject;
            g.name = protoName;
            g.transform.parent = transform;
        }

        return g;
    }

    private void HideMenu()
    {
        if (menu != null)
        {
            menu.GetComponentInChildren<OnlineView>().HideMenuComplete();
			MenuAll.enabled = false;
        }
    }

    private void ShowMenu()
    {
        if (menu == null)
        {
            menu = InstantiateGO("MainMenu");
        }
        else
        {
			MenuAll.enabled = true;
            menu.GetComponentInChildren<OnlineView>().Show();
            // Returning to the menu closes any pop-up; a failing Destroy is logged so the menu
            // still shows.
            if (go != null)
            {
				try
				{
					Destroy(go);
					go = null;
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
            }
        }
    }

    private void HideGame()
    {
    }
}  

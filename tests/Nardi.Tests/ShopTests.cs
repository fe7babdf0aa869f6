/*
 * Drives the game's shop by clicks against a server started through GameRunner, checking the
 * listed coin packs, unpaid and paid purchases, the fast-buy offer for a short balance and the
 * restore message. OpenShop is the common entry: it starts the server and the game, waits for the
 * lobby, opens the shop and hands the server back for the test's using block to dispose. Balance
 * reads the server's record. StandInStore.Paid is static and shared by every test, so the test
 * that sets it true puts it back in a finally block.
 */
using StandIn.Server;
using UnityEngine.Purchasing;
using Xunit;

// The shop, from the lobby by clicks, against the stand-in server; the stand-in store answers
// unpaid unless the test sets it paid.
public class ShopTests
{
    /// <summary>
    /// The labels as the shop's buttons show them; the paid test expects "30 K" to add 30000 coins.
    /// </summary>
    static readonly string[] Packs = { "10 K", "30 K", "70 K", "160 K", "450 K", "1000 K" };

    /// <summary>
    /// Waiting for the player's name keeps the ShopBtn click from landing before the lobby is on
    /// screen.
    /// </summary>
    static System.IDisposable OpenShop()
    {
        System.IDisposable server = GameRunner.StartServer();
        GameRunner.Start(GameRunner.NewDataFolder(), true);
        Assert.True(GameRunner.WaitFor("\"Player1\""), GameRunner.Screen());
        GameRunner.Click("ShopBtn");
        return server;
    }

    /// <summary>
    /// Takes the server's Sync lock so the read does not overlap the server's own changes made
    /// under that lock.
    /// </summary>
    static int Balance { get { lock (GameRunner.Server.Sync) return GameRunner.Server.Players[AfApi.UUID].Balance; } }

    [Fact]
    public void The_shop_lists_the_six_coin_packs_once_and_no_free_coins()
    {
        using (OpenShop())
        {
            foreach (string pack in Packs)
                Assert.Contains("[Button " + pack + "]", GameRunner.Screen());
            Assert.Contains("[Button freeCoinsBtn (disabled)]", GameRunner.Screen());
            // A second visit lists each pack once.
            GameRunner.Click("MainMenuBtn");
            GameRunner.Click("ShopBtn");
            string screen = GameRunner.Screen();
            foreach (string pack in Packs)
                Assert.Equal(screen.IndexOf("[Button " + pack + "]"), screen.LastIndexOf("[Button " + pack + "]"));
            Assert.Contains("[Button 10 K]", screen);
        }
    }

    [Fact]
    public void An_unpaid_purchase_fails_and_the_balance_stays()
    {
        StandInStore.Paid = false;
        using (OpenShop())
        {
            GameRunner.Click("10 K");
            // Waiting for text that never appears is a half-second pause that gives the refused
            // purchase time to come back.
            GameRunner.WaitFor("never", 0.5f);
            Assert.Equal(GameServer.StartBalance, Balance);
            Assert.Contains("[Button 30 K]", GameRunner.Screen());
            Assert.Contains("\"" + GameServer.StartBalance + "\"", GameRunner.Screen());
        }
    }

    [Fact]
    public void A_paid_purchase_reaches_the_server_and_the_balance_grows_by_the_pack()
    {
        using (OpenShop())
        {
            // Set only after the shop is open, and reset in finally so a failure here cannot leave
            // later tests buying for real.
            StandInStore.Paid = true;
            try
            {
                GameRunner.Click("30 K");
                int balance = GameServer.StartBalance + 30000;
                Assert.True(GameRunner.WaitFor("\"" + balance + "\""), GameRunner.Screen());
                Assert.Equal(balance, Balance);
            }
            finally
            {
                StandInStore.Paid = false;
            }
        }
    }

    [Fact]
    public void Too_few_coins_for_a_table_open_the_fast_buy()
    {
        // Starts the server without OpenShop because the balance has to be set before the game
        // starts and fetches it.
        using (GameRunner.StartServer())
        {
            lock (GameRunner.Server.Sync)
                GameRunner.Server.GetOrAddPlayer(GameRunner.Uid(UnityEngine.SystemInfo.deviceUniqueIdentifier)).Balance = 10;
            GameRunner.Start(GameRunner.NewDataFolder(), true);
            // The table's stake comes with the lobby's counts.
            Assert.True(GameRunner.WaitFor("\"Bet 50\""), GameRunner.Screen());
            GameRunner.Click("Moscow");
            Assert.True(GameRunner.WaitFor("\"10000 COINS\""), GameRunner.Screen());
            Assert.Contains("\"Buy 2$\"", GameRunner.Screen());
            // The client's saved balance equals the server's 10, showing it was fetched rather
            // than kept from a default.
            Assert.Equal(10, UnityEngine.PlayerPrefs.GetInt("game_balance"));
        }
    }

    [Fact]
    public void Restore_returns_to_the_shop()
    {
        using (OpenShop())
        {
            GameRunner.Click("RestoreBtn");
            Assert.True(GameRunner.WaitFor("\"Purchases restored\""), GameRunner.Screen());
            GameRunner.Click("OkBtn");
            Assert.DoesNotContain("Purchases restored", GameRunner.Screen());
            // With the store unpaid, the purchase fails and the game stays in the shop, so
            // RestoreBtn can be clicked again.
            GameRunner.Click("10 K");
            // Back in the shop, the message comes again and closes with OK.
            GameRunner.Click("RestoreBtn");
            Assert.Contains("\"Purchases restored\"", GameRunner.Screen());
            GameRunner.Click("OkBtn");
            Assert.DoesNotContain("Purchases restored", GameRunner.Screen());
        }
    }
}

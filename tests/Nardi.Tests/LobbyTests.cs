/*
 * Starts the game through GameRunner on a new data folder, clicks buttons by name and checks the
 * text dump that GameRunner.Screen returns. In that dump, quoted strings are shown texts and
 * "[Button Name]" entries are buttons, with " (disabled)" appended to inactive ones. PlayerPrefs
 * written before Start are what the lobby reads, and the settings test starts again on the same
 * folder to prove its choices were stored.
 */
using UnityEngine;
using Xunit;

// The start and the lobby's local screens, driven by clicks from the scene list.
public class LobbyTests
{
    [Fact]
    public void Start_reaches_the_lobby_with_name_balance_tables_and_footer()
    {
        // The prefs go into the folder before Start so that the lobby finds them at its first
        // load; Save writes them out.
        string data = GameRunner.NewDataFolder();
        Application.persistentDataPath = data;
        PlayerPrefs.SetString("player_name", "Ayaz");
        PlayerPrefs.SetInt("game_balance", 1500);
        PlayerPrefs.Save();
        GameRunner.Start(data);
        string screen = GameRunner.Screen();
        Assert.Contains("\"Ayaz\"", screen);
        Assert.Contains("\"1500\"", screen);
        Assert.Contains("[Button Moscow (disabled)]", screen);
        Assert.Contains("\"TOKYO\"", screen);
        Assert.Contains("[Button SingleGameBtn]", screen);
        // Offline, the friend game is off: a button list sent as loose strings reaches the view.
        Assert.Contains("[Button FriendGameBtn (disabled)]", screen);
        // "[Button X]" with the bracket right after the name only matches an enabled button, so
        // every footer button must be active.
        foreach (string footer in new[] { "MainLobbyBtn", "ShopBtn", "LeaderboardBtn", "FriendsBtn", "MessagesBtn", "RulesBtn", "SettingsBtn" })
            Assert.Contains("[Button " + footer + "]", screen);
    }

    [Fact]
    public void Rules_show_the_rules_and_their_sections_until_back()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        GameRunner.Click("RulesBtn");
        string screen = GameRunner.Screen();
        Assert.Contains("Each player starts with fifteen checkers", screen);
        Assert.Contains("\"1. Setup\"", screen);
        Assert.Contains("\"7. Scoring\"", screen);
        GameRunner.Click("MainLobbyBtn");
        Assert.DoesNotContain("Each player starts with fifteen checkers", GameRunner.Screen());
        Assert.Contains("[Button SingleGameBtn]", GameRunner.Screen());
    }

    [Fact]
    public void Each_setting_is_turned_over_and_kept_across_a_restart()
    {
        string data = GameRunner.NewDataFolder();
        GameRunner.Start(data);
        GameRunner.Click("SettingsBtn");
        string screen = GameRunner.Screen();
        foreach (string text in new[] { "Sound On", "Hints On", "Full move", "White" })
            Assert.Contains("\"" + text + "\"", screen);
        // Each of the four sliders is clicked once, and each click flips its setting to the other
        // value checked below.
        foreach (string slider in new[] { "SoundSlider", "HintsSlider", "MoveSlider", "ColorSlider" })
            GameRunner.Click(slider);

        // Starting again on the same folder reloads everything from the stored prefs, so the
        // flipped texts show that the choices were kept.
        GameRunner.Start(data);
        GameRunner.Click("SettingsBtn");
        screen = GameRunner.Screen();
        foreach (string text in new[] { "Sound Off", "Hints Off", "Fast move", "Black" })
            Assert.Contains("\"" + text + "\"", screen);
        // Sound Off is also checked by its effect after the reload: the listener volume is zero,
        // and FastMove is set.
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(StaticHelpers.FastMove);

        // A second click turns the colour back, so the slider toggles between the two values.
        GameRunner.Click("ColorSlider");
        GameRunner.Start(data);
        GameRunner.Click("SettingsBtn");
        Assert.Contains("\"White\"", GameRunner.Screen());
    }

    [Fact]
    public void Dice_statistics_show_the_players_and_the_computers_rolls()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        int before = Total(Dice.Disp), beforeAI = Total(Dice.DispAI);
        // The second argument runs 0,1,0,1,0. The two rolls with 1 go to the player's table and
        // the three with 0 to the computer's, and each roll adds one to its table's total.
        for (int i = 0; i < 5; i++)
            Dice.Roll(false, i % 2);
        int players = Total(Dice.Disp), computers = Total(Dice.DispAI);
        Assert.Equal(before + 2, players);
        Assert.Equal(beforeAI + 3, computers);

        GameRunner.Click("SettingsBtn");
        GameRunner.Click("DiceStatBtn");
        // The statistics open on the player's table; clicking AI switches to the computer's, and
        // each heading shows that table's total.
        Assert.Contains("\"Rolls: " + players + "\"", GameRunner.Screen());
        Assert.Contains(" | 6: ", GameRunner.Screen());
        GameRunner.Click("AI");
        Assert.Contains("\"Rolls: " + computers + "\"", GameRunner.Screen());
        GameRunner.Click("CloseStat");
        Assert.DoesNotContain("Rolls:", GameRunner.Screen());
    }

    /// <summary>
    /// Sums every cell of a jagged statistics table, giving the number of rolls recorded in it.
    /// </summary>
    static int Total(int[][] disp)
    {
        int n = 0;
        foreach (int[] row in disp)
            foreach (int c in row)
                n += c;
        return n;
    }
}

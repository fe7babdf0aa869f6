/*
 * Plays single games against the computer and in hot seat by clicks, reading the board back from
 * the screen's text. Board reduces a screen to its point labels, stripping the selection marks, so
 * positions can be compared before and after a step. HumanTurn waits until a chip is marked
 * "pick". SaveGame writes a chosen position to PlayerPrefs before SingleGameBtn is clicked, so the
 * game resumes from that position rather than the opening. Statistics are checked as changes
 * against StatisticSP values taken before the game, and one test also compares them with the
 * server's record.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// Games against the computer and hot seat, from the lobby by clicks.
public class SinglePlayerTests
{
    // The board's point labels as printed ("5: W2 pick" -> "5: W2").
    static string Board(string screen)
    {
        // Captures each quoted text that starts with digits and a colon; for example "\"5: W2
        // pick\"" becomes "5: W2", and the labels are joined with spaces into one comparable
        // string.
        return string.Join(" ", Regex.Matches(screen, "\"(\\d+:[^\"]*)\"").Cast<Match>()
            .Select(m => m.Groups[1].Value.Replace(" pick", "").Replace(" selected", "").Replace(" to", "")));
    }

    // Waits for the human's turn (a chip to pick) and returns the screen.
    static string HumanTurn()
    {
        // Polls up to 60 times at half a second, about 30 seconds of game time, and returns the
        // screen even on timeout, so the caller's own assertion is what fails.
        for (int i = 0; i < 60 && BoardPlayer.Marked(GameRunner.Screen(), "pick").Count == 0; i++)
            GameRunner.Run(0.5f);
        return GameRunner.Screen();
    }

    // A saved game against the computer, White (the human) to play; by default 6-5 with White on
    // 5 and 17, Black on 16 and 22, the rest borne off: the computer is far behind in the race.
    static void SaveGame(string white = "5,17", string black = "16,22", int d1 = 6, int d2 = 5)
    {
        INardiGame n = Nardi.Instance;
        // Resets the game before placing chips, so nothing from an earlier position survives.
        n.Init();
        // The chip strings are in H.Place's format, such as "5,17" by default or "0*15".
        H.Place(n, white, black);
        n.SetDices(d1, d2);
        n.FirstRoll = false;
        // IsHotseat false matches the "_hs_false" keys the position is saved under.
        n.IsHotseat = false;
        // The dice stored here match those given to SetDices, with no double offered.
        PlayerPrefs.SetString("savegamevar_hs_false", "{\"Dices\":[" + d1 + "," + d2 + "],\"DoubleState\":0,\"IsBeaver\":false}");
        // IgnoreAndPopulate leaves out members at their default values and fills them back in on
        // reading; PlayerPrefs.Save then writes both keys out.
        PlayerPrefs.SetString("savegameobj_hs_false", JsonConvert.SerializeObject((Nardi)n, Formatting.None, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate }));
        PlayerPrefs.Save();
    }

    [Fact]
    public void A_game_against_the_computer_is_played_to_its_result_and_counted_in_the_profile_and_on_the_server()
    {
        using (GameRunner.StartServer())
        {
            GameRunner.Start(GameRunner.NewDataFolder(), true);
            Assert.True(GameRunner.WaitFor("\"Player1\""), GameRunner.Screen());
            // Taken before the game so the checks hold whatever earlier tests have added.
            int games = StatisticSP.Games, wins = StatisticSP.Wins;
            GameRunner.Click("SingleGameBtn");
            Assert.True(BoardPlayer.PlayUntil("MATCH OVER", 3000), GameRunner.Screen());
            Assert.Contains("\"WINNER\"", GameRunner.Screen());
            Assert.Equal(games + 1, StatisticSP.Games);
            // The expected win count rises by one only when units[24] holds all 15 chips at the
            // end.
            Assert.Equal(wins + (Nardi.Instance.Board.units[24].Chips == 15 ? 1 : 0), StatisticSP.Wins);
            StandIn.Server.Player me = GameRunner.Server.Players[AfApi.UUID];
            // The server's counts arrive some time after the game ends, so this waits up to five
            // seconds for them.
            GameRunner.Until(() => me.Games == StatisticSP.Games, 5f);
            Assert.Equal(StatisticSP.Games, me.Games);
            Assert.Equal(StatisticSP.Wins, me.Wins);
            GameRunner.Run(2f);
            GameRunner.Click("MainMenu");
            GameRunner.Click("ProfileBtn");
            string screen = GameRunner.Screen();
            // Losses are derived as games minus wins, matching the profile's LOSSES line.
            foreach (string text in new[] { "WINS: " + StatisticSP.Wins, "MARS: " + StatisticSP.Mars, "LOSSES: " + (StatisticSP.Games - StatisticSP.Wins),
                "LOST MARS: " + StatisticSP.LoseMars, "GAMES: " + StatisticSP.Games, "WIN STREAK: " + StatisticSP.WinStreak })
                Assert.Contains("\"" + text + "\"", screen);
        }
    }

    [Fact]
    public void A_move_to_a_forbidden_point_is_refused_with_the_message()
    {
        string data = GameRunner.NewDataFolder();
        GameRunner.Start(data);
        // The position is saved after the game starts but before SingleGameBtn, so that click
        // resumes it.
        SaveGame();
        GameRunner.Click("SingleGameBtn");
        string before = Board(HumanTurn());
        GameRunner.Click("Point5");
        // With the default 6-5, the chip on 5 is offered only 10; the click on 11, five plus the
        // 6, is refused.
        Assert.Equal(new[] { 10 }, BoardPlayer.Marked(GameRunner.Screen(), "to"));
        GameRunner.Click("Point11");
        Assert.Contains("Higher dice must be played", GameRunner.Screen());
        Assert.Equal(before, Board(GameRunner.Screen()));
        // Two seconds of running clear the message.
        GameRunner.Run(2f);
        Assert.DoesNotContain("Higher dice must be played", GameRunner.Screen());
    }

    [Fact]
    public void A_step_is_undone()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        GameRunner.Click("SingleGameBtn");
        string before = Board(HumanTurn());
        // Undo stays disabled until a step has been made.
        Assert.Contains("[Button Undo (disabled)]", GameRunner.Screen());
        GameRunner.Click("Point" + BoardPlayer.Marked(GameRunner.Screen(), "pick")[0]);
        // The nearest point is one die's step.
        GameRunner.Click("Point" + BoardPlayer.Marked(GameRunner.Screen(), "to").Min());
        Assert.NotEqual(before, Board(GameRunner.Screen()));
        GameRunner.Click("Undo");
        Assert.Equal(before, Board(GameRunner.Screen()));
        Assert.NotEmpty(BoardPlayer.Marked(GameRunner.Screen(), "pick"));
    }

    [Fact]
    public void A_game_left_for_the_menu_comes_back_where_it_was()
    {
        // A name with no family name ends in its space.
        Application.persistentDataPath = GameRunner.NewDataFolder();
        // The trailing space must survive unchanged into the panel's name.
        PlayerPrefs.SetString("player_name", "Ayaz ");
        PlayerPrefs.Save();
        GameRunner.Start(Application.persistentDataPath);
        GameRunner.Click("SingleGameBtn");
        // The panel is looked up while the game is showing and held, so its name can be checked
        // after leaving for the menu.
        UIBotPanel panel = Object.FindObjectOfType<UIBotPanel>();
        HumanTurn();
        GameRunner.Click("Point" + BoardPlayer.Marked(GameRunner.Screen(), "pick")[0]);
        GameRunner.Click("Point" + BoardPlayer.Marked(GameRunner.Screen(), "to")[0]);
        string position = Board(HumanTurn());
        GameRunner.Click("MenuOn");
        GameRunner.Click("Resume");
        GameRunner.Click("MenuOn");
        // Logged captures what is logged during the click, so the end of the transition can be
        // counted.
        string told = GameRunner.Logged(() => GameRunner.Click("MainMenu"));
        Assert.Contains("[Button SingleGameBtn]", GameRunner.Screen());
        Assert.DoesNotContain("[Button Point0]", GameRunner.Screen());
        // The lobby's name reaches the game's panel, and the tables come back with one end of
        // the transition, not one a table.
        Assert.Equal("Ayaz ", panel.MeFullName.text);
        Assert.Single(Regex.Matches(told, "end_transition_scroll"));
        GameRunner.Click("SingleGameBtn");
        Assert.Equal(position, Board(GameRunner.Screen()));
        Assert.NotEmpty(BoardPlayer.Marked(GameRunner.Screen(), "pick"));
    }

    [Fact]
    public void A_game_quit_mid_way_comes_back_at_its_position()
    {
        string data = GameRunner.NewDataFolder();
        GameRunner.Start(data);
        GameRunner.Click("SingleGameBtn");
        HumanTurn();
        GameRunner.Click("Point" + BoardPlayer.Marked(GameRunner.Screen(), "pick")[0]);
        GameRunner.Click("Point" + BoardPlayer.Marked(GameRunner.Screen(), "to")[0]);
        string position = Board(HumanTurn());
        // The example's quit: the pause that the Unity player gives an app leaving the screen.
        Engine.Pause(true);
        GameRunner.Start(data);
        GameRunner.Click("SingleGameBtn");
        Assert.Equal(position, Board(GameRunner.Screen()));
    }

    [Fact]
    public void The_computer_drops_the_double_and_the_game_is_won_leaving_the_settings_as_they_were()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        int wins = StatisticSP.Wins;
        SaveGame();
        // The settings seen before the game keep their buttons after it.
        GameRunner.Click("SettingsBtn");
        GameRunner.Click("MainLobbyBtn");
        GameRunner.Click("SingleGameBtn");
        HumanTurn();
        GameRunner.Click("DoubleBet");
        Assert.Contains("DO TOU REALLY WANT TO OFFER DOUBLE?", GameRunner.Screen());
        GameRunner.Click("PositiveBtn");
        // Far behind in the race, the computer drops the double and the match ends at once, with
        // the human as winner.
        Assert.Contains("\"MATCH OVER\"", GameRunner.Screen());
        Assert.Contains("\"WINNER\"", GameRunner.Screen());
        Assert.Equal(wins + 1, StatisticSP.Wins);
        GameRunner.Run(2f);
        GameRunner.Click("MainMenu");
        // No ACCEPT dialog is left over from the double once back in the lobby.
        Assert.DoesNotContain("\"ACCEPT\"", GameRunner.Screen());
        GameRunner.Click("SettingsBtn");
        Assert.Contains("[Button DiceStatBtn]", GameRunner.Screen());
    }

    // White, all on its head, has no move with 6-6 (Black holds 6): the restored computer offers a
    // double, and declining it loses the game.
    [Fact]
    public void The_computers_double_declined_is_a_lost_game()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        int games = StatisticSP.Games, wins = StatisticSP.Wins;
        SaveGame("0*15", "6", 6, 6);
        GameRunner.Click("SingleGameBtn");
        // The restored position makes the computer offer its double straight away, so no HumanTurn
        // wait comes first.
        GameRunner.Click("RejectDouble");
        Assert.Contains("\"MATCH OVER\"", GameRunner.Screen());
        Assert.Equal(games + 1, StatisticSP.Games);
        Assert.Equal(wins, StatisticSP.Wins);
        // The lost game resets the win streak to 0.
        Assert.Equal(0, StatisticSP.WinStreak);
    }

    [Fact]
    public void The_cube_shows_a_taken_double_on_the_computers_side_and_goes_back_for_a_new_game()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        GameRunner.Click("SingleGameBtn");
        HumanTurn();
        GameRunner.Click("DoubleBet");
        GameRunner.Click("PositiveBtn");
        UIBotPanel panel = Object.FindObjectOfType<UIBotPanel>();
        // After the double is taken, the cube sits under OppCube showing Multi[1].
        Assert.Same(panel.OppCube, panel.Cube.parent);
        Assert.Same(panel.Multi[1], panel.Multiplicator.sprite);
        GameRunner.Click("Restart");
        // Restart asks for confirmation; once it is accepted the cube returns to DefaultCube with
        // Multi[0].
        GameRunner.Click("PositiveBtn");
        Assert.Same(panel.DefaultCube, panel.Cube.parent);
        Assert.Same(panel.Multi[0], panel.Multiplicator.sprite);
    }

    [Fact]
    public void With_the_colour_set_to_Black_the_players_chips_are_black()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        GameRunner.Click("SettingsBtn");
        // One click on the slider switches the colour to Black.
        GameRunner.Click("ColorSlider");
        GameRunner.Click("MainLobbyBtn");
        GameRunner.Click("SingleGameBtn");
        string screen = HumanTurn();
        Assert.Contains("\"Black\"", screen);
        // The player's 15 black chips on point 0 are the ones offered to pick.
        Assert.Contains("\"0: B15 pick\"", screen);
    }

    [Fact]
    public void In_hot_seat_both_sides_move_by_clicks()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        GameRunner.Click("PvPBtn");
        GameRunner.Click("HotSeatBtn");
        // In hot seat the double button is disabled from the start.
        Assert.Contains("[Button DoubleBet (disabled)]", GameRunner.Screen());
        // PlayUntil moves for both sides, since neither is the computer.
        Assert.True(BoardPlayer.PlayUntil("MATCH OVER", 4000), GameRunner.Screen());
        Assert.True(Nardi.Instance.IsHotseat);
        Assert.Contains(" won!", GameRunner.Screen());
    }
}

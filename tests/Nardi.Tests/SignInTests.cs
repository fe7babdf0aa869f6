using System;
using System.IO;
using System.Linq;
using com.playGenesis.VkUnityPlugin;
using StandIn.Server;
using UnityEngine;
using Xunit;

// Sign-in with VK and Facebook from the profile screen by clicks, against the stand-in server. The
// sign-in stand-ins answer from the profile files that each test writes to its own folder (none: the
// sign-in fails).
public class SignInTests : IDisposable
{
    static string Me { get { return AfApi.UUID; } }
    readonly string folder = GameRunner.NewDataFolder();
    readonly IDisposable server = GameRunner.StartServer();

    public SignInTests()
    {
        Environment.SetEnvironmentVariable("VK_PROFILE", Path.Combine(folder, "vk.json"));
        Environment.SetEnvironmentVariable("FB_PROFILE", Path.Combine(folder, "fb.json"));
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("VK_PROFILE", null);
        Environment.SetEnvironmentVariable("FB_PROFILE", null);
        server.Dispose();
    }

    void Write(string file, object profile)
    {
        File.WriteAllText(Path.Combine(folder, file), System.Text.Json.JsonSerializer.Serialize(profile));
    }

    // The game started as a guest against the server, on the profile screen.
    static void StartAtProfile()
    {
        GameRunner.Start(GameRunner.NewDataFolder(), true);
        Assert.True(GameRunner.WaitFor("\"Player1\""), GameRunner.Screen());
        GameRunner.Click("ProfileBtn");
    }

    [Fact]
    public void Signing_in_with_VK_shows_the_name_binds_the_account_and_shares()
    {
        Write("vk.json", new { id = 1001, first_name = "Ivan", last_name = "Petrov" });
        StartAtProfile();
        int inits = 0;
        GameRunner.Server.Log = s => { if (s.StartsWith("init ") && s.Contains("Ivan Petrov")) System.Threading.Interlocked.Increment(ref inits); };
        GameRunner.Click("VKLoginBtn");
        Assert.True(GameRunner.WaitFor("\"Ivan Petrov\""), GameRunner.Screen());
        Assert.True(GameRunner.WaitFor("[Button VKLogoutBtn]"), GameRunner.Screen());
        Assert.Equal("1001", GameRunner.Server.Players[Me].AccId);
        Assert.Equal((int)AuthType.VK, GameRunner.Server.Players[Me].AccType);
        GameRunner.Click("ShareBtn");
        Assert.Contains("\"Share successfull\"", GameRunner.Screen());
        GameRunner.Click("OkBtn");
        Assert.Contains("[Button ShareBtn]", GameRunner.Screen());
        // With VK's session ended meanwhile, the share signs in again and posts.
        VkApi.CurrentToken = new VKToken();
        GameRunner.Click("ShareBtn");
        Assert.Contains("\"Share successfull\"", GameRunner.Screen());
        // One sign-in, one init.
        Assert.Equal(1, inits);
    }

    [Fact]
    public void Signing_in_with_Facebook_shows_the_name_binds_the_account_and_opens_the_friends()
    {
        Write("fb.json", new { id = "5550001", first_name = "John", last_name = "Smith", picture = new { data = new { url = "" } } });
        StartAtProfile();
        GameRunner.Click("FBLoginBtn");
        Assert.True(GameRunner.WaitFor("\"John Smith\""), GameRunner.Screen());
        Assert.True(GameRunner.WaitFor("[Button FBLogoutBtn]"), GameRunner.Screen());
        Assert.Equal("5550001", GameRunner.Server.Players[Me].AccId);
        Assert.Equal((int)AuthType.FB, GameRunner.Server.Players[Me].AccType);
        // A user with no friends opens the friends screen.
        GameRunner.Click("FriendsBtn");
        Assert.Contains("[Button SelectInviteBtn]", GameRunner.Screen());
    }

    [Fact]
    public void Signing_in_on_the_account_screen_binds_the_account_and_Back_returns_to_the_settings()
    {
        Write("vk.json", new { id = 1001, first_name = "Ivan", last_name = "Petrov" });
        Write("fb.json", new { id = "5550001", first_name = "John", last_name = "Smith", picture = new { data = new { url = "" } } });
        GameRunner.Start(GameRunner.NewDataFolder(), true);
        Assert.True(GameRunner.WaitFor("\"Player1\""), GameRunner.Screen());
        GameRunner.Click("SettingsBtn");
        GameRunner.Click("AccountBtn");
        GameRunner.Click("Facebook");
        GameRunner.Until(() => GameRunner.Server.Players[Me].AccId == "5550001");
        Assert.Equal((int)AuthType.FB, GameRunner.Server.Players[Me].AccType);
        // The buttons, disabled while signing in, come back when the answer has come.
        Assert.True(GameRunner.WaitFor("[Button Facebook]"), GameRunner.Screen());
        Assert.Contains("[Button VKontakte]", GameRunner.Screen());
        GameRunner.Click("VKontakte");
        GameRunner.Until(() => GameRunner.Server.Players[Me].AccId == "1001");
        Assert.Equal((int)AuthType.VK, GameRunner.Server.Players[Me].AccType);
        GameRunner.Click("Back");
        Assert.DoesNotContain("[Button VKontakte]", GameRunner.Screen());
        // The settings take their buttons again.
        GameRunner.Click("AccountBtn");
        Assert.Contains("[Button VKontakte]", GameRunner.Screen());
    }

    [Fact]
    public void A_failed_sign_in_brings_the_buttons_back_and_the_game_goes_on_as_a_guest()
    {
        StartAtProfile();
        // The failure comes on the next frame, well within the second that a click runs; its
        // message's OK brings the buttons back. The first VK sign-in finds a session left from before
        // that VK no longer takes, the second none.
        VkApi.CurrentToken = new VKToken { user_id = "1001", access_token = "expired" };
        foreach (string button in new[] { "VKLoginBtn", "VKLoginBtn", "FBLoginBtn" })
        {
            GameRunner.Click(button);
            GameRunner.Click("OkBtn");
            Assert.Contains("[Button " + button + "]", GameRunner.Screen());
        }
        Assert.Contains("\"Player1\"", GameRunner.Screen());
        Assert.Equal("", GameRunner.Server.Players[Me].AccId);
        GameRunner.Click("MainLobbyBtn");
        GameRunner.Click("SingleGameBtn");
        Assert.True(GameRunner.WaitFor("[Button Point0"), GameRunner.Screen());
    }

    [Fact]
    public void Logout_unbinds_the_account_and_returns_to_a_guest_profile()
    {
        Write("vk.json", new { id = 1001, first_name = "Ivan", last_name = "Petrov" });
        StartAtProfile();
        GameRunner.Click("VKLoginBtn");
        Assert.True(GameRunner.WaitFor("[Button VKLogoutBtn]"), GameRunner.Screen());
        GameRunner.Click("VKLogoutBtn");
        Assert.True(GameRunner.WaitFor("[Button VKLoginBtn]"), GameRunner.Screen());
        Assert.Contains("[Button FBLoginBtn]", GameRunner.Screen());
        Assert.DoesNotContain("VKLogoutBtn", GameRunner.Screen());
        Assert.Equal("", GameRunner.Server.Players[Me].AccId);
        Assert.Equal(0, GameRunner.Server.Players[Me].AccType);
        Assert.True(GameRunner.WaitFor("\"Player1\""), GameRunner.Screen());
        Assert.DoesNotContain("Ivan Petrov", GameRunner.Screen());
    }

    [Fact]
    public void The_VK_friends_are_imported_and_the_others_listed_for_invitation()
    {
        Write("vk.json", new { id = 1001, first_name = "Ivan", last_name = "Petrov", friends = new object[] {
            new { id = 2002, first_name = "Olga", last_name = "Smirnova", app = true },
            new { id = 2003, first_name = "Boris", last_name = "Orlov" },
            new { id = 2004, first_name = "Gone", last_name = "Away", deactivated = "deleted" } }
            .Concat(Enumerable.Range(1, 20).Select(i => new { id = 3000 + i, first_name = "Friend", last_name = "No" + i })) });
        StartAtProfile();
        lock (GameRunner.Server.Sync)
        {
            Player olga = GameRunner.Server.GetOrAddPlayer("olga-device");
            olga.AccType = (int)AuthType.VK;
            olga.AccId = "2002";
        }
        GameRunner.Click("VKLoginBtn");
        Assert.True(GameRunner.WaitFor("[Button VKLogoutBtn]"), GameRunner.Screen());
        // The invite tab opened before VK has answered shows no list yet, and no error.
        string logged = GameRunner.Logged(() =>
        {
            Engine.Click("FriendsBtn");
            GameRunner.Click("SelectInviteBtn");
        });
        Assert.DoesNotContain("Exception", logged);
        GameRunner.Until(() => GameRunner.Server.Players[Me].Friends.Contains("olga-device"));
        Assert.Contains("olga-device", GameRunner.Server.Players[Me].Friends);
        GameRunner.Click("SelectInviteBtn");
        Assert.True(GameRunner.WaitFor("\"Boris Orlov\""), GameRunner.Screen());
        Assert.DoesNotContain("Gone Away", GameRunner.Screen());
        Assert.DoesNotContain("Olga Smirnova", GameRunner.Screen());
        // A friend invited from the 21st row stays off the list when the tab is opened again.
        GameRunner.Click("invite", 21);
        GameRunner.Click("SelectFriendsBtn");
        GameRunner.Click("SelectInviteBtn");
        Assert.Contains("\"Friend No19\"", GameRunner.Screen());
        Assert.DoesNotContain("\"Friend No20\"", GameRunner.Screen());
    }
}

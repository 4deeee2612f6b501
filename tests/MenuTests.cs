/*
 * Tests of the start menu: when the client connects and what happens when it cannot, login errors
 * and success, special characters in the fields, automatic login for a returning player, panel
 * switching and the loading screen. Each test begins in Menu_p with empty PlayerPrefs and drives
 * the menu through typed commands and frames.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : Harness
{
    [Fact]
    public void StartConnectsTheClientAboutASecondLater()
    {
        // No Client exists half a second in, yet one is connected within the next three seconds,
        // which bounds when the client is created.
        Frames(0.5);
        Assert.Null(UnityEngine.Object.FindObjectOfType<Client>());
        Until(() => Cmd("Client.isConnected") == "True", 3);
    }

    [Fact]
    public void WithoutAServerTheMenuKeepsRunningAndLogsTheFailure()
    {
        int port = AppConst.port;
        TextWriter console = Console.Out;
        var log = new StringWriter();
        // Points the client at a port other than GAME_PORT's 9400 and captures the console; the
        // finally block restores both so later tests connect normally.
        AppConst.port = 9399;
        Console.SetOut(log);
        try { Frames(1.5); }
        finally { AppConst.port = port; Console.SetOut(console); }
        Assert.Equal("False", Cmd("Client.isConnected"));
        Assert.Contains("Socket error", log.ToString());
        Assert.Equal("Menu_p", Cmd("scene"));
    }

    [Fact]
    public void LogInChecksThePairAndKeepsTheUser()
    {
        Until(() => Cmd("Client.isConnected") == "True");
        Cmd("Login.inputPlayerEmail.text = \"alice@example.com\"");
        Cmd("Login.inputPlayerPassword.text = \"wrong\"");
        Cmd("Login.loginToDBWrapper()");
        // A wrong password shows the server's error, and a further 0.2 s of frames confirms that
        // the scene does not change.
        Until(() => Cmd("Login.errorInText.text") == "Email or Password isn't correct");
        Frames(0.2);
        Assert.Equal("Menu_p", Cmd("scene"));

        LogIn("alice@example.com", "alice123");
        // A successful login stores the token, the name, level 3 and a positive chip count.
        Assert.NotEqual(string.Empty, AppSharedPreferences.getAccessToken());
        Assert.Equal("Alice", AppSharedPreferences.getName());
        Assert.Equal(3, PlayerPrefs.GetInt("level"));
        Assert.True(PlayerPrefs.GetInt("chips") > 0);
    }

    [Fact]
    public void AQuoteOrBackslashInAFieldStillGetsTheServersAnswer()
    {
        Until(() => Cmd("Client.isConnected") == "True");
        Login login = UnityEngine.Object.FindObjectOfType<Login>();
        // A quote and a backslash in the fields must still reach the server as a request it can
        // answer, which shows up here as the ordinary error text.
        login.inputPlayerEmail.text = "a\"b\\c@example.com";
        login.inputPlayerPassword.text = "p\"w\\";
        login.loginToDBWrapper();
        Until(() => login.errorInText.text == "Email or Password isn't correct");
    }

    [Fact]
    public void AReturningPlayerGoesStraightToGameType()
    {
        LogIn("alice@example.com", "alice123");
        // Resets the engine but reloads PlayerPrefs from storage, so the token saved by the login
        // is present and the menu moves on by itself within 4 s.
        EngineHost.Reset();
        PlayerPrefs.Reload();
        EngineHost.LoadScene("Menu_p");
        Until(() => Cmd("scene") == "GameType", 4);
    }

    [Fact]
    public void MenuPanelsSwitchAndTheOrientationFlips()
    {
        Frames(0.1);
        Cmd("MainMenu.toggleLogin()");
        Assert.Equal("True", Cmd("MainMenu.LoginPanel.gameObject.activeSelf"));
        Assert.Equal("False", Cmd("MainMenu.MainPanel.gameObject.activeSelf"));
        Cmd("MainMenu.toggleSignUp()");
        Assert.Equal("True", Cmd("MainMenu.signUpPanel.gameObject.activeSelf"));
        Assert.Equal("False", Cmd("MainMenu.LoginPanel.gameObject.activeSelf"));

        int portrait = PlayerPrefs.GetInt("portrait", 1);
        Cmd("MainMenu.switchOrientation()");
        Frames(0.1);
        // The orientation flag flips between 0 and 1; it is read with a default of 1 both before
        // and after.
        Assert.Equal(1 - portrait, PlayerPrefs.GetInt("portrait", 1));
        Assert.Equal("True", Cmd("MainMenu.MainPanel.gameObject.activeSelf"));
    }

    [Fact]
    public void TheLoadingPanelShowsWhileBusyAndHidesAfterTheReply()
    {
        Until(() => Cmd("Client.isConnected") == "True");
        Cmd("Login.inputPlayerEmail.text = \"nobody@example.com\"");
        Cmd("Login.loginToDBWrapper()");
        // A single frame after the login call the loading screen is already visible; once the
        // error text arrives, one more frame hides it.
        EngineHost.Step();
        Assert.Equal("True", Cmd("LoadingScreen.loadingScreen.activeSelf"));
        Until(() => Cmd("Login.errorInText.text") != string.Empty);
        EngineHost.Step();
        Assert.Equal("False", Cmd("LoadingScreen.loadingScreen.activeSelf"));
    }
}

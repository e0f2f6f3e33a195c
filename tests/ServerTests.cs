/*
 * Tests the register and code-unlock messages against an in-process GameServer. The constructor
 * picks a free port, points CRICKET_API_HOST at it and sends console output to a buffer, and
 * Dispose undoes all three, so each test gets its own port and output. Tests start the server only
 * when needed, which lets one test register while nothing is listening and then start the server
 * before restarting from the same save. Server requests are checked by searching the printed text.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>
/// The register and unlock messages against the game-server stand-in, run in-process on a free port that
/// CRICKET_API_HOST points the game at; what the server prints is kept to check the requests it got.
/// </summary>
public class ServerTests : IDisposable
{
    private readonly int port;
    /// <summary>
    /// The old value is read when the field is set, before the constructor changes the variable, so
    /// Dispose can restore it.
    /// </summary>
    private readonly string oldHost = Environment.GetEnvironmentVariable("CRICKET_API_HOST");
    private readonly TextWriter oldOut = Console.Out;
    private readonly StringWriter printed = new StringWriter();
    private GameServer server;

    public ServerTests()
    {
        // Binding port 0 lets the system pick a free port; the listener is stopped so the server
        // can bind that port afterwards.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Environment.SetEnvironmentVariable("CRICKET_API_HOST", "http://127.0.0.1:" + port);
        // The synchronized wrapper serializes writes into the buffer, so output printed from other
        // threads does not interleave.
        Console.SetOut(TextWriter.Synchronized(printed));
    }

    public void Dispose()
    {
        // The server exists only if the test started it, hence the null check.
        server?.Stop();
        Console.SetOut(oldOut);
        Environment.SetEnvironmentVariable("CRICKET_API_HOST", oldHost);
    }

    private void StartServer()
    {
        server = new GameServer();
        server.Start(port);
    }

    private static Profile StartAtTitle(string save = null)
    {
        TestGame.Start(save);
        if (!TestGame.Find<ScreenTitle>().Enabled)
        {
            // Only a first run shows club selection. Picking Strikers here is where the "Adelaide
            // Strikers" club in the register request comes from.
            TestGame.Find<ScreenTeamSelectTournament>().ButtonStrikers_OnClick();
            TestGame.RunUntil(() => TestGame.Find<ScreenTitle>().Enabled, 5f);
        }
        return ProfileManager.Instance.Profile;
    }

    [Fact]
    public void TheRegisterFormSendsToTheServerStoresTheIdAndOpensTheCodes()
    {
        StartServer();
        Profile profile = StartAtTitle();
        TestGame.Find<ScreenTitle>().ButtonRegister_OnClick();
        TestGame.Run(1f);
        ScreenRegister form = TestGame.Find<ScreenRegister>();
        form.FirstName.text = "Ann";
        form.LastName.text = "Lee";
        form.EmailAddress.text = "ann-at-example";
        form.Age.text = "30";
        form.Terms.isOn = true;

        form.ButtonConfirm_OnClick();
        // A badly formed email shows the form-level error, and no message is queued for sending.
        Assert.Equal("Please correct errors in the red fields of the form.", form.ErrorPanelText.text);
        Assert.Null(profile.UnsentRegisterMessage);

        form.EmailAddress.text = "ann@example.com";
        form.Age.text = "thirty";
        form.ButtonConfirm_OnClick();
        // A non-numeric age tints that field (1, 0.5, 0.5) and still queues nothing.
        Assert.Equal(new UnityEngine.Color(1f, 0.5f, 0.5f), form.Age.GetComponent<UnityEngine.UI.Image>().color);
        Assert.Null(profile.UnsentRegisterMessage);

        form.Age.text = "30";
        form.GenderInfo.value = 1;
        // GenderInfo value 1 is sent as "Female". The server's reply sets UserID to 1 and opens
        // the codes screen.
        form.ButtonConfirm_OnClick();
        ScreenCodes codes = TestGame.Find<ScreenCodes>();
        TestGame.RunUntil(() => profile.UserID == 1 && codes.Enabled, 10f);
        Assert.Contains("POST /game/user/create {\"FirstName\":\"Ann\",\"LastName\":\"Lee\",\"Email\":\"ann@example.com\",\"Club\":\"Adelaide Strikers\",\"Gender\":\"Female\"", printed.ToString());

        codes.EnableCodes_OnValueChanged(false);
        // Turning codes off dims their panel to 0.25, and the choice is saved when Back returns to
        // the title.
        Assert.Equal(0.25f, codes.CodesParent.alpha);
        codes.ButtonBack_OnClick();
        TestGame.RunUntil(() => TestGame.Find<ScreenTitle>().Enabled, 5f);
        Profile saved = ProfileManager.Load();
        Assert.Equal(1, saved.UserID);
        Assert.False(saved.Codes.Enabled);
    }

    [Fact]
    public void ARegistrationMadeWhileTheServerIsDownIsSentAtTheNextStart()
    {
        string save = TestGame.NewSaveFolder();
        Profile profile = StartAtTitle(save);
        profile.UnsentRegisterMessage = new RegisterMessage { Email = "bob@example.com" };
        // No server is running, so the send fails: UserID stays -1 and the message is kept for the
        // save.
        profile.TrySendMessages();
        TestGame.Run(2f);
        ProfileManager.Instance.Save(profile);
        Assert.Equal(-1, profile.UserID);

        StartServer();
        profile = StartAtTitle(save);
        // The restart loads the saved message and sends it once the server is up. The reply clears
        // the message and sets UserID to 1.
        TestGame.RunUntil(() => profile.UserID == 1, 10f);
        Assert.Null(profile.UnsentRegisterMessage);
        Assert.Contains("bob@example.com", printed.ToString());
    }

    [Fact]
    public void ACodeUnlockedBeforeRegisteringReachesTheServerWithTheIdItGave()
    {
        StartServer();
        Profile profile = StartAtTitle();
        int hash = "test-only-code".ToHash(true);
        // A code is registered under its hash with a 0.05 batting value; the feedback shows it as
        // "5%".
        profile.Codes.GameCodes.Add(hash, new Codes.GameCode(0.05f, Codes.CodeType.Batting));
        ScreenCodes codes = TestGame.Find<ScreenCodes>();
        codes.Enable();

        codes.InputCode.text = "no-such-test-code";
        codes.ButtonConfirm_OnClick();
        Assert.Equal("Invalid Code", codes.Feedback.text);
        // Mixed case still unlocks the code, and entering it again in lower case reports it as
        // already unlocked.
        codes.InputCode.text = "Test-Only-Code";
        codes.ButtonConfirm_OnClick();
        Assert.Equal("Unlocked 5% power to Batting", codes.Feedback.text);
        Assert.Equal(0.05f, codes.BattingPower.fillAmount);
        codes.InputCode.text = "test-only-code";
        codes.ButtonConfirm_OnClick();
        Assert.Equal("Code Already Unlocked", codes.Feedback.text);

        TestGame.Run(1f);
        // Before registering, the queued unlock carries userid -1.
        Assert.Equal(-1, profile.UnsentCodeMessages[hash].userid);
        profile.UnsentRegisterMessage = new RegisterMessage();
        // Once registration succeeds, the queued unlock is sent with the new id 1 and the code
        // text as first typed.
        profile.TrySendMessages();
        TestGame.RunUntil(() => profile.UnsentCodeMessages.Count == 0, 10f);
        Assert.Contains("POST /game/unlock/create {\"userid\":1,\"code\":\"Test-Only-Code\"}", printed.ToString());
    }
}

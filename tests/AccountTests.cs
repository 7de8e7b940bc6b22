/*
 * Drives the game end to end for accounts. Each [Fact] hands its own type and a static method name
 * to Isolated.Run. That method steers a Play session with text commands such as click, type, wait,
 * frames and remote api, then checks the text from Screen() and the fields of GameData and
 * PlayerData. Play.Online(name) is used where a test expects to begin with a named player.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Accounts, lobby, charge, rename and settings.
public class AccountTests
{
    /// <summary>
    /// Cuts one page out of the screen dump: the "== page" header line plus the following lines
    /// that start with two spaces, stopping at the first line that does not. If the page is absent
    /// it gives an empty string, so a Contains check on it fails. For "== Alert\n  info_txt: x\n==
    /// Next\n" it returns the first two lines.
    /// </summary>
    static string Section(string screen, string page) => Regex.Match(screen, "== " + page + "\n(  .*\n)*").Value;

    [Fact]
    public void MultiPlayerMakesANamedAccountAndReachesTheLobby() => Isolated.Run(typeof(AccountTests), nameof(EnterMultiplayer));

    static void EnterMultiplayer()
    {
        // A fresh session must show the name input and count as a new account before anything is
        // typed.
        var play = new Play();
        play.Do("click multi_btn");
        Assert.Contains("input_txt", play.Screen());
        Assert.True(GameData.IsNewAccount);
        play.Do("type input_txt Commander", "click login_btn", "wait 1");
        string screen = play.Screen();
        Assert.Contains("== LobbyPage", screen);
        Assert.Contains("name_txt: Commander", screen);
        Assert.Equal("US", GameData.user.country);
        Assert.Equal(GameData.user.username, GameData.account);
        Assert.True(PhotonNetwork.insideLobby);
        Assert.True(TNet.TNManager.isConnected);
    }

    [Fact]
    public void LobbyChecksInRanksRenamesAndLeaves() => Isolated.Run(typeof(AccountTests), nameof(Lobby));

    static void Lobby()
    {
        var play = Play.Online("Captain");
        Assert.Contains("== CheckInWin", play.Screen());
        // The check-in closes its window, and gold_txt shows 110 after a single frame without any
        // wait.
        play.Do("click btn_checkIn", "frames 1");
        Assert.Equal(110, GameData.user.gold);
        Assert.DoesNotContain("== CheckInWin", play.Screen());
        Assert.Contains("gold_txt: (g) 110", play.Screen());

        play.Do("click leaderboard_btn");
        string board = Section(play.Screen(), "Leaderboard");
        Assert.Contains("no: 1.", board);
        // Pulls every win count from the leaderboard section in screen order. Equal compares them
        // element by element with a sorted copy, so the board must list wins from highest to
        // lowest.
        int[] wins = Regex.Matches(board, @"win: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.NotEmpty(wins);
        Assert.Equal(wins.OrderByDescending(w => w), wins);

        // Renaming costs gold: 110 before and 60 after, so 50 is taken. This is the same price
        // that Names expects in its item-cost message.
        play.Do("click Leaderboard/btn_close", "wait 1", "click namebtn", "wait 1", "type code_txt Major", "click NameWin/btn", "wait 1");
        string screen = play.Screen();
        Assert.Contains("name_txt: Major", screen);
        Assert.Contains("gold_txt: (g) 60", screen);
        Assert.DoesNotContain("== NameWin", screen);

        play.Do("click leaveLobby_btn", "wait 1");
        Assert.Contains("== StartPage", play.Screen());
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void ChargeTurnsCrystalsIntoGoldAndBobsWhenShort() => Isolated.Run(typeof(AccountTests), nameof(Charge));

    static void Charge()
    {
        var play = Play.Online("Banker");
        // The first charge spends crystals for gold. The asserts give 10 crystals left and 200
        // gold, and the result text names 10 crystals for 100 gold.
        play.Do("click gold_box", "wait 1", "click btn_charge1", "wait 1");
        Assert.Equal(10, GameData.user.crystal);
        Assert.Equal(200, GameData.user.gold);
        Assert.Contains("result_txt: " + Localization.Format("charge-gold", "(c) 10", "(g) 100"), play.Screen());
        Transform crystals = UnityEngine.Object.FindObjectOfType<ChargeWin>().crystal_txt.transform;
        Assert.Equal(1f, crystals.localScale.x);
        // With too few crystals the second charge leaves the count at 10 and instead scales
        // crystal_txt above 1 within two frames.
        play.Do("click btn_charge2", "frames 2");
        Assert.True(crystals.localScale.x > 1f);
        play.Do("wait 1");
        Assert.Equal(10, GameData.user.crystal);
    }

    [Fact]
    public void SettingsLogInBindAndLogOut() => Isolated.Run(typeof(AccountTests), nameof(Settings));

    static void Settings()
    {
        var play = new Play();
        string id = play.Account();
        // The server gets the name, country and email login before the UI opens Settings, so the
        // client only learns them by logging in.
        play.Do("remote api update_country id=" + id + " name=Scout country=US", "remote api bind_account id=" + id + " email=scout@example.com password=secret");
        play.Do("click score_btn", "wait 1");
        Assert.Contains("account_txt: " + Localization.Get("account"), play.Screen());
        play.Do("click bing_btn", "wait 1");
        Assert.Contains("email = \"" + Localization.Get("account-tip") + "\"", play.Screen());
        // An email without a password neither logs in nor raises an Alert.
        play.Do("type email scout@example.com", "click LoginWin/btn", "wait 1");
        Assert.False(GameData.IsLogin);
        Assert.DoesNotContain("== Alert", play.Screen());
        play.Do("type pwd secret", "click LoginWin/btn", "wait 1");
        Assert.Contains("== LobbyPage", play.Screen());
        Assert.Equal(id, GameData.user.id);

        play.Do("click leaveLobby_btn", "wait 1", "click score_btn", "wait 1");
        Assert.Contains("account_txt: Scout", play.Screen());
        Assert.Contains("Email: scout@example.com", play.Screen());
        play.Do("click bing_btn", "wait 1", "type phone 5550100", "type BindWin/pwd newpass", "click BindWin/btn", "wait 1");
        Assert.Equal("5550100", GameData.user.phone);
        Assert.DoesNotContain("== BindWin", play.Screen());

        // After logout the settings page hides logout_btn. Entering multiplayer again reaches the
        // lobby with the same id, so no new account is made.
        play.Do("click logout_btn");
        Assert.False(GameData.IsLogin);
        Assert.DoesNotContain("logout_btn", play.Screen());
        play.Do("click back_btn", "wait 1");
        Assert.Contains("== StartPage", play.Screen());
        play.Do("click multi_btn", "wait 1");
        Assert.Contains("== LobbyPage", play.Screen());
        Assert.Equal(id, GameData.user.id);
    }

    [Fact]
    public void SettingsLoginWithAnUnknownAccountIsRefused() => Isolated.Run(typeof(AccountTests), nameof(UnknownLogin));

    static void UnknownLogin()
    {
        var play = new Play();
        play.Do("click score_btn", "wait 1", "click bing_btn", "wait 1", "type email nobody@example.com", "type pwd secret", "click LoginWin/btn", "wait 1");
        // The server's refusal reaches the Alert as the HTTP status line with its reason text.
        Assert.Contains("info_txt: HTTP/1.1 404 Unknown account", Section(play.Screen(), "Alert"));
        Assert.False(GameData.IsLogin);
    }

    [Fact]
    public void UpgradeCheckStopsOnlyOlderBuilds() => Isolated.Run(typeof(AccountTests), nameof(Upgrade));

    static void Upgrade()
    {
        var play = new Play();
        BuildSettings bs = BuildSettings.instance;
        // A bundle version of 0.9 counts as outdated: multi_btn then yields a Dialog line and
        // never reaches the name input.
        bs.BundleVersion = "0.9";
        Assert.Contains("Dialog:", play.Do("click multi_btn", "wait 1"));
        Assert.False(GameData.IsLogin);
        Assert.DoesNotContain("input_txt", play.Screen());

        // Sets the local version and build, then asks UpgradeTest about the given newest version
        // and build; it returns true when the local build is not older. The cases show that
        // version parts compare as numbers, so 1.9 is older than 1.10, and the build only decides
        // when the versions are equal.
        Func<string, string, string, string, bool> newest = (v, b, nv, nb) =>
        {
            bs.BundleVersion = v;
            bs.BundleBuild = b;
            return MobileNative.UpgradeTest("", "", "", "", nv, nb);
        };
        Assert.False(newest("1.0", "1", "1.0", "2"));
        Assert.False(newest("1.9", "9", "1.10", "1"));
        Assert.True(newest("1.0", "1", "1.0", "1"));
        Assert.True(newest("1.10", "1", "1.9", "5"));
    }

    [Fact]
    public void NamesUnderThreeCharactersSensitiveOrUnaffordableAreRefused() => Isolated.Run(typeof(AccountTests), nameof(Names));

    static void Names()
    {
        var play = new Play();
        // A name under three characters gets type-des. A name with a sensitive word gets
        // sensitiveword, leaves nickname empty and keeps the login button on screen.
        play.Do("click multi_btn", "type input_txt ab", "click login_btn", "wait 1");
        Assert.Contains("info_txt: " + Localization.Get("type-des"), play.Screen());
        play.Do("type input_txt TheAdmin", "click login_btn", "wait 1");
        Assert.Contains("info_txt: " + Localization.Get("sensitiveword"), play.Screen());
        Assert.Equal("", GameData.user.nickname);
        Assert.Contains("login_btn", play.Screen());

        play.Do("type input_txt Private", "click login_btn", "wait 1", "click btn_checkIn", "click namebtn", "wait 1", "type code_txt xy", "click NameWin/btn");
        Assert.Contains("info_txt: " + Localization.Get("type-des"), Section(play.Screen(), "NameWin"));
        play.Do("type code_txt bitch", "click NameWin/btn");
        Assert.Contains("info_txt: " + Localization.Get("sensitiveword"), Section(play.Screen(), "NameWin"));
        // One gold below the rename price of 50, so this attempt is refused with item-cost and the
        // nickname stays unchanged.
        GameData.user.gold = 49;
        play.Do("type code_txt min", "click NameWin/btn", "wait 1");
        Assert.Contains("info_txt: " + Localization.Format("item-cost", 50), Section(play.Screen(), "NameWin"));
        Assert.Equal("Private", GameData.user.nickname);
    }

    [Fact]
    public void QueuedRequestShowsLoadingAndARefusalReachesTheAlert() => Isolated.Run(typeof(AccountTests), nameof(Refusal));

    static void Refusal()
    {
        var play = Play.Online("Spender");
        string id = GameData.user.id;
        play.Do("remote api morale id=" + id + " targetId=" + id + " num=100");
        string error = null;
        // Calls the rename request directly. Success writes "ok" into error and failure writes the
        // error text, so the 403 check tells the two apart. A Loading object exists while the
        // request waits and is gone after one Session.Frame.
        CloudNet.ReName("Broke", s => error = "ok", e => error = e);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Loading>());
        Session.Frame();
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Loading>());
        Assert.Contains("403", error);

        // The same refusal through the UI must show in the Alert section and leave the nickname as
        // before.
        play.Do("click namebtn", "wait 1", "type code_txt Broke", "click NameWin/btn");
        Assert.Contains("info_txt: HTTP/1.1 403", Section(play.Screen(), "Alert"));
        Assert.Equal("Spender", GameData.user.nickname);
    }

    [Fact]
    public void BindNeedsAValidEmailAndAPassword() => Isolated.Run(typeof(AccountTests), nameof(Bind));

    static void Bind()
    {
        // IsEmail is a private instance method, so it is reached by reflection on a bare BindWin.
        // The cases demand an @ and no spaces. The domain must be either dotted with a last part
        // of at least two letters, or a bracketed IP literal.
        MethodInfo isEmail = typeof(BindWin).GetMethod("IsEmail", BindingFlags.NonPublic | BindingFlags.Instance);
        Func<string, bool> ok = s => (bool)isEmail.Invoke(new BindWin(), new object[] { s });
        Assert.True(ok("a@b.co"));
        Assert.True(ok("first.last-1@mail.example.org"));
        Assert.True(ok("x@[10.0.0.1]"));
        Assert.False(ok(""));
        Assert.False(ok("no-at.example.com"));
        Assert.False(ok("a@b"));
        Assert.False(ok("a@b.c"));
        Assert.False(ok("a b@c.com"));

        var play = Play.Online("Binder");
        // A malformed address shows email-error in the window.
        play.Do("click leaveLobby_btn", "wait 1", "click score_btn", "wait 1", "click bing_btn", "wait 1", "type email bad-address", "click BindWin/btn");
        Assert.Contains("info_txt: " + Localization.Get("email-error"), play.Screen());
        // A valid address with no password binds nothing: email stays empty and no Alert is
        // raised.
        play.Do("type email binder@example.com", "click BindWin/btn", "wait 1");
        Assert.Equal("", GameData.user.email);
        Assert.DoesNotContain("== Alert", play.Screen());
    }

    [Fact]
    public void LoginAnswerFillsGameDataAndMembershipCountsFromItsDate() => Isolated.Run(typeof(AccountTests), nameof(Membership));

    static void Membership()
    {
        // Feeds a login answer straight to GameData.Update. Its memberAt is ten days after the
        // answer's date, so memberDays is 10 and displayname wraps the nickname in bracket tags.
        GameData.Update("{\"user\":{\"id\":\"7\",\"username\":\"u7\",\"password\":\"p7\",\"nickname\":\"Ann\",\"memberAt\":\"2024-01-20 00:00:00\"},\"friends\":[{\"id\":\"8\"}],"
            + "\"date\":\"2024-01-10 00:00:00\",\"checkInLevel\":3,\"config\":{\"userRewards\":[{\"gold\":10}],\"memberRewards\":{\"crystal\":5}}}");
        Assert.Equal("8", GameData.friends.Single().id);
        Assert.Equal(3, GameData.checkInLevel);
        // JSON integers inside config come back as long, hence 10L.
        Assert.Equal(10L, GameData.config.userRewards[0]["gold"]);
        Assert.Equal("u7", GameData.account);
        Assert.Equal("p7", GameData.password);
        PlayerData u = GameData.user;
        Assert.Equal(10, u.memberDays);
        Assert.Equal("[ff0000]Ann[-]", u.displayname);
        // Half a day before the date, memberDays truncates to 0 yet the player still counts as a
        // member. Two days before, or with no memberAt, membership ends and displayname is the
        // bare nickname.
        u.memberAt = "2024-01-09 12:00:00";
        Assert.Equal(0, u.memberDays);
        Assert.True(u.isMember);
        u.memberAt = "2024-01-08 00:00:00";
        Assert.False(u.isMember);
        u.memberAt = null;
        Assert.False(u.isMember);
        Assert.Equal("Ann", u.displayname);
    }

    [Fact]
    public void LevelIsTheTriangularRootOfExpCappedAtThirty() => Isolated.Run(typeof(AccountTests), nameof(Levels));

    static void Levels()
    {
        // Level n starts at exp n*(n-1)/2: 0 gives 1, 1 gives 2, 3 gives 3 and 6 gives 4. 435 =
        // 30*29/2 gives 30 while 434 stays at 29, and anything higher is capped at 30.
        int[] exp = { 0, 1, 2, 3, 5, 6, 434, 435, 100000 }, lv = { 1, 2, 2, 3, 3, 4, 29, 30, 30 };
        Assert.Equal(lv, exp.Select(PlayerData.GetLv));
    }
}

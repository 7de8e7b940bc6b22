/*
 * Tests start-up and its services: the title page, remote config through BraneVioConfig and
 * BraneVioAssets, the promotion popup, ad routing and cooldown, analytics calls, chat and sound.
 * Each Fact runs a static scenario by name through Isolated.Run. A scenario creates a Play
 * session, drives it with text commands such as click, wait and frames, and asserts on the
 * returned output, the screen text or static state. Ago gives a time that many minutes back, which
 * the tests store under PromotionDate or ClickedAdDate to place a stored time just inside or just
 * outside an interval.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;

// The start, title, remote config, promotion, ads, analytics, chat and sound.
public class StartTests
{
    static void Run(string method) => Isolated.Run(typeof(StartTests), method);

    /// <summary>
    /// The invariant culture and quoted separators keep the text identical on every locale. For
    /// example, Ago(59) is 59 minutes before now.
    /// </summary>
    static string Ago(int minutes) => DateTime.Now.AddMinutes(-minutes).ToString("MM'/'dd'/'yyyy' 'HH':'mm':'ss", CultureInfo.InvariantCulture);

    // The promotion's image and close buttons, by their centres.
    static Vector2[] Promo() => GUI.buttons.Where(b => b.window >= 0).OrderBy(b => b.window).Select(b => new Vector2(b.rect.x + b.rect.width / 2, b.rect.y + b.rect.height / 2)).ToArray();

    [Fact]
    public void ProgramStartsOnTitlePageWithVersionMusicBannerNoticeAndShare() => Run(nameof(Title));

    static void Title()
    {
        var play = new Play();
        // Carriage returns are removed so the check holds with either line ending.
        Assert.StartsWith("== StartPage\n  version_txt: 1.0\n", play.Screen().Replace("\r", ""));
        Assert.Contains("bgm sd_title", AudioSource.played);
        Assert.Contains("AdMob createBanner test-Admob_Android_BannerId", play.output.ToString());
        Assert.Contains("NoticeMsg: Welcome, commander! Double gold this weekend.", play.Screen());
        Transform notice = GameObject.Find("NoticeMsg").transform;
        float x = notice.localPosition.x;
        play.Do("wait 1");
        // One second of waiting moves the notice about 64 units to the left. The band allows half
        // a unit either way.
        Assert.InRange(x - notice.localPosition.x, 63.5f, 64.5f);
        Assert.Contains("Share sheet: image 512x512, text \"Come and fight me in this battle game! https://gamer-service.example/share\"", play.Do("click share_btn"));
    }

    [Fact]
    public void TitleMarksTestBuildsHidesBannerForMembersAndWrapsNotice() => Run(nameof(TitleRules));

    static void TitleRules()
    {
        var play = new Play();
        // Set after the session has started, so one frame must pass before the version text gains
        // its Test suffix.
        BuildSettings.instance.TestBuild = true;
        Assert.Contains("version_txt: 1.0 Test", play.Do("frames 1", "show"));
        GameData.IsVip = true;
        // Going to scores and back rebuilds the title page. With IsVip set, no banner is created
        // on the way.
        Assert.DoesNotContain("createBanner", play.Do("click score_btn", "click back_btn"));
        Assert.Contains("== StartPage", play.Screen());
        Transform notice = GameObject.Find("NoticeMsg").transform;
        // Pushed far past the left edge, the notice restarts at x = 650 after one frame.
        notice.localPosition = new Vector3(-5000, 0, 0);
        play.Do("frames 1");
        Assert.Equal(650f, notice.localPosition.x);
    }

    [Fact]
    public void StartFetchesRemoteConfigAndStoresIt() => Run(nameof(Config));

    static void Config()
    {
        var play = new Play();
        // The start-up request carries the id, channel, version and language as query parameters.
        Assert.Contains("fire?id=test-BraneVioID&channel=official&version=1.0&lang=English", play.output.ToString());
        Assert.Equal("1.0", BraneVioConfig.NewestVersion);
        Assert.Equal("1", BraneVioConfig.NewestBuild);
        Assert.Equal("https://gamer-service.example/share", BraneVioConfig.ShareURL);
        Assert.Equal("US", BraneVioConfig.CountryCode);
        // ServerTime is in Unix seconds and may lag now by up to a minute.
        Assert.InRange(DateTimeOffset.Now.ToUnixTimeSeconds() - BraneVioConfig.ServerTime, 0, 60);
        Assert.StartsWith(DateTime.Now.ToString("MM'/'dd'/'yyyy", CultureInfo.InvariantCulture), BraneVioConfig.ServerDate);
        Assert.Equal(60, BraneVioConfig.GetInt("adcooldown"));
        Assert.Equal(0.3f, AdBridge.videoad);
        // The first read returns empty. The fetched text is only readable one frame later.
        Assert.Equal("", BraneVioAssets.GetString("news"));
        play.Do("frames 1");
        Assert.Equal("Season 1 has begun: climb the leaderboard for rewards.", BraneVioAssets.GetString("news").Trim());
    }

    [Fact]
    public void ConfigKeepsOldValuesOnBadAnswersReadsDefaultsAndKeepsAssetOnEmptyAnswer() => Run(nameof(ConfigRules));

    static void ConfigRules()
    {
        var play = new Play();
        // Neither text is a JSON object, so the values from the start-up fetch remain.
        BraneVioConfig.ParseJson("not json");
        BraneVioConfig.ParseJson("[1]");
        Assert.Equal("Welcome, commander! Double gold this weekend.", BraneVioConfig.GetString("msg"));
        Assert.Equal("x", BraneVioConfig.GetString("none", "x"));
        Assert.Equal(7, BraneVioConfig.GetInt("none", 7));
        Assert.Equal(1.5f, BraneVioConfig.GetFloat("none", 1.5f));
        Assert.Equal(0.3f, BraneVioConfig.GetFloat("videoad"));
        // A partial object overwrites only the keys it holds. The share URL stays, and the
        // "unknow" country code is not taken, so US stays.
        BraneVioConfig.ParseJson("{\"version\":\"2.0\",\"countrycode\":\"unknow\"}");
        Assert.Equal("2.0", BraneVioConfig.NewestVersion);
        Assert.Equal("https://gamer-service.example/share", BraneVioConfig.ShareURL);
        Assert.Equal("US", BraneVioConfig.CountryCode);
        // The stored copy's hash makes the server answer empty: the copy stays.
        BraneVioAssets.GetString("news");
        play.Do("frames 1");
        Assert.StartsWith("Season 1", BraneVioAssets.GetString("news"));
        play.Do("frames 1");
        Assert.StartsWith("Season 1", BraneVioAssets.GetString("news"));
        // An asset the server no longer has keeps its stored copy.
        PlayerPrefs.SetString("gone", "kept");
        BraneVioAssets.GetString("gone");
        play.Do("frames 1");
        Assert.Equal("kept", BraneVioAssets.GetString("gone"));
        // Numbers, and decimals written with a dot, read the same on a device with a comma locale.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Switches to a comma-decimal culture. The finally block restores the old one so later
        // code is unaffected. An integer, a quoted "0.5" and a bare 1.25 must all read with a dot.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            BraneVioConfig.ParseJson("{\"adcooldown\":45,\"videoad\":\"0.5\",\"scale\":1.25}");
            Assert.Equal(45, BraneVioConfig.GetInt("adcooldown"));
            Assert.Equal(0.5f, BraneVioConfig.GetFloat("videoad"));
            Assert.Equal(1.25f, BraneVioConfig.GetFloat("scale"));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void PromotionSlidesInAndItsImageOpensTheLink() => Run(nameof(Promotion));

    static void Promotion()
    {
        var play = new Play();
        // The starting position is taken before the slide. After two seconds the image's centre
        // sits near y = 321.
        float y = Promo()[0].y;
        play.Do("wait 2");
        Assert.InRange(y, 330, 2000);
        Assert.InRange(Promo()[0].y, 319, 323);
        // A click on the image opens the link on the next frame, and the popup is gone within 0.6
        // seconds.
        GUI.ClickAt(Promo()[0]);
        Assert.Contains("OpenURL: https://gamer-service.example/promo", play.Do("frames 1"));
        play.Do("wait 0.6");
        Assert.Empty(Promo());
        // An image that doesn't load shows nothing, and the next start tries again.
        global::Promotion.ShowPromotion("{\"source\":\"https://assets.gamer-service.example/gone.png\",\"url\":\"https://gamer-service.example/promo\",\"interval\":\"0\"}");
        play.Do("wait 1");
        Assert.Empty(Promo());
        // A failed image load stores no PromotionDate, so no interval starts.
        Assert.False(PlayerPrefs.HasKey("PromotionDate"));
    }

    [Fact]
    public void PromotionClosesWithoutLinkAndReturnsOnlyAfterItsInterval() => Run(nameof(PromotionRules));

    static void PromotionRules()
    {
        var play = new Play();
        play.Do("wait 2");
        // Index 1 is the close button, since Promo orders the buttons by window.
        GUI.ClickAt(Promo()[1]);
        Assert.DoesNotContain("OpenURL", play.Do("frames 1", "wait 0.6"));
        Assert.Empty(Promo());
        string ad = "{\"source\":\"https://assets.gamer-service.example/promotion.png\",\"url\":\"https://gamer-service.example/promo\"";
        global::Promotion.ShowPromotion(ad + ",\"interval\":\"5\"}");
        PlayerPrefs.SetString("PromotionDate", Ago(59));
        global::Promotion.ShowPromotion(ad + ",\"interval\":\"x\"}");
        PlayerPrefs.SetString("PromotionDate", Ago(99));
        global::Promotion.ShowPromotion("{\"source\":\"https://assets.gamer-service.example/promotion.png\"}");
        // After two frames none of the three calls above has put up a popup.
        play.Do("frames 2");
        Assert.Empty(Promo());
        // With no interval given and the stored date 99 minutes back, the popup shows both its
        // buttons.
        global::Promotion.ShowPromotion(ad + "}");
        play.Do("frames 2");
        Assert.Equal(2, Promo().Length);
    }

    [Fact]
    public void AdsGoThroughTheNetworkAndItsEventsComeBack() => Run(nameof(Ads));

    static void Ads()
    {
        var play = new Play();
        AdBridge.videoad = 0;
        // gui commands press on-screen GUI buttons by their labels. With videoad at 0, Display
        // Interstital shows an interstitial rather than a video.
        string o = play.Do("gui Hide Banner", "gui Create Banner", "gui Request Interstital", "gui Display Interstital");
        Assert.Contains("AdMob hideBanner True", o);
        Assert.Contains("AdMob hideBanner False", o);
        Assert.Contains("AdBridge :: Interstitial Received Ad -> Admob", o);
        Assert.Contains("AdMob displayInterstital: interstitial shown", o);
    }

    [Fact]
    public void AdNetworkFollowsStoredSettingAndLanguage() => Run(nameof(AdNetworks));

    static void AdNetworks()
    {
        // Platform and language are set before the session starts so that start-up picks the
        // Chinese-language network.
        Application.platform = RuntimePlatform.Android;
        Application.systemLanguage = SystemLanguage.Chinese;
        var play = new Play();
        Assert.Contains("MVAdBridge.showBanner", play.Do("gui Create Banner"));
        AdBridge.banner = "baitong";
        Assert.Contains("BaitongAdBridge.showBanner", play.Do("gui Create Banner"));
        AdBridge.banner = "baiduappx";
        Assert.Contains("BaiduAppXBridge.showBanner", play.Do("gui Create Banner"));
        AdBridge.banner = "hide";
        // The "hide" setting makes no network call, so the output ends with the routing line.
        Assert.EndsWith("Show Banner -> hide\n", play.Do("gui Create Banner").Replace("\r", ""));
        AdBridge.videoad = 0;
        AdBridge.interstital = "admob";
        Assert.Contains("MVAdBridge.showInterstitial", play.Do("gui Display Interstital"));
        // At 1 the video network is used, and at 0 the interstitial network is used.
        AdBridge.videoad = 1;
        Assert.Contains("UnityAds Show: video shown", play.Do("gui Display Interstital"));
        Application.systemLanguage = SystemLanguage.English;
        AdBridge.banner = "360";
        // Back in English, the stored "360" setting gives way to the default banner.
        Assert.Contains("AdMob hideBanner False", play.Do("gui Create Banner"));
    }

    [Fact]
    public void AdCooldownLastsItsMinutesAndOnlyWhenCooldownIsOn() => Run(nameof(Cooldown));

    static void Cooldown()
    {
        var play = new Play();
        // With useCooldown off, the click message leaves the banner showing. A ClickedAdDate
        // written directly still counts.
        AdBridge.instance.useCooldown = false;
        AdBridge.instance.SendMessage("BaiduAppXBannerEvents", "CLICK");
        Assert.Contains("AdMob hideBanner False", play.Do("gui Create Banner"));
        // A click 59 minutes ago under the default 60-minute cooldown leaves 1 minute. At 61
        // minutes the cooldown has passed. Raising adcooldown to 120 with 61 minutes gone leaves
        // 59.
        PlayerPrefs.SetString("ClickedAdDate", Ago(59));
        Assert.Contains("cooldown...1 min left", play.Do("gui Create Banner"));
        PlayerPrefs.SetString("ClickedAdDate", Ago(61));
        Assert.Contains("AdMob hideBanner False", play.Do("gui Create Banner"));
        AdBridge.adcooldown = 120;
        Assert.Contains("cooldown...59 min left", play.Do("gui Create Banner"));
    }

    [Fact]
    public void DeviceMessageReachesTheAdBridgeAndAClickStartsTheCooldown() => Run(nameof(DeviceMessage));

    static void DeviceMessage()
    {
        var play = new Play();
        // The message command calls a named method on a named object. The click starts a full
        // 60-minute cooldown.
        Assert.Contains("Clicked Ad -> Mvad", play.Do("message AdBridge MvadBannerEvents CLICK"));
        Assert.Contains("AdBridge :: cooldown...60 min left", play.Do("gui Create Banner"));
    }

    [Fact]
    public void NextStartKeepsMuteAccountAndPromotionDate()
    {
        // A unique temporary file named in UNITY_PREFS lets both runs share stored prefs. The
        // finally block unsets the variable and deletes the file.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("UNITY_PREFS", file);
        try
        {
            Run(nameof(FirstStart));
            Run(nameof(NextStart));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_PREFS", null);
            File.Delete(file);
        }
    }

    /// <summary>
    /// Mutes, logs in as Keeper, and waits long enough for the start's promotion to appear. This is
    /// why the next start shows none.
    /// </summary>
    static void FirstStart() => new Play().Do("click sound_btn", "click multi_btn", "wait 1", "type input_txt Keeper", "click login_btn", "wait 2");

    static void NextStart()
    {
        var play = new Play();
        Assert.Contains("name_txt: Keeper", play.Do("wait 2", "click multi_btn", "wait 2", "show"));
        Assert.Contains("(muted)", play.Screen());
        Assert.Empty(Promo());
    }

    [Fact]
    public void AnalyticsGetEveryCallAndPauseEndsTheSession() => Run(nameof(Analytics));

    static void Analytics()
    {
        var play = new Play();
        // The session start reports the tracking id and channel, then the device id as the
        // account.
        Assert.Contains("TalkingData OnStart test-TrackingID official\nTalkingData SetAccount " + SystemInfo.deviceUniqueIdentifier, play.output.ToString().Replace("\r", ""));
        string o = play.Do("click start_btn", "click easy_btn", "wait 1", "click help_btn", "click quit_btn", "pause on", "pause off");
        Assert.Contains("TalkingData OnBegin 1", o);
        Assert.Contains("TalkingData OnEvent pages pos=HelpPage", o);
        Assert.Contains("TalkingData OnFailed 1 quit", o);
        // Pause ends the session with an empty argument and resume starts a new one, each right
        // after its command echo.
        Assert.Contains("> pause on\nTalkingData OnEnd \n> pause off\nTalkingData OnStart test-TrackingID official", o.Replace("\r", ""));
    }

    [Fact]
    public void TrackingFillsMissingEventValues() => Run(nameof(TrackingRules));

    static void TrackingRules()
    {
        var play = new Play();
        // A null dictionary, no dictionary and no reason are each filled in: the name as key and
        // value, an empty pair, and "none".
        Tracking.Event("a", (System.Collections.Generic.Dictionary<string, object>)null);
        Tracking.Event("b");
        Tracking.MissionFailed("c");
        string o = play.output.ToString();
        Assert.Contains("TalkingData OnEvent a a=a", o);
        Assert.Contains("TalkingData OnEvent b =", o);
        Assert.Contains("TalkingData OnFailed c none", o);
    }

    [Fact]
    public void ChatConnectsSubscribesSharesStateAndChatWinShowsMessages() => Run(nameof(Chats));

    static void Chats()
    {
        var play = Play.Online("Alice");
        string friend = "000000000000000000000001";
        // After eight frames the friend's chat is connected and subscribed to main-cn.
        global::Chat.Connect(friend);
        string o = play.Do("frames 8");
        Assert.Contains("Chat Connected", o);
        Assert.Contains("Subscribed=>main-cn", o);
        ChatWin1.Connect("alice");
        // While connecting, the button is disabled and reads Connecting. Eight frames later it
        // reads Chat, and the friend's status 2 arrives.
        Assert.Contains("chatBtn\"Connecting...\"(off)", play.Do("frames 1", "show"));
        o = play.Do("frames 8");
        Assert.Contains("chatBtn\"Chat\" ", play.Screen());
        Assert.Contains("status: " + friend + " is 2.", o);
        // The new state reaches the friend. AddFriend goes out as a private message carrying a
        // /friend/ command.
        global::Chat.SetState(3);
        global::Chat.AddFriend("alice", "Bob");
        o = play.Do("frames 2");
        Assert.Contains("status: " + friend + " is 3.", o);
        Assert.Contains("OnPrivateMessage=>" + friend + ":alice " + friend + " /friend/Bob", o);
        // Another player on the channel (its callbacks go nowhere that matters).
        var other = new ChatClient(global::Chat.instance);
        other.Connect("app", "1.0", new AuthenticationValues("carol"));
        // Eight Service calls let this client finish connecting before it subscribes, just as the
        // eight frames do above.
        for (int i = 0; i < 8; i++) other.Service();
        other.Subscribe(new[] { "main-cn" }, 0);
        other.PublishMessage("main-cn", "hello all");
        Assert.Contains("ChatWin1| hello all", play.Do("frames 2", "show"));
        // openBtn toggles the window. The slide finishes within 0.4 seconds, at x = -589 when open
        // and -1264 when closed.
        Assert.Contains("openBtn\"<<\"", play.Do("click openBtn", "wait 0.4", "show"));
        Assert.Equal(-589f, ChatWin1.instance.transform.localPosition.x, 0);
        Assert.Contains("openBtn\">>\"", play.Do("click openBtn", "wait 0.4", "show"));
        Assert.Equal(-1264f, ChatWin1.instance.transform.localPosition.x, 0);
        // A typed message goes out once, and the button comes back when it does.
        o = play.Do("type ChatWin1/input hi there", "submit ChatWin1/input", "frames 2", "show");
        Assert.Contains("GetMessages=>main-cn alice hi there", o);
        Assert.Contains("chatBtn\"Chat\" ", o);
        // A requested disconnect holds.
        ChatWin1.Disconnect();
        o = play.Do("frames 8");
        Assert.Contains("OnChatStateChange=>Disconnected", o);
        Assert.DoesNotContain("OnChatStateChange=>ConnectedToFrontEnd", o);
    }

    [Fact]
    public void SoundPlaysMusicAndEffectsAndStoresMute() => Run(nameof(Sound));

    static void Sound()
    {
        var play = new Play();
        play.Do("click sound_btn");
        // Mute is stored as 1 and applied as a listener volume of 0.
        Assert.Equal(1, PlayerPrefs.GetInt("Mute"));
        Assert.Equal(0f, AudioListener.volume);
        // The game music fades in on its own, as the title music's fade stops.
        play.Do("click start_btn", "click easy_btn", "wait 1");
        // One second into its fade, the game music is partway up.
        Assert.InRange(GameObject.Find("SoundManager").GetComponent<AudioSource>().volume, 0.4f, 0.7f);
        Assert.Contains("== sound: music sd_game (muted); effects timer x4, cheer", play.Do("wait 5.5", "show"));
        play.Do("click quit_btn", "click sound_btn");
        // Unmuting restores full listener volume, and quitting has returned to the title music.
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal("bgm sd_title", AudioSource.played.Last());
    }

    [Fact]
    public void StoredMuteIsAppliedAtStartAndMusicFadesIn() => Run(nameof(SoundRules));

    static void SoundRules()
    {
        PlayerPrefs.SetInt("Mute", 1);
        var play = new Play();
        Assert.Equal(0f, AudioListener.volume);
        Assert.Contains("sound_btn<sound_off>", play.Screen());
        AudioSource music = GameObject.Find("SoundManager").GetComponent<AudioSource>();
        // A two-second fade starts at 0.05 and reaches 1 after 2.2 seconds. StopBGM with 0 stops
        // the music at once.
        SoundManager.PlayBGM("x", 2);
        Assert.Equal(0.05f, music.volume, 3);
        play.Do("wait 2.2");
        Assert.Equal(1f, music.volume, 3);
        SoundManager.StopBGM(0);
        Assert.False(music.isPlaying);
    }
}

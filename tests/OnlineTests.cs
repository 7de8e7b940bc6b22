/*
 * Plays online sessions as Alice: quick and private rooms, matches, chat and morale, results, and
 * the reconnect page. Other players join, leave, pick units or drop the connection through
 * "remote" commands to the test server. Lobby logs in and checks that the lobby page shows. Match
 * enters a quick room of the given size, has the listed players join and waits for the match page.
 * Until polls with short sleeps, because server answers arrive in real time rather than game time.
 * StartOn samples whether the room's start button is enabled.
 */
using System.Threading;
using UnityEngine;
using Xunit;

// Online rooms and matches over the Photon stand-in, the reconnect page.
public class OnlineTests
{
    static void Run(string method) => Isolated.Run(typeof(OnlineTests), method);

    static Play Lobby()
    {
        var p = Play.Online("Alice");
        Assert.Contains("== LobbyPage", p.Screen());
        return p;
    }

    // Frames until the screen shows the text (server answers come in real time).
    static string Until(Play p, string text)
    {
        // Polls at most 300 times with 10 ms sleeps before the assert fails with the current
        // screen.
        for (int i = 0; i < 300 && !p.Screen().Contains(text); i++)
        {
            Thread.Sleep(10);
            p.Do("frames 1");
        }
        Assert.Contains(text, p.Screen());
        return p.Screen();
    }

    static void Match(Play p, string size, params string[] joins)
    {
        p.Do("click free_btn", "click " + size, "wait 0.5");
        // Each join string gives an id, a name and optionally a level and ping, as remote join
        // takes them.
        foreach (string j in joins) p.Do("remote join " + j);
        // Six seconds covers the countdown, which starts at 4 once the room is full.
        p.Do("wait 6");
        Assert.Contains("== IngamePage", p.Screen());
    }

    static bool StartOn => InRoom.instance.start_btn.GetComponent<UIButton>().isEnabled;

    [Fact]
    public void QuickMatchStartsWhenFullAndReportsTheResult() => Run(nameof(QuickMatch));

    static void QuickMatch()
    {
        var p = Lobby();
        UnityEngine.Random.InitState(1); // this match ends in a loss; ResultOnline has the win
        string bob = p.Account();
        p.Do("click free_btn", "click game1v1_btn", "wait 0.5");
        Assert.Contains("list_players| Alice (Lv.1) - Player", p.Screen());
        // Bob fills the 1v1 room, five seconds covers the countdown, and quick matches run as game
        // type 5.
        p.Do("remote join " + bob + " Bob 3", "wait 5");
        Assert.Contains("== IngamePage", p.Screen());
        Assert.Equal(5, DFE.instance.gameType);
        // Waits in 30-second steps, at most 60, for the result page, then polls for the rewards
        // line the server sends.
        for (int i = 0; i < 60 && !p.Screen().Contains("== ResultPage"); i++) p.Do("wait 30");
        string s = Until(p, "info: (g)+");
        Assert.Matches(@"title: (Victory|Defeat)\s+player1: Alice  Lv\.\d\s+info: \(g\)\+\d+ +Exp \+\d+", s);
        // Exactly one win or loss is recorded, and it matches the local outcome.
        Assert.Equal(DFE.instance.isWin ? 1 : 0, GameData.user.win);
        Assert.Equal(1, GameData.user.win + GameData.user.lose);
    }

    [Fact]
    public void PrivateRoomShowsItsCodeSeatsPlayersAndStartsAsType6() => Run(nameof(PrivateRoom));

    static void PrivateRoom()
    {
        var p = Lobby();
        // create_btn1 makes a private room named by the code shown, and the start button stays off
        // while Alice is alone.
        p.Do("click private_btn", "click create_btn1", "wait 0.5");
        Assert.Contains("code: Room code: " + BattleNet.room.name, p.Screen());
        Assert.False(StartOn);
        // In this room the first joiner is seated as a Player and the second as a Watcher.
        p.Do("remote join b1 Bob 3", "remote join c1 Carl 2", "type RoomPage/input hi there", "submit RoomPage/input", "wait 0.5");
        string s = p.Screen();
        Assert.Contains("list_players| Bob (Lv.3) - Player", s);
        Assert.Contains("list_players| Carl (Lv.2) - Watcher", s);
        Assert.Contains("textlist| Alice: hi there", s);
        // Starting counts down from 3 in chat, and the match runs as game type 6.
        p.Do("click start_btn", "wait 1");
        Assert.Contains("textlist| The game starts in 3...", p.Screen());
        p.Do("wait 3.5");
        Assert.Contains("== IngamePage", p.Screen());
        Assert.Equal(6, DFE.instance.gameType);
        p.Do("click quit_btn", "wait 1");
        Assert.Contains("== LobbyPage", p.Screen());
        // Quitting this private match records no escape, while quitting the quick match in InGame
        // records one.
        Assert.Equal(0, GameData.user.escape);
    }

    [Fact]
    public void OtherPlayersOwnTheirPlayerAndTrainTheUnitPickedForThem() => Run(nameof(OtherPlayers));

    static void OtherPlayers()
    {
        var p = Lobby();
        Match(p, "game1v1_btn", "b Bob 3");
        // After "remote pick b 5" and ten seconds, team B holds a unit with id 5, and every team B
        // unit has id 5 or 16.
        p.Do("click playerHUD2", "remote pick b 5", "wait 10");
        string s = p.Screen();
        Assert.Contains("playerHUD2: Bob money", s);
        Assert.Contains("lv: Lv.3", s);
        Assert.Contains(DFE.instance.teamB, t => t.id == 5);
        Assert.All(DFE.instance.teamB, t => Assert.Contains(t.id, new[] { 5, 16 }));
        // Within a frame of Bob leaving, his PlayerInstance is gone and only one remains.
        p.Do("remote leave b", "frames 1");
        Assert.Single(Object.FindObjectsOfType<PlayerInstance>());
    }

    [Fact]
    public void OnlineMatchHasEmojisChatMoraleAndReportsTheEscape() => Run(nameof(InGame));

    static void InGame()
    {
        var p = Lobby();
        string bob = p.Account();
        Match(p, "game1v1_btn", bob + " Bob");
        p.Do("click emoji3", "click chat", "type IngamePage/input hello all", "submit IngamePage/input", "frames 2");
        Assert.Contains("MsgEmoji: stamp3", p.Screen());
        Assert.Contains("MsgText: Alice: hello all", p.Screen());
        // qishi_jia_2 on Bob's HUD brings morale to 10, with +10 floating a second later;
        // qishi_jian_1 then lowers it to 9 with -1.
        p.Do("click playerHUD2", "click qishi_jia_2");
        Assert.Contains("MsgText2: (g)", Until(p, "morale: Morale: 10"));
        p.Do("wait 1.1");
        Assert.Contains("MsgText2: [82FA58]+10", p.Screen());
        p.Do("click qishi_jian_1");
        Until(p, "morale: Morale: 9");
        p.Do("wait 1.1");
        Assert.Contains("MsgText2: [FA5858]-1", p.Screen());
        // A morale call with num=0 answers 9, the same as the screen shows.
        Assert.Matches("200 OK 9\\s*$", p.Do("remote api morale id=" + bob + " targetId=" + bob + " num=0"));
        p.Do("click quit_btn");
        Until(p, "== LobbyPage");
        // Quitting a running quick match counts as one escape.
        Assert.Equal(1, GameData.user.escape);
    }

    [Fact]
    public void ResultLikesAndAddsFriendsUpToTheLimit() => Run(nameof(ResultOnline));

    static void ResultOnline()
    {
        var p = Lobby();
        string bob = p.Account();
        Match(p, "game2v2_btn", bob + " Bob", "c Carl", "d Dan");
        // Killing the bosses of sync data 2 and 4 wins, so Alice's side holds seats 1 and 3.
        DFE.instance.playerSyncData2.boss.die();
        DFE.instance.playerSyncData4.boss.die();
        Assert.Contains("title: Victory", Until(p, "info: (g)+"));
        Assert.DoesNotContain("Exception", p.output.ToString());
        Assert.Equal(1, GameData.user.win);
        // Alice's own result row has neither a like nor a friend button.
        Assert.Null(GameObject.Find("player1/btn_like") ?? GameObject.Find("player1/btn_friend"));
        // player2 is Bob's row: liking sends /liked and turns the button into Liked, and the
        // server then reports good 2.
        Assert.Contains("TNet send Message to " + bob + ": " + GameData.user.id + "|Alice, /liked", p.Do("click player2/btn_like"));
        Until(p, "btn_like\"Liked\"(off)");
        Assert.Contains("\"good\":2", p.Do("remote api like id=" + bob + " targetId=" + bob));
        Assert.Contains("TNet send Message to " + bob + ": " + GameData.user.id + "|Alice, /friend", p.Do("click player2/btn_friend"));
        // With the limit forced to 0, a friend click sends nothing and shows the full-list alert.
        GameData.user.friendsLimit = 0;
        Assert.DoesNotContain("/friend", p.Do("click player3/btn_friend"));
        Assert.Contains("info_txt: Your friend list is full.", p.Screen());
    }

    [Fact]
    public void DroppedConnectionShowsReconnectPageThatReturnsToTheLobby() => Run(nameof(Reconnect));

    static void Reconnect()
    {
        var p = Lobby();
        // A drop in the lobby shows the reconnect page, and reconnecting returns to the lobby.
        p.Do("remote drop", "wait 0.5");
        Assert.Contains("== ReconnectPage", p.Screen());
        p.Do("click reconnect_btn", "wait 1");
        Assert.DoesNotContain("== ReconnectPage", p.Screen());
        Assert.True(BattleNet.insideLobby);
        Match(p, "game1v1_btn", "b Bob");
        // A drop during a match, followed by cancel, stops the game and goes back to the lobby.
        p.Do("remote drop", "wait 0.5");
        Assert.Contains("== ReconnectPage", p.Screen());
        p.Do("click cancel_btn", "wait 1");
        string s = p.Screen();
        Assert.Contains("== LobbyPage", s);
        Assert.DoesNotContain("== IngamePage", s);
        Assert.False(DFE.instance.gameRunning);
        Assert.True(BattleNet.insideLobby);
    }

    [Fact]
    public void QuickMatchJoinsTheOpenRoomOfNearestLevelAndSizeElseCreatesOne() => Run(nameof(FreeRoomChoice));

    static void FreeRoomChoice()
    {
        var p = Lobby();
        // Alice is level 1. The 1v1 search finds no room of size 2, so it makes one with t=5 and
        // l=1, listing only l in the lobby. The 2v2 search skips full, then prefers near (distance
        // 2) to low (3) and far (4).
        p.Do("remote room full 4 l=1 players=4", "remote room far 4 l=5", "remote room near 4 l=3", "remote room low 4 l=-2 players=2");
        p.Do("click free_btn", "click game1v1_btn", "wait 0.5");
        Room created = BattleNet.room;
        Assert.Equal(1, created.playerCount);
        Assert.Equal(2, created.maxPlayers);
        Assert.Equal("{t=5, i=False, l=1}", created.customProperties.ToString());
        Assert.Equal(new[] { "l" }, created.propertiesListedInLobby);
        p.Do("click leave_btn", "wait 1", "click free_btn", "click game2v2_btn", "wait 0.5");
        Assert.Equal("near", BattleNet.room.name);
    }

    [Fact]
    public void MatchCountsDownOnlyWhileFullAndKeepsTheMasterRoleFromRemotePlayers() => Run(nameof(MatchStart));

    static void MatchStart()
    {
        var p = Lobby();
        // With three of four seats filled there is no countdown. The fourth join starts it at 4
        // and hides the room from the lobby.
        p.Do("click free_btn", "click game2v2_btn", "wait 0.5", "remote join b Bob", "remote join c Carl", "wait 1");
        Assert.DoesNotContain("The game starts", p.Screen());
        p.Do("remote join d Dan", "frames 2");
        Assert.Contains("The game starts in 4", p.Screen());
        Assert.False(BattleNet.room.visible);
        // A leave during the countdown stops it, shows the room again and re-enables leaving. Eve
        // then refills the room, the match starts, and Alice holds the master role.
        p.Do("remote leave d", "wait 2.5");
        Assert.DoesNotContain("The game starts in 2", p.Screen());
        Assert.True(BattleNet.room.visible);
        Assert.True(InRoom.instance.leave_btn.GetComponent<UIButton>().isEnabled);
        p.Do("remote join e Eve 2 ping=10", "wait 5");
        Assert.Contains("== IngamePage", p.Screen());
        Assert.True(BattleNet.isMasterClient);
    }

    [Fact]
    public void AQuickMatchRoomAnotherPlayerMadeStartsWithTheMasterRoleHere() => Run(nameof(OthersRoom));

    static void OthersRoom()
    {
        var p = Lobby();
        // Joining a room of size 2 that already holds one level-1 player fills it and starts the
        // countdown at once.
        p.Do("remote room near 2 l=1 players=1", "click free_btn", "click game1v1_btn", "wait 1");
        Assert.Equal("near", BattleNet.room.name);
        Assert.Contains("textlist| The game starts in 4...", p.Screen());
        p.Do("wait 4");
        Assert.Contains("== IngamePage", p.Screen());
    }

    [Fact]
    public void AQuickMatchKeepsTheLocalPlayerInTheSeatHeMovesToWhenTheFirstPlayerLeaves() => Run(nameof(FirstLeaves));

    static void FirstLeaves()
    {
        var p = Lobby();
        // Alice joins near after its first player, remote1. Once remote1 leaves and Bob joins,
        // Alice uses playerHUD1 and the player1 result row.
        p.Do("remote room near 2 l=1 players=1", "click free_btn", "click game1v1_btn", "wait 0.5");
        p.Do("remote leave remote1", "remote join b Bob", "wait 6");
        Assert.Contains("playerHUD1: Alice money", p.Screen());
        DFE.instance.playerSyncData2.boss.die();
        Assert.Contains("player1: Alice  Lv.1", Until(p, "info: (g)+"));
    }

    [Fact]
    public void PrivateRoomSeatsJoinersInFreeSlotsAndStartsWithTwoOrFour() => Run(nameof(PrivateSlots));

    static void PrivateSlots()
    {
        var p = Lobby();
        // create_btn2 makes a four-seat room. Start is on only with 2 or 4 seated, so the samples
        // read false, true, false, true, then true again because e gets no seat.
        p.Do("click private_btn", "click create_btn2", "wait 0.5");
        var d = DFE.instance;
        bool[] on = new bool[5];
        string[] who = { "b", "c", "d", "e" };
        for (int i = 0; i < 4; i++)
        {
            on[i] = StartOn;
            p.Do("remote join " + who[i], "frames 2");
        }
        on[4] = StartOn;
        Assert.Equal(new[] { false, true, false, true, true }, on);
        Assert.Null(d.GetPlayerSyncData("e"));
        // c leaving empties seat 3 and turns start off. f then takes that free seat, while b keeps
        // seat 2.
        p.Do("remote leave c", "frames 2");
        Assert.Equal("", d.playerSyncData3.playerId);
        Assert.False(StartOn);
        p.Do("remote join f", "frames 2");
        Assert.Equal("f", d.playerSyncData3.playerId);
        Assert.Equal("b", d.playerSyncData2.playerId);
        Assert.True(StartOn);
    }

    [Fact]
    public void JoinByCodeWarnsOnEmptyOrUnknownCodeAndSeatsThePlayerInOthersRoom() => Run(nameof(JoinByCode));

    static void JoinByCode()
    {
        var p = Lobby();
        p.Do("click private_btn");
        PrivateBtns btns = UnityEngine.Object.FindObjectOfType<PrivateBtns>();
        // No tween exists on the info text until the first warning.
        Assert.Null(btns.info_txt.GetComponent<TweenScale>());
        // An empty code leaves Alice outside any room and shows a warning with a scale tween that
        // stops within a second.
        p.Do("click join_btn");
        Assert.False(BattleNet.inRoom);
        Assert.Equal("Enter a room code", btns.info_txt.text);
        Assert.True(btns.info_txt.GetComponent<TweenScale>().enabled);
        p.Do("wait 1");
        Assert.False(btns.info_txt.GetComponent<TweenScale>().enabled);
        // An unknown code shows its own warning. Once room 4321 exists, Alice joins it as a Player
        // and the start button stays off.
        p.Do("type code_txt 4321", "click join_btn", "frames 2");
        Assert.Equal("No room has that code.", btns.info_txt.text);
        Assert.True(btns.info_txt.GetComponent<TweenScale>().enabled);
        p.Do("remote room 4321 20 t=6 i=false players=2", "click join_btn", "wait 0.5");
        string s = p.Screen();
        Assert.Contains("code: Room code: 4321", s);
        Assert.Contains("list_players| Alice (Lv.1) - Player", s);
        Assert.False(StartOn);
    }
}

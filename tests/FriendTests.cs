/*
 * Checks the friends panel and the notices other players send over TNet, with other accounts
 * driven through "remote" commands to the test server. Account makes a named remote account.
 * Friends records friendships on the server, then delivers a /friendSucced message whose notice is
 * confirmed so the game reloads its list. Outgoing messages show in Do's output as "TNet send
 * Message to <id>: <userId>|<name>, <command>", and panel state is read from the screen dump.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The friends panel, and notices from other players over TNet.
public class FriendTests
{
    [Fact]
    public void FriendPanelListsStatesInvitesAndDeletes() => Isolated.Run(typeof(FriendTests), nameof(FriendPanel));

    [Fact]
    public void InviteButtonIsOnlyForOnlineFriendsNotYetInvitedToThisRoom() => Isolated.Run(typeof(FriendTests), nameof(InviteButton));

    [Fact]
    public void NoticesAddTheRequestingFriendAndJoinTheInvitedRoom() => Isolated.Run(typeof(FriendTests), nameof(Notices));

    [Fact]
    public void FriendRequestsStopAtTheLimitAndAcceptanceReloadsTheList() => Isolated.Run(typeof(FriendTests), nameof(FriendLimit));

    [Fact]
    public void NoticesCloseAfterTenSecondsAndInvitesWaitOutsideRooms() => Isolated.Run(typeof(FriendTests), nameof(NoticeRules));

    public static Play Online()
    {
        var p = Play.Online("Tester");
        // Checks in and waits a second before any step of the test runs.
        p.Do("click btn_checkIn", "wait 1");
        return p;
    }

    static string Account(Play p, string name)
    {
        string id = p.Account();
        // The name set through update_country is the nickname later screens and server lists show.
        p.Do("remote api update_country id=" + id + " name=" + name);
        return id;
    }

    // Friends made on the server side, then told to the game as an accepted request.
    static string[] Friends(Play p, params string[] names)
    {
        string[] ids = names.Select(n => Account(p, n)).ToArray();
        // Each friendship is added from the other account's side, naming this user as the friend.
        foreach (string id in ids) p.Do("remote api friend_add id=" + id + " friendId=" + GameData.user.id);
        // Only the first account sends /friendSucced; confirming its notice reloads the whole
        // list, which brings in every name at once.
        p.Do("remote msg " + ids[0] + " " + names[0] + " /friendSucced", "wait 1", "click NoticeWin/btn_ok", "wait 1");
        return ids;
    }

    static string ServerFriends(Play p, string id) => p.Do("remote api friends id=" + id);

    static void FriendPanel()
    {
        var p = Online();
        string[] ids = Friends(p, "Bob", "Carol", "Dave");
        // remote online takes an account, a state and a level. State 0 shows Online, state 1 shows
        // In a game, and an account never marked shows Offline with no level.
        p.Do("remote online " + ids[0] + " 0 7", "remote online " + ids[1] + " 1 3", "click friend_btn", "wait 1");
        string s = p.Screen();
        Assert.Contains("friendcount: Friends: 3/5", s);
        Assert.Contains("friendItem: Bob Lv:7\n  state: Online\n  friendItem: Carol Lv:3\n  state: In a game\n  friendItem: Dave\n  state: Offline", s);

        // btn_invite#1 is Bob's entry; inviting brings up the room page and sends /invite with the
        // room's name.
        string sent = p.Do("click btn_invite#1", "wait 1");
        Assert.Contains("== RoomPage", p.Screen());
        Assert.Contains("TNet send Message to " + ids[0] + ": " + GameData.user.id + "|Tester, /invite, " + BattleNet.room.name, sent);

        // In edit mode the same button deletes, and #3 is Dave's entry.
        p.Do("click RoomPage/friend_btn", "wait 1", "click edit_btn", "click btn_invite#3");
        Assert.Contains("info_txt: Remove Dave from your friends?", p.Screen());
        p.Do("click Alert/btn_ok", "wait 1");
        s = p.Screen();
        Assert.Contains("friendcount: Friends: 2/5", s);
        Assert.DoesNotContain("Dave", s);
        Assert.DoesNotContain("\"nickname\":\"Dave\"", ServerFriends(p, GameData.user.id));
        p.Do("click RoomPage/friend_btn", "wait 1");
        // Pressing the friend button on the room page again closes the list.
        Assert.DoesNotContain("== FriendList", p.Screen());
    }

    static void InviteButton()
    {
        var p = Online();
        string bob = Friends(p, "Bob")[0];
        Func<string> button = () => Regex.Match(p.Screen(), "btn_invite\\S*").Value;
        p.Do("click friend_btn", "wait 1");
        // The button stays off until the friend is online and idle: state 1 keeps it off, state 0
        // turns it on.
        Assert.Equal("btn_invite\"Invite\"(off)", button());
        p.Do("remote online " + bob + " 1 2");
        Assert.Equal("btn_invite\"Invite\"(off)", button());
        p.Do("remote online " + bob + " 0 2");
        Assert.Equal("btn_invite\"Invite\"", button());

        p.Do("click btn_invite", "wait 1", "click RoomPage/friend_btn", "wait 1");
        // After the invite it reads Invited and stays off in this room. Edit mode turns it into
        // Delete, and closing the alert cancels the removal.
        Assert.Equal("btn_invite\"Invited\"(off)", button());
        p.Do("click edit_btn");
        Assert.Equal("btn_invite\"Delete\"", button());
        p.Do("click btn_invite", "click Alert/btn_close", "click edit_btn", "wait 1");
        Assert.Equal("btn_invite\"Invited\"(off)", button());
        Assert.Contains("Friends: 1/5", p.Screen());

        // Leaving the room clears the invited mark, so the button is usable again.
        p.Do("click leave_btn", "wait 2", "click friend_btn", "wait 1");
        Assert.Equal("btn_invite\"Invite\"", button());
    }

    static void Notices()
    {
        var p = Online();
        string bob = Account(p, "Bob");
        // Accepting a /friend request sends /friendSucced back, adds Bob locally and puts Tester
        // on Bob's server list.
        p.Do("remote msg " + bob + " Bob /friend", "wait 1");
        Assert.Contains("== NoticeWin\n  info_txt: Bob\n  title_txt: Friend request\n  buttons: btn_ok btn_close", p.Screen());
        string sent = p.Do("click NoticeWin/btn_ok", "wait 1");
        Assert.Contains("TNet send Message to " + bob + ": " + GameData.user.id + "|Tester, /friendSucced", sent);
        Assert.Equal("Bob", Assert.Single(GameData.friends).nickname);
        Assert.Contains("\"nickname\":\"Tester\"", ServerFriends(p, bob));
        Assert.DoesNotContain("== NoticeWin", p.Screen());

        // remote room makes a room named 7777, and accepting the invitation joins it.
        p.Do("remote room 7777 20 t=6", "remote msg " + bob + " Bob /invite 7777");
        Assert.Contains("title_txt: Game invitation", p.Screen());
        p.Do("click NoticeWin/btn_ok", "wait 2");
        Assert.Contains("== RoomPage", p.Screen());
        Assert.Equal("7777", BattleNet.room.name);
    }

    static void FriendLimit()
    {
        var p = Online();
        Friends(p, "Ann", "Ben", "Cat", "Dan", "Eve");
        Assert.Equal(5, GameData.friends.Count);
        // A deletion asked for and called off leaves nothing behind on the reused alert.
        p.Do("click friend_btn", "wait 1", "click edit_btn", "click btn_invite#1", "click Alert/btn_close", "click edit_btn");
        string fay = Account(p, "Fay");
        // Rejecting with btn_close must not bring up the alert left over from the cancelled
        // deletion.
        p.Do("remote msg " + fay + " Fay /friend", "click NoticeWin/btn_close", "wait 1");
        Assert.DoesNotContain("== Alert", p.Screen());

        // Accepting while the list is full shows the full-list alert instead of sending
        // /friendSucced, and the server gets no new friend.
        string sent = p.Do("remote msg " + fay + " Fay /friend", "wait 1", "click NoticeWin/btn_ok", "wait 1");
        Assert.Contains("info_txt: Your friend list is full.", p.Screen());
        p.Do("click Alert/btn_ok", "wait 1");
        Assert.Equal(5, GameData.friends.Count);
        Assert.DoesNotContain("/friendSucced", sent);
        Assert.DoesNotContain("\"nickname\":\"Fay\"", ServerFriends(p, GameData.user.id));
    }

    static void NoticeRules()
    {
        var p = Online();
        string bob = Account(p, "Bob");
        // A notice still shows at 9.5 seconds and is gone by 10.5.
        p.Do("remote msg " + bob + " Bob /liked", "wait 9.5");
        Assert.Contains("title_txt: You got a like\n  buttons: btn_ok\n", p.Screen());
        p.Do("wait 1");
        Assert.DoesNotContain("== NoticeWin", p.Screen());

        // An invite that arrives while in a newly created private room raises no notice.
        p.Do("click private_btn", "click create_btn1", "wait 2", "remote msg " + bob + " Bob /invite 1234", "wait 1");
        Assert.Contains("== RoomPage", p.Screen());
        Assert.DoesNotContain("== NoticeWin", p.Screen());
    }
}

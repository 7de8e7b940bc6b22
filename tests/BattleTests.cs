/*
 * Drives single-player matches against the computer through Play, which runs scripted clicks,
 * drags and waits and returns its output, then checks the screen dump and the DFE singleton. Each
 * Fact hands a private static body to Isolated.Run by name, so every body starts from fresh static
 * game state. StartMatch opens a match from the title screen, and Until steps frames against the
 * game clock.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A single battle against the computer.
public class BattleTests
{
    /// <summary>
    /// Steps whole frames, so the clock can pass the target by up to one frame; Rounds therefore
    /// checks a few tenths of a second before and after each round boundary.
    /// </summary>
    static void Until(float gameTime)
    {
        while (DFE.instance.gameTime < gameTime) Session.Frame();
    }

    static Play StartMatch(string level)
    {
        var play = new Play();
        // The level name must match a button called <level>_btn, and the one-second wait lets the
        // match page come up before the caller acts.
        play.Do("click start_btn", "click " + level + "_btn", "wait 1");
        return play;
    }

    [Fact]
    public void MatchAgainstComputerEndsOnResultPageAndContinueGoesToTitle() => Isolated.Run(typeof(BattleTests), nameof(SingleMatch));

    static void SingleMatch()
    {
        var play = StartMatch("abyss");
        // After picking unit11, dragging unit7 and opening help, the tip reads Shield Guard and
        // unit11 stays starred as the selection.
        play.Do("click unit11", "drag unit7 5 5", "click help_btn");
        string screen = play.Screen();
        Assert.Contains("tip_txt: Shield Guard", screen);
        Assert.Contains("howtoplay_txt", screen);
        Assert.StartsWith("== IngamePage", screen);
        Assert.DoesNotContain("== RoomPage", screen);
        Assert.DoesNotContain("== StartPage", screen);
        Assert.Contains("unit11\"Heavy Cavalry\"*", screen);
        // Waits in ten-second steps, at most sixty, for the result page; if it never comes, the
        // title check below fails.
        for (int i = 0; i < 60 && !play.Screen().Contains("== ResultPage"); i++) play.Do("wait 10");
        // The expected title follows whichever side won, so the check holds for either outcome.
        Assert.Contains("title: " + (DFE.instance.isWin ? "Victory" : "Defeat"), play.Screen());
        play.Do("click continue_btn");
        Assert.StartsWith("== StartPage", play.Screen());
        // Both teams must be empty after continuing, so no unit outlives the match.
        Assert.Empty(DFE.instance.teamA.Concat(DFE.instance.teamB));
    }

    [Fact]
    public void BuyingNeedsMoneyAndPopulationWithIncomeCapped() => Isolated.Run(typeof(BattleTests), nameof(Buying));

    static void Buying()
    {
        new Play();
        PlayerSyncData p = DFE.instance.playerSyncData1;
        EntityInfo knight = DFE.instance.grid.entities[5];
        // SetData takes money, income and population, in the order the array check shows. 179
        // money fails, and 180 money with population 1 also fails, so the entity at index 5 costs
        // 180 and needs 2 population.
        p.SetData(179, 100, 2);
        Assert.False(p.PayUnit(knight));
        p.SetData(180, 100, 1);
        Assert.False(p.PayUnit(knight));
        // A failed purchase leaves all three values untouched.
        Assert.Equal(new[] { 180, 100, 1 }, new int[] { p.money, p.income, p.population });
        p.SetData(180, 3990, 2);
        Assert.True(p.PayUnit(knight));
        // 180 - 180 = 0 money and 2 - 2 = 0 population, while income rises from 3990 but stops at
        // the cap of 4000.
        Assert.Equal(new[] { 0, 4000, 0 }, new int[] { p.money, p.income, p.population });
    }

    [Fact]
    public void EachRoundOfSixThenThirtySecondsPaysIncomeRefillsPopulationAndLetsTheComputerPick() => Isolated.Run(typeof(BattleTests), nameof(Rounds));

    static void Rounds()
    {
        StartMatch("easy");
        // The player buys nothing, so money counts the income paid.
        PlayerInstance.self.selected = 0;
        // Money is 0 at 4.8 s and 600 at 5.2 s, once round 1 has begun. Round 2 begins near 35 s,
        // pays another 600 and refills population to 40.
        PlayerSyncData p = DFE.instance.playerSyncData1, com = DFE.instance.playerSyncData2;
        Until(4.8f);
        Assert.Equal(0, DFE.instance.round);
        Assert.Equal(0, (int)p.money);
        Until(5.2f);
        Assert.Equal(1, DFE.instance.round);
        Assert.Equal(600, (int)p.money);
        // Lowering population mid-round shows that it is refilled only when the next round begins.
        p.population = 3;
        Until(34.8f);
        Assert.Equal(1, DFE.instance.round);
        Assert.Equal(new[] { 600, 3 }, new int[] { p.money, p.population });
        // With 20000 money the computer can buy at the round start, and its id must then be 14 or
        // 15.
        com.money = 20000;
        Until(35.3f);
        Assert.Equal(2, DFE.instance.round);
        Assert.Equal(new[] { 1200, 40 }, new int[] { p.money, p.population });
        Assert.Contains((int)com.id, new[] { 14, 15 });
    }

    [Fact]
    public void ABaseFallEndsTheMatchInSlowMotionAndItsSideLoses() => Isolated.Run(typeof(BattleTests), nameof(BaseFall));

    static void BaseFall()
    {
        var play = StartMatch("easy");
        // One second after the computer's boss dies, time runs at 0.2 and the result is still
        // hidden. Two seconds later, time is back to 1 and the title reads Victory.
        DFE.instance.playerSyncData2.boss.die();
        play.Do("wait 1");
        Assert.Equal(0.2f, Time.timeScale);
        Assert.DoesNotContain("== ResultPage", play.Screen());
        play.Do("wait 2");
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("title: Victory", play.Screen());

        // A second match on the normal level runs as game type 2, and losing the player's own boss
        // there gives Defeat.
        play.Do("click continue_btn", "click start_btn", "click normal_btn", "wait 1");
        Assert.Equal(2, DFE.instance.gameType);
        DFE.instance.playerSyncData1.boss.die();
        play.Do("wait 3");
        Assert.Contains("title: Defeat", play.Screen());
    }

    [Fact]
    public void ElephantUnlocksAt900IncomeAndSteamTankAt1500() => Isolated.Run(typeof(BattleTests), nameof(Unlocks));

    static void Unlocks()
    {
        var play = StartMatch("easy");
        // 899 and 1499 sit just below their thresholds and leave the unit disabled, while 900 and
        // 1500 enable it. Values under 1000 test unit14, the rest unit15.
        foreach (int income in new[] { 899, 900, 1499, 1500 })
        {
            PlayerSyncData.self.income = income;
            int unit = income < 1000 ? 14 : 15;
            // One frame lets the buttons follow the new income before the click, and a click on a
            // disabled button puts "is disabled" in the output.
            bool off = play.Do("frames 1", "click unit" + unit).Contains("is disabled");
            Assert.Equal(income != 900 && income != 1500, off);
            Assert.Equal(off ? 0 : unit, (int)PlayerInstance.self.id);
            // Clearing the id keeps one pass's selection from reaching the next pass's check.
            PlayerInstance.self.id = 0;
        }
    }

    [Fact]
    public void CameraFollowsUnlessSetFreeAndDragsAndZoomsWithinLimits() => Isolated.Run(typeof(BattleTests), nameof(CameraMoves));

    static void CameraMoves()
    {
        var play = new Play();
        play.Do("click score_btn", "click camera_btn");
        Assert.Contains("camera_btn\"Camera: free\"", play.Screen());
        play.Do("click back_btn", "click start_btn", "click easy_btn", "wait 8");
        Transform cam = Camera.main.transform;
        tk2dCamera zoom = Camera.main.GetComponent<tk2dCamera>();
        Assert.Equal(0f, cam.position.x);
        // A free camera starts the match at x 0; dragging from right to left moves it to positive
        // x.
        play.Do("mouse down 900 400", "mouse move 300 300", "mouse up 300 300", "wait 1");
        Assert.True(cam.position.x > 1);
        // One scroll out gives 210 pixels per meter. Twelve scrolls in stop at 300 and a large
        // pinch stops at 100, each given two seconds to settle.
        play.Do("scroll -1", "wait 2");
        Assert.Equal(210f, zoom.CameraSettings.orthographicPixelsPerMeter, 0);
        for (int i = 0; i < 12; i++) play.Do("scroll 1");
        play.Do("wait 2");
        Assert.Equal(300f, zoom.CameraSettings.orthographicPixelsPerMeter, 0);
        play.Do("pinch -500", "wait 2");
        Assert.Equal(100f, zoom.CameraSettings.orthographicPixelsPerMeter, 0);

        // Pressing the camera button again turns following back on, so in the new match the camera
        // moves past x -5 within two seconds.
        play.Do("click quit_btn", "click score_btn", "click camera_btn", "click back_btn", "click start_btn", "click easy_btn", "wait 2");
        Assert.True(cam.position.x < -5);
    }
}

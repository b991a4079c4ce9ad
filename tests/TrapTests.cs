/*
 * Plays stage1's traps: the struggle after being caught and what winning or losing it does, spikes
 * and hearts, coins, the drop and moving traps, and the stage end. Trapped and Freed reach the
 * struggle, or the point just past it, in a single call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TrapTests : GameTest
{
    /// <summary>
    /// Fill of the HUD struggle bar. The tests read it before and after frames run.
    /// </summary>
    private static float Bar => Find("HUD/struggleBar").GetComponent<Slider>().value;

    /// <summary>
    /// Caught by the trap, pressed free with E, and through the lines that follow.
    /// </summary>
    private static void Freed()
    {
        Trapped();
        // Eight E presses win the struggle.
        Run("press E", "press E", "press E", "press E", "press E", "press E", "press E", "press E");
        Skip();
    }

    [Fact]
    public void TrapCatchesThePlayerAndEnoughEPressesFreeItWithTheSuccessSound()
    {
        ToStage();
        Skip();

        var screen = WalkTo(6.1f);
        Assert.True(PlayerMovement.isStruggle);
        // The trap object is removed once it has caught the player.
        Assert.Null(Find("Trap"));
        Assert.Contains("one-shot AudioController[3]: trap", screen);
        // The struggle bar starts half full.
        Assert.Contains("slider HUD/struggleBar: 0.50 at (840.00, 708.75)", screen);
        Assert.Contains("text TextPlayer/textBg/text: 135", Run("wait 30"));
        Skip();
        var bar = Bar;
        // The left operand of && runs first, so the five frames pass before the second read. The
        // bar sinks when E is not pressed.
        Assert.True(Run("wait 5") != null && Bar < bar);

        screen = Run("press E", "press E", "press E", "press E", "press E", "press E", "press E", "press E");
        Assert.Contains("one-shot AudioController[3]: struggle success", screen);
        Assert.False(PlayerMovement.isStruggle);
        Assert.Contains("text TextPlayer/textBg/text: 139", Run("wait 30"));
    }

    [Fact]
    public void LosingTheStruggleCostsAHeartSlowsAndBlinksAndTheStandingViewFollows()
    {
        Trapped();

        // X brings up the standing view during the struggle.
        var screen = Run("press X");
        Assert.Contains("image TextPlayer/standingGroup/body: body1", screen);
        Assert.Contains("image TextPlayer/standingGroup/debuff: debuff1", screen);
        // Waiting without pressing E loses the struggle. h2 changes to its debuff image and h3 is
        // gone, so one heart was lost.
        screen = Until(() => !PlayerMovement.isStruggle);
        Assert.Contains("image HUD/h2: heart debuff", screen);
        Assert.DoesNotContain("HUD/h3", screen);
        Assert.Contains("text TextPlayer/textBg/text: 141", Run("wait 25"));
        screen = Skip();
        Assert.Contains("image TextPlayer/standingGroup/body: body2", screen);
        Assert.Contains("image TextPlayer/standingGroup/debuff: debuff1", screen);

        // Holding Right after the loss gives 5 instead of 6.
        Assert.Contains("velocity (5.00, 0.00)", Run("down RightArrow"));
        Assert.Contains("sprite Player: player at", Run("wait 3"));
        // The printed screens of twelve frames are joined into one string, so a blink at any of
        // those frames is found.
        Assert.Contains(", alpha 0.50", Enumerable.Range(0, 12).Select(_ => Run("wait 1")).Aggregate((a, b) => a + b));
        // After 300 more frames, the debuff is gone and the speed is back to 6.
        Run("up RightArrow", "wait 300");
        Assert.DoesNotContain("debuff", Run("down RightArrow"));
        Assert.Contains("velocity (6.00, 0.00)", Program.Print());
        // Another X hides the standing view again.
        Assert.DoesNotContain("standingGroup", Run("up RightArrow", "press X"));
    }

    [Fact]
    public void SpikesKnockBackAndCostHeartsAndTheLastHeartSendsThePlayerHomeAfterItsLinesOnce()
    {
        Trapped();
        Until(() => !PlayerMovement.isStruggle);
        Skip();

        Run("down RightArrow");
        // Walking right runs until the spikes push the player back, shown by a negative x
        // velocity.
        var screen = Until(() => Find("Player").GetComponent<Rigidbody2D>().velocity.x < 0);
        Assert.Contains("one-shot AudioController[3]: hurt", screen);
        // h2 is gone, so the spikes cost a heart.
        Assert.DoesNotContain("HUD/h2", screen);
        Assert.Contains("image TextPlayer/standingGroup/body: body3", Run("up RightArrow", "press X"));

        // The second X closes the view. After 180 frames, walking on hits the spikes again, which
        // takes the last heart and starts the fail lines.
        Run("press X", "wait 180", "down RightArrow");
        Until(() => TextPlayer.playing);
        Assert.Contains("text TextPlayer/textBg/text: 194", Run("up RightArrow", "wait 20"));
        Assert.StartsWith("== homeScene", Skip());
        Assert.True(Stage1.isFailLearned);
        // Both stageLearned values are saved as true after the fail lines.
        Assert.Contains("\"stageLearned\":[true,true]", JsonRead("saveData1.json"));
    }

    [Fact]
    public void AfterTheFailLinesWereSeenTheLastHeartSendsThePlayerHomeAtOnce()
    {
        ToStage();
        Skip();
        // The flag is set by hand, so losing every heart skips the fail lines.
        Stage1.isFailLearned = true;

        Find("Player").GetComponent<HeartManager>().UpdateHeart(0);

        Assert.StartsWith("== homeScene", Run("wait 1"));
        Assert.False(TextPlayer.playing);
    }

    [Fact]
    public void CoinsPlayTheirSoundVanishAndCountInFourDigitsAcrossScenesAndSaves()
    {
        ToStage();
        Skip();

        var screen = WalkTo(4.3f);
        // Two coins are picked up by x = 4.3. Each one plays its sound and vanishes.
        Assert.Equal(2, screen.Split('\n').Count(l => l.StartsWith("one-shot AudioController[3]: coin")));
        Assert.Null(Find("Coin1"));
        Assert.Contains("text HUD/coin: 0002", screen);

        // A retry keeps the count at 2 and puts the coins back in the stage.
        screen = Run("press Escape", $"click {Esc}5", "wait 2");
        Assert.Contains("text HUD/coin: 0002", screen);
        Assert.NotNull(Find("Coin1"));
        Run("press Escape", $"click {Esc}2", $"click {List}b2", $"click {List}confirmBox/ok");
        // The saved slot holds the count as a plain number.
        Assert.Contains("\"coin\":2", JsonRead("saveData2.json"));
    }

    [Fact]
    public void DropTrapFallsWhenItsTriggerIsTouchedAndGoesFarBelowWhileTheMovingTrapGoesToAndFro()
    {
        Freed();
        // MoveTrap's x is read after each of 300 frames, and it must span exactly 20 to 26.
        var moving = Enumerable.Range(0, 300).Select(_ => { Program.Run("wait 1"); return Find("MoveTrap").transform.position.x; }).ToList();
        Assert.Equal((20f, 26f), (moving.Min(), moving.Max()));

        WalkTo(14.2f);
        // Touching the trigger removes it. Sixty frames later the trap is below y = 6, and after
        // another 100 it is gone.
        Assert.Null(Find("DropDetection"));
        var drop = Find("DropTrap");
        Run("wait 60");
        Assert.True(drop.transform.position.y < 6f);
        Run("wait 100");
        Assert.Null(Find("DropTrap"));
    }

    [Fact]
    public void StageEndStopsTheMusicAndPausesForTwoSecondsOfRealTimeThenOpensHome()
    {
        Freed();
        WalkTo(14.2f);
        Run("wait 160");
        WalkTo(18.5f);

        // Holding Right and jumping carries the player to the stage end, which pauses the player.
        Run("down RightArrow", "press Space");
        var screen = Until(() => PlayerMovement.isPause);
        Assert.Contains("one-shot AudioController[3]: stage clear", screen);
        // No music line is printed once the stage is cleared.
        Assert.DoesNotContain("audio AudioController[2]", screen);
        // Frames are counted until the scene leaves stage1, while the player is paused. The range
        // allows one frame either side of 133.
        int frames = 0;
        for (; UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "stage1"; frames++)
        {
            Program.Run("wait 1");
        }
        Assert.InRange(frames, 132, 134);
        Assert.Contains("one-shot AudioController[3]: door", Program.Print());
        // One frame later, home's music is playing and the player is no longer paused.
        Assert.Contains("audio AudioController[2]: home stage, loop", Run("wait 1"));
        Assert.False(PlayerMovement.isPause);
    }
}

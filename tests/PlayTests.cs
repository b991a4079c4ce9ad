/*
 * Plays the game through typed commands: typing and advancing dialogue, portraits, CG and sounds,
 * the home opening and its autosave, walking, jumping and the camera, doors, the stage intro, the
 * NPC and the F11 guide. Most tests start from ToHome or ToStage and check lines of the printed
 * screen, live object positions and the save files.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void DialogueTypesEachLineAndAClickOrReturnShowsItThenGoesOn()
    {
        Program.Start("TitleScene");

        var screen = Run("click Title/start", "wait 5");
        // After five frames only the first characters are typed. The newline in the expected text
        // shows the line ends there.
        Assert.Contains("text TextPlayer/textBg/text: 1番\n", screen);
        Assert.Contains("text TextPlayer/textBg/sayName: ミルフィ", screen);
        // A click while the line is typing shows the whole line.
        Assert.Contains("text TextPlayer/textBg/text: 1番目のセリフ。", Run(Click));
        Assert.Contains("image TextPlayer/textBg/tip: next", Program.Print());
        screen = Run(Click, "press Return");
        Assert.Contains("text TextPlayer/textBg/text: 2番目のセリフ。\\n続き。", screen);
        Assert.Contains("text TextPlayer/textBg/sayName: 勇者", screen);
        // Return on a finished line goes on, and the next line starts typing.
        Assert.Contains("text TextPlayer/textBg/text: 3\n", Run("press Return"));
    }

    [Fact]
    public void DialogueShowsPortraitAndCgPlaysItsSoundsAndHidesTheHud()
    {
        Program.Start("TitleScene");

        var screen = Run("click Title/start", "wait 2");
        Assert.Contains("image TextPlayer/standingGroup/body: body1", screen);
        Assert.Contains("animator TextPlayer/standingGroup/face: index 1", screen);
        Assert.Contains("audio AudioController[1]: voice1, once, volume 0.50", screen);
        Assert.Contains("audio AudioController[2]: home stage, loop, volume 0.50", screen);
        // No HUD entry is printed while the dialogue runs.
        Assert.DoesNotContain("HUD/", screen);
        screen = Run(Click, Click, Click, Click, Click, Click);
        Assert.Contains("image TextPlayer/cgGroup/cg: cg1", screen);
        Assert.DoesNotContain("standingGroup", screen);
        screen = Run(Click, Click, Click, Click, Click, Click);
        Assert.Contains("image TextPlayer/standingGroup/debuff: debuff1", screen);
        Assert.Contains("image TextPlayer/standingGroup/face: smile", screen);
        Assert.Contains("audio AudioController[3]: chime, once", screen);
    }

    [Fact]
    public void HomeOpeningRunsFastWithCtrlThenFreesThePlayerAndAutosavesOnce()
    {
        var screen = ToHome();

        // By the end of ToHome the dialogue is over and nothing of TextPlayer is printed.
        Assert.DoesNotContain("TextPlayer/", screen);
        Assert.Contains("text HUD/coin: 0000", screen);
        Assert.False(PlayerMovement.isPause);
        Assert.True(JsonRead("saveData1.json").Contains("\"isHomeStartFirst\":true"));
        // The autosave is deleted so that, if any later input wrote it again, the file would be
        // back.
        File.Delete(DataFile("saveData1.json"));
        // With the dialogue closed, the click area is not shown, so the host returns this message
        // instead of null.
        Assert.Equal("nothing shown at TextPlayer/TextClickArea", Program.Run(Click));
        Run("press Return", "wait 10");
        Assert.False(File.Exists(DataFile("saveData1.json")));
    }

    [Fact]
    public void PlayerMovesTurnsJumpsTwiceAndTheCameraFollowsWithParallax()
    {
        ToHome();

        // Thirty frames of LeftArrow take the player to about x = -3.
        var screen = Walk("LeftArrow", 30);
        Assert.Contains("sprite Player: player at (-3.", screen);
        Assert.DoesNotContain("flipX", screen.Split('\n').First(l => l.StartsWith("sprite Player")));
        Assert.Contains("camera Main Camera at (-3.", screen);
        var camera = Find("Main Camera").transform.position;
        // The far background follows the camera exactly and the middle background moves at half
        // its rate: a camera at x = -3.2 puts it at -1.6.
        Assert.Equal(camera.x, Find("farBackground").transform.position.x);
        Assert.Equal(camera.x / 2f, Find("middleBackground").transform.position.x, 3);
        // D moves the player like RightArrow, and turning right adds flipX to the sprite.
        Assert.Contains("animator Player: isGrounded True, moveSpeed 6", Run("down D"));
        Assert.Contains("flipX", Run("up D"));

        // Two jumps each play a jump sound. A third press in the air plays none.
        screen = Run("press Space", "wait 10", "press Space", "wait 10");
        Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("one-shot AudioController[3]: jump")));
        Assert.Contains("animator Player: isGrounded False", screen);
        Assert.DoesNotContain("jump", Run("press Space"));
        Assert.True(Find("Player").transform.position.y > 4f);
        // The player rises above 4 but the camera stops at y = 4.
        Assert.Equal(4f, Find("Main Camera").transform.position.y);

        Walk("RightArrow", 300);
        // After a long walk right, the camera stops at x = 8.3.
        Assert.Equal(8.3f, Find("Main Camera").transform.position.x, 3);
    }

    [Fact]
    public void HoldingUpWhileIdlePansTheViewWhichSnapsBackOnRelease()
    {
        ToHome();

        // Holding Up while standing still raises the camera and the middle background above 2.
        // Releasing it puts both back at y = 1 at once, with no easing.
        Run("down UpArrow", "wait 30");
        Assert.True(Find("Main Camera").transform.position.y > 2f);
        Assert.True(Find("middleBackground").transform.position.y > 2f);
        Run("up UpArrow");
        Assert.Equal(1f, Find("Main Camera").transform.position.y);
        Assert.Equal(1f, Find("middleBackground").transform.position.y);
    }

    [Fact]
    public void DoorOnePlaysItsLinesAndAutosavesThenOpensStageOneWhileTheOthersAreLocked()
    {
        ToHome();
        // The autosave is deleted first, so the file found after the door's lines shows that the
        // door wrote it.
        File.Delete(DataFile("saveData1.json"));

        var screen = Walk("RightArrow", 45);
        Assert.Contains("text TextPlayer/textBg/text: 119", screen);
        Assert.True(File.Exists(DataFile("saveData1.json")));
        Assert.Contains("text Door1/Text: [E] stage1", Skip());
        // Walking on from door 1 removes its prompt. Door 2 only shows Locked.
        Assert.DoesNotContain("Door1/Text", Walk("RightArrow", 30));
        Assert.Contains("text Door2/Text: Locked", Program.Print());
        Walk("RightArrow", 30);
        // E at door 3 loads nothing and the prompt still reads Locked. Sixty frames left lead back
        // to door 1, whose E opens stage1.
        Assert.Contains("text Door3/Text: Locked", Run("press E"));
        Walk("LeftArrow", 60);
        Assert.StartsWith("== stage1", Run("press E", "wait 2"));
    }

    [Fact]
    public void StageOneIntroPlaysOnceAfterTheFadeAndLaterEntriesPlayTheStageMusic()
    {
        var screen = ToStage();
        // The fade mask is on screen right after entry. The intro line comes 30 frames later.
        Assert.Contains("image SceneFade/maskImage: plain", screen);
        Assert.Contains("text TextPlayer/textBg/text: 126", Run("wait 30"));
        Assert.Contains("audio AudioController[2]: 关卡中, loop", Skip());
        // stageLearned is written with true as its first value once the intro has been seen.
        Assert.True(Stage1.isLearned && JsonRead("saveData1.json").Contains("\"stageLearned\":[true"));
        Assert.DoesNotContain("SceneFade", Run("wait 100"));

        // Reloading with b5 after the intro plays no dialogue and starts the stage music at once.
        screen = Run("press Escape", $"click {Esc}5", "wait 30");
        Assert.DoesNotContain("TextPlayer/", screen);
        Assert.Contains("audio AudioController[2]: 关卡中, loop", screen);
    }

    [Fact]
    public void NpcFacesThePlayerAndSaysItIsInDevelopmentWhileThePlayerIsBesideIt()
    {
        ToHome();
        // At the start the NPC sprite is flipped.
        Assert.Contains("sprite NPC: NPC at (-4.00, 1.00), flipX", Program.Print());

        var screen = Run("down LeftArrow", "wait 40", "up LeftArrow", "press E");
        // The newline right after the position shows flipX is gone once the player stands beside
        // it.
        Assert.Contains("sprite NPC: NPC at (-4.00, 1.00)\n", screen);
        Assert.Contains("text NPC/Tip: 開発中", screen);
        // Walking back to x = 0 removes the tip.
        Assert.DoesNotContain("NPC/Tip", WalkTo(0f));
    }

    [Fact]
    public void F11ShowsAndHidesTheGuideForTheLanguage()
    {
        ToHome();

        // F11 toggles the guide. The image for the default language ends in _jp.
        Assert.Contains("image HUD/F11Tip/TipImage: Guide_jp", Run("press F11"));
        Assert.DoesNotContain("TipImage", Run("press F11"));
    }
}

/*
 * Drives the title screen, settings box, pause menu and save, load and gallery lists through typed
 * commands, and checks the printed screen, audio volumes and files in the save folder. Volumes()
 * and EscHighlights() read live objects to check what the printed screen does not show. Several
 * tests call Relaunch() between steps, so the only thing carried from one step to the next is the
 * save folder. This shows what a later launch reads back from disk.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    // AudioController's voice, music and sound-effect volumes.
    private static float[] Volumes() => Find("AudioController").GetComponents<AudioSource>().Select(s => s.volume).ToArray();

    /// <summary>
    /// Buttons are named b1 to b6 under the Esc prefix, so index 0 of the result is b1.
    /// </summary>
    private static bool[] EscHighlights() => Enumerable.Range(1, 6).Select(i => Find(Esc + i).GetComponent<Image>().enabled).ToArray();

    [Fact]
    public void FirstLaunchShowsTheMenuWithNewGameHighlightedAtHalfVolumeInAWindow()
    {
        Program.Start("TitleScene");

        var screen = Program.Print();
        // Without a globalData.json the window is 1680x945 and not full screen.
        Assert.StartsWith("== TitleScene, screen 1680x945 windowed", screen);
        Assert.Contains("text Title/start/Text (TMP): ニューゲーム", screen);
        // Exactly one line starts with "image Title/", so the start button is the only one
        // highlighted.
        Assert.Single(screen.Split("\n"), l => l.StartsWith("image Title/"));
        Assert.Contains("image Title/start: highlight", screen);
        Assert.Equal(new[] { 0.5f, 0.5f, 0.5f }, Volumes());
        Assert.Equal(0.5f, Find(Settings + "bgm").GetComponent<Slider>().value);
    }

    [Fact]
    public void LaunchBringsBackTheSavedLanguageVolumesAndFullScreen()
    {
        // The file is written before Start, so the launch has to read it from the save folder.
        File.WriteAllText(DataFile("globalData.json"), "{\"volBgm\":0.2,\"volSe\":0.3,\"volTs\":0.4,\"currLang\":3,\"isFullScreen\":true}");

        Program.Start("TitleScene");

        var screen = Program.Print();
        Assert.StartsWith("== TitleScene, screen 1920x1080 full screen", screen);
        Assert.Contains("text Title/start/Text (TMP): 新遊戲", screen);
        // Volumes() lists voice, music and effects in that order, so volTs 0.4 comes first, then
        // volBgm 0.2, then volSe 0.3.
        Assert.Equal(new[] { 0.4f, 0.2f, 0.3f }, Volumes());
        Assert.True(SaveManager.globalSaveData.isFullScreen);
        Assert.True(Find(Settings + "winGroup/full").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void TitleKeysAndPointerMoveTheHighlightWithinTheEndsAndActivateIt()
    {
        Program.Start("TitleScene");
        Program.Print();

        // Three left presses end on setting with two hover sounds counted; this is the case where
        // a move stops at an end of the row.
        var screen = Run("press LeftArrow", "press A", "press A");
        Assert.Contains("image Title/setting: highlight", screen);
        Assert.Equal(2, screen.Split('\n').Count(l => l.StartsWith("one-shot Title: hover")));
        // Z activates the highlighted button, and the bgm slider becoming active shows that the
        // settings box opened.
        Run("press Z");
        Assert.True(Find(Settings + "bgm").activeInHierarchy);

        // Escape closes the settings box. The pointer then moves the highlight to gallery, and D
        // and RightArrow move it right to end.
        Run("press Escape", "hover Title/gallery", "press D", "press RightArrow");
        Assert.Contains("image Title/end: highlight", Program.Print());
        Run("press Return");
        // Return on end only sets the host's quit flag, so the test can go on checking it.
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void NewGameResetsTheProgressAndOpensHome()
    {
        // Every progress flag, door and coin gets a value other than its default here, so the
        // reset done by New Game shows.
        HomeScript.isHomeStartFirst = true;
        Stage1.isLearned = true;
        PlayerMovement.isLearnedStruggle = true;
        StageDoor.isEntered = new[] { false, true, false, false };
        CoinManager.CoinCount = 9;
        Program.Start("TitleScene");

        // Space activates the highlighted New Game. The two frames let the scene load.
        var screen = Run("press Space", "wait 2");

        Assert.StartsWith("== homeScene", screen);
        Assert.False(HomeScript.isHomeStartFirst || Stage1.isLearned || PlayerMovement.isLearnedStruggle);
        // new bool[4] is four false values, one for each door.
        Assert.Equal(new bool[4], StageDoor.isEntered);
        Assert.Equal(0, CoinManager.CoinCount);
    }

    [Fact]
    public void SettingsChangeVolumesLanguageAndWindowAndOkKeepsThemForTheNextLaunch()
    {
        Program.Start("TitleScene");

        Run("click Title/setting", $"set {Settings}bgm 0.8", $"set {Settings}se 0.1", $"set {Settings}voice 0.3");
        // In Volumes() order: voice 0.3, music 0.8, effects 0.1.
        Assert.Equal(new[] { 0.3f, 0.8f, 0.1f }, Volumes());
        var screen = Run($"set {Settings}langGroup/en true", $"set {Settings}winGroup/full true");
        Assert.StartsWith("== TitleScene, screen 1920x1080 full screen", screen);
        Assert.Contains($"text {Settings}winGroup/full/Label: Full Screen", screen);
        Assert.Contains("text Title/start/Text (TMP): New Game", screen);
        // The pause menu's button 4 is relabelled even though the pause menu is closed.
        Assert.Equal("Continue", Find(Esc + "4/Text (TMP)").GetComponent<TMP_Text>().text);
        Assert.Equal("Line 1.", LocalizationManager.Instance.GetText("1"));
        // Going back to windowed gives the default 1680x945 size again.
        Assert.StartsWith("== TitleScene, screen 1680x945 windowed", Run($"set {Settings}winGroup/window true"));
        Run("press Escape");
        Assert.False(Find(Settings + "bgm").activeInHierarchy);
        // Leaving with Escape changes the settings but writes no file. Only ok saves them.
        Assert.False(File.Exists(DataFile("globalData.json")));
        // Ok writes the values in effect at this point: English, windowed and the three volumes.
        Run("click Title/setting", $"click {Settings}ok");

        // Relaunch clears the statics and objects but keeps the folder, so the checks below can
        // only pass if the values came from globalData.json.
        Relaunch();
        Program.Start("TitleScene");

        Assert.Equal(new[] { 0.3f, 0.8f, 0.1f }, Volumes());
        Assert.StartsWith("== TitleScene, screen 1680x945 windowed", Program.Print());
        Assert.Equal("New Game", Find("Title/start/Text (TMP)").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void PauseMenuSettingsChangeItsLabelsAndTheGuideLanguage()
    {
        ToHome();

        // Button 3 of the pause menu opens settings. The last Escape closes only the settings box
        // and goes back to the pause menu.
        Run("press Escape", $"click {Esc}3", $"set {Settings}langGroup/zh true", "press Escape");
        Assert.True(Find(Esc + "1").activeInHierarchy);
        Assert.Equal("继续", Find(Esc + "4/Text (TMP)").GetComponent<TMP_Text>().text);

        // The first Escape closes the pause menu. The guide image then carries the language chosen
        // above.
        Assert.Contains("image HUD/F11Tip/TipImage: Guide_zh", Run("press Escape", "press F11"));
    }

    [Fact]
    public void EscapeOpensThePauseMenuAndClosesOneLayerAPress()
    {
        ToHome();

        // Opening the pause menu pauses the player and puts the highlight on b1.
        Run("press Escape");
        Assert.True(PlayerMovement.isPause);
        Assert.Equal(new[] { true, false, false, false, false, false }, EscHighlights());
        // After the click on b5, the highlight stays on the button the pointer hovered and the
        // scene is still home.
        Run($"hover {Esc}3", $"click {Esc}5");
        Assert.Equal(new[] { false, false, true, false, false, false }, EscHighlights());
        Assert.StartsWith("== homeScene", Program.Print());

        // b2 opens the save list, and clicking slot b2 opens the confirm box. Escape closes the
        // confirm box but leaves the list open.
        Run($"click {Esc}2", $"click {List}b2", "press Escape");
        Assert.False(Find(List + "confirmBox").activeInHierarchy);
        Assert.True(NormalDataListManager.isOpened);
        // One Escape per layer: the list closes, settings opens from b3, and the next Escape
        // closes settings and goes back to the pause menu.
        Run("press Escape", $"click {Esc}3", "press Escape");
        Assert.False(NormalDataListManager.isOpened);
        Assert.True(Find(Esc + "1").activeInHierarchy);
        Run("press Escape");
        Assert.False(Find(Esc + "1").activeInHierarchy);
        Assert.False(PlayerMovement.isPause);
        // With the pause menu gone, holding Right gives the full walking speed of 6.
        Assert.Contains("velocity (6.00, 0.00)", Run("down RightArrow"));

        // b4 closes the pause menu and unpauses the player.
        Run("up RightArrow", "press Escape", $"click {Esc}4");
        Assert.False(PlayerMovement.isPause);
    }

    [Fact]
    public void SaveAsksFirstWritesTheSlotAndShowsItsTimeWhileAutosaveAndCancelWriteNothing()
    {
        ToHome();
        // ToHome has already autosaved to slot 1. Its text is kept so the end of the test can show
        // the file was not touched.
        var autosave = JsonRead("saveData1.json");

        // Clicking the autosave slot b1 opens no confirm box.
        var screen = Run("press Escape", $"click {Esc}2", $"click {List}b1");
        Assert.Contains($"text {List}b1/Text (TMP): Auto Save\\n", screen);
        Assert.Contains($"text {List}b2/Text (TMP): Empty", screen);
        Assert.False(Find(List + "confirmBox").activeInHierarchy);
        Assert.Contains($"text {List}confirmBox/tipText: ここにセーブしますか？", Run($"click {List}b2"));
        // Cancel closes the confirm box without writing slot 2.
        Run($"click {List}confirmBox/cancel");
        Assert.False(File.Exists(DataFile("saveData2.json")));

        screen = Run($"click {List}b2", $"click {List}confirmBox/ok");
        Assert.True(File.Exists(DataFile("saveData2.json")));
        // After the save, the slot label reads as a date, a newline and a time, with a four-digit
        // year and two-digit fields.
        Assert.Matches(@"b2/Text \(TMP\): \d{4}-\d\d-\d\d\\n\d\d-\d\d-\d\d", screen);
        Assert.Equal(autosave, JsonRead("saveData1.json"));
    }

    [Fact]
    public void LoadFromTheTitleRestoresAUsedSlotAndOpensHome()
    {
        // The progress is saved to slot 3 and then dropped by Relaunch, so home can only show it
        // if the load reads the file.
        HomeScript.isHomeStartFirst = true;
        CoinManager.CoinCount = 42;
        SaveManager.SaveDataBySlot(3);
        Relaunch();
        Program.Start("TitleScene");

        // In the load list, clicking the empty slot b2 opens no confirm box.
        Assert.Contains($"text {List}pageName: ロード", Run("click Title/load", $"click {List}b2"));
        Assert.False(Find(List + "confirmBox").activeInHierarchy);
        Assert.Contains($"text {List}confirmBox/tipText: このデータをロードしますか？", Run($"click {List}b3"));
        var screen = Run($"click {List}confirmBox/ok", "wait 2");

        Assert.StartsWith("== homeScene", screen);
        // The coin count is zero-padded to four digits, so 42 is shown as 0042.
        Assert.Contains("text HUD/coin: 0042", screen);
        Assert.Contains("audio AudioController[2]: home stage, loop", screen);
    }

    [Fact]
    public void LoadFromThePauseMenuGivesBackTheSlotNotTheCurrentProgress()
    {
        ToHome();
        // The coins change after the autosave, so loading slot 1 must give back the saved 0 and
        // not 7.
        CoinManager.CoinCount = 7;

        var screen = Run("press Escape", $"click {Esc}1", $"click {List}b1", $"click {List}confirmBox/ok", "wait 2");

        Assert.StartsWith("== homeScene", screen);
        Assert.Equal(0, CoinManager.CoinCount);
        Assert.False(PlayerMovement.isPause);
    }

    [Fact]
    public void GalleryFromTheTitleShowsUnknownSlotsAndTheSideButtons()
    {
        Program.Start("TitleScene");

        var screen = Run("click Title/gallery");

        Assert.Contains($"text {List}pageName: ギャラリー", screen);
        // With nothing unlocked, all six entries show ???.
        Assert.Equal(6, screen.Split('\n').Count(l => l.EndsWith("/Text (TMP): ???")));
        Assert.Contains($"text {List}sideBtns/s1/Text (TMP): 衣装", screen);
        Assert.Contains($"text {List}sideBtns/s3/Text (TMP): トラップ", screen);
    }

    [Fact]
    public void RetryReloadsTheStageAndTitleGoesBackWithoutDoublingTheKeptObjects()
    {
        ToStage();

        // After 30 frames in the stage, b5 reloads stage1.
        var screen = Run("wait 30", "press Escape", $"click {Esc}5", "wait 2");
        Assert.StartsWith("== stage1", screen);
        Assert.Contains("audio AudioController[2]: 关卡中, loop", screen);
        Assert.False(TextPlayer.playing);

        // Standard error is captured only while going back to the title, so any exception logged
        // on that switch fails the test. It is restored before the assertions run.
        var log = new StringWriter();
        var stderr = System.Console.Error;
        System.Console.SetError(log);
        screen = Run("press Escape", $"click {Esc}6", "wait 2");
        System.Console.SetError(stderr);
        Assert.StartsWith("== TitleScene", screen);
        Assert.DoesNotContain("Exception", log.ToString());
        // Each object kept across scenes must exist once among the roots; a second copy means the
        // title scene made it again.
        foreach (var kept in new[] { "GlobalSettingController", "AudioController", "GlobalInputManager", "LocalizationManager", "NormalDataListManager", "TextPlayer" })
        {
            Assert.Single(EngineHost.Roots, r => r.name == kept);
        }
    }
}

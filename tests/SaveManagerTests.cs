/*
 * Calls SaveManager directly to check that global settings and slot progress go to the save folder
 * and come back. It also covers a missing global file, which keeps the current data, an unreadable
 * one, which falls back to defaults, and unreadable slot files, which are left out of the slot
 * list.
 */
using System.IO;
using Xunit;

public class SaveManagerTests : GameTest
{
    [Fact]
    public void GlobalSettingsSavedAreLoadedBack()
    {
        SaveManager.globalSaveData = new GlobalSaveData { volBgm = 0.2f, volSe = 0.3f, volTs = 0.4f, currLang = Lang.TW, isFullScreen = true };
        SaveManager.SaveGlobal();
        // The data is replaced with defaults, so the values checked below can only come from the
        // file.
        SaveManager.globalSaveData = new GlobalSaveData();

        SaveManager.LoadGlobalData();

        var data = SaveManager.globalSaveData;
        Assert.Equal((0.2f, 0.3f, 0.4f, Lang.TW, true), (data.volBgm, data.volSe, data.volTs, data.currLang, data.isFullScreen));
        Assert.True(SaveManager.initFinish);
    }

    [Fact]
    public void MissingGlobalFileKeepsWhatIsThereAndUnreadableOneFallsBack()
    {
        var kept = new GlobalSaveData { volBgm = 0.9f, currLang = Lang.EN };
        SaveManager.globalSaveData = kept;
        SaveManager.LoadGlobalData();
        // With no file, the same object stays in place, not a new default.
        Assert.Same(kept, SaveManager.globalSaveData);

        File.WriteAllText(DataFile("globalData.json"), "{ not json");
        // An unreadable file gives the defaults: 0.5 for each volume, Lang.JP and windowed.
        SaveManager.LoadGlobalData();

        var data = SaveManager.globalSaveData;
        Assert.Equal((0.5f, 0.5f, 0.5f, Lang.JP, false), (data.volBgm, data.volSe, data.volTs, data.currLang, data.isFullScreen));
    }

    [Fact]
    public void SlotSaveAndLoadRestoresTheProgress()
    {
        HomeScript.isHomeStartFirst = true;
        StageDoor.isEntered = new[] { false, true, false, false };
        PlayerMovement.isLearnedStruggle = true;
        PlayerMovement.isLearnedStruggleLose = true;
        Stage1.isLearned = true;
        Stage1.isFailLearned = true;
        CoinManager.CoinCount = 12;
        SaveManager.SaveDataBySlot(3);

        // Relaunch clears every static, so only slot 3's file can bring the progress back.
        Relaunch();
        SaveManager.LoadDataBySlot(3);

        Assert.True(HomeScript.isHomeStartFirst);
        Assert.Equal(new[] { false, true, false, false }, StageDoor.isEntered);
        // isOpen is never set in this test; the load derives it from the saved isEntered values.
        Assert.Equal(new[] { false, true, false, false }, StageDoor.isOpen);
        // isLearnedStruggleWin was never set, so it must load as false while the other two load as
        // true.
        Assert.Equal((true, false, true), (PlayerMovement.isLearnedStruggle, PlayerMovement.isLearnedStruggleWin, PlayerMovement.isLearnedStruggleLose));
        Assert.True(Stage1.isLearned && Stage1.isFailLearned);
        Assert.Equal(12, CoinManager.CoinCount);
    }

    [Fact]
    public void UnreadableSlotFilesAreLeftOutOfTheList()
    {
        SaveManager.SaveDataBySlot(2);
        File.WriteAllText(DataFile("saveData4.json"), "garbage");

        var list = SaveManager.GetSaveDataList();

        // The keys are slot numbers. Slot 4 holds text that cannot be read, so only slot 2 is
        // listed.
        Assert.Equal(new[] { 2 }, list.Keys);
    }
}

/*
 * Reads and writes JSON files under Unity's persistent data path: one global settings file and six
 * numbered save slots. SaveDataBySlot copies progress flags and coins from static fields on other
 * classes into a SaveData. LoadDataBySlot copies a slot file back into those same statics, so the
 * field and array order in the two methods has to match. GetSaveDataList reads every slot for the
 * menu, and slot 1 also serves as the auto save used by the parameterless overload.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using Newtonsoft.Json;

// 用于保存游戏数据的类
public static class SaveManager
{
    /// <summary>
    /// Starts with the class defaults and is replaced only by a successful load or by the fallback
    /// on error.
    /// </summary>
    public static GlobalSaveData globalSaveData = new GlobalSaveData();
    /// <summary>
    /// Set after every load attempt, whether it succeeds or fails.
    /// </summary>
    public static bool initFinish = false;

    public static int autoSaveSlot = 1;

    private static string GlobalDataPath => Path.Combine(Application.persistentDataPath, "globalData.json");

    public static void Init()
    {
        LoadGlobalData();
    }

    public static void LoadGlobalData()
    {
        string filePath = GlobalDataPath;
        try
        {
            if (File.Exists(filePath))
            {
                string json = File.ReadAllText(filePath);
                var data = JsonConvert.DeserializeObject<GlobalSaveData>(json);
                // A file holding only null deserializes to null. The log line then throws, and the
                // catch installs the fallback settings.
                globalSaveData = data;

                Debug.Log("✅ load global success！lang：" + data.currLang.ToString());
            }
            else
            {
                // A missing file keeps the current values, which are the field defaults at first.
                Debug.LogWarning("⚠️ global file not found！");
            }
        }
        catch (Exception e)
        {
            // Fallback for an unreadable or invalid file, with Japanese as the language.
            globalSaveData = new GlobalSaveData()
            {
                volBgm = 0.5f,
                volSe = 0.5f,
                volTs = 0.5f,
                currLang = Lang.JP,
                isFullScreen = false
            };
            Debug.LogError($"❌ load failed：{e.Message}");
        }
        initFinish = true;
    }

    public static void SaveGlobal()
    {
        string filePath = GlobalDataPath;

        try
        {
            string json = JsonConvert.SerializeObject(globalSaveData);
            File.WriteAllText(filePath, json);
            Debug.Log("✅ save global success！");
        }
        catch (Exception e)
        {
            Debug.LogError($"❌ save global failed：{e.Message}\n{e.StackTrace}");
        }
    }

    public static void SaveDataBySlot()
    {
        SaveDataBySlot(autoSaveSlot);
    }

    public static SaveData SaveDataBySlot(int slot)
    {
        string filePath = Path.Combine(Application.persistentDataPath, $"saveData{slot}.json");

        // Fixed order of learned, win and lose; LoadDataBySlot reads these indexes back.
        bool[] struggle = new bool[] { PlayerMovement.isLearnedStruggle, PlayerMovement.isLearnedStruggleWin, PlayerMovement.isLearnedStruggleLose };
        bool[] stage = new bool[] { Stage1.isLearned, Stage1.isFailLearned };

        // stageOpen and isEntered hold references to StageDoor's arrays, so a returned SaveData
        // keeps changing along with the doors. timeStamp is local wall-clock seconds since the
        // epoch, because DateTime.Now is subtracted without converting it to UTC.
        var data = new SaveData()
        {
            isHomeStartFirst = HomeScript.isHomeStartFirst,
            stageOpen = StageDoor.isOpen,
            isEntered = StageDoor.isEntered,
            struggleLearned = struggle,
            stageLearned = stage,
            coin = CoinManager.CoinCount,
            timeStamp = (int)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds
        };

        try
        {
            string json = JsonConvert.SerializeObject(data);
            File.WriteAllText(filePath, json);
            Debug.Log($"✅save success！slot{slot}");
        }
        catch (Exception e)
        {
            Debug.LogError($"❌ save failed：slot{slot}{e.Message}\n{e.StackTrace}");
        }

        // Returned even when the write failed, so a caller that caches it may show a slot that is
        // not on disk.
        return data;
    }

    /// <summary>
    /// A missing file is skipped; bad JSON or short arrays are logged. Statics assigned before the
    /// failing line stay changed.
    /// </summary>
    public static void LoadDataBySlot(int slot = 1)
    {
        string filePath = Path.Combine(Application.persistentDataPath, $"saveData{slot}.json");
        try
        {
            if (File.Exists(filePath))
            {
                string json = File.ReadAllText(filePath);
                var saveData = JsonConvert.DeserializeObject<SaveData>(json);
                HomeScript.isHomeStartFirst = saveData.isHomeStartFirst;
                StageDoor.isOpen = saveData.stageOpen;
                StageDoor.isEntered = saveData.isEntered;
                // These indexes follow the arrays built in SaveDataBySlot.
                PlayerMovement.isLearnedStruggle = saveData.struggleLearned[0];
                PlayerMovement.isLearnedStruggleWin = saveData.struggleLearned[1];
                PlayerMovement.isLearnedStruggleLose = saveData.struggleLearned[2];
                Stage1.isLearned = saveData.stageLearned[0];
                Stage1.isFailLearned = saveData.stageLearned[1];
                CoinManager.CoinCount = saveData.coin;

                Debug.Log($"✅ load success！slot{slot}");
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"❌ load failed：slot{slot}{e.Message}");
        }
    }

    /// <summary>
    /// Covers slots 1 to 6. Missing or unreadable files are left out, so the menu shows those slots
    /// as empty.
    /// </summary>
    public static Dictionary<int, SaveData> GetSaveDataList()
    {
        var list = new Dictionary<int, SaveData>();
        for (int i = 1; i <= 6; i++)
        {
            string filePath = Path.Combine(Application.persistentDataPath, $"saveData{i}.json");
            try
            {
                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);
                    var saveData = JsonConvert.DeserializeObject<SaveData>(json);
                    list.Add(i, saveData);
                }
            }
            catch (Exception)
            {

            }
        }

        Debug.Log($"✅ get save list success！{list.Count}");
        return list;
    }
}

/// <summary>
/// JSON shape of the global file. These initialisers stay in effect for any field absent from the
/// file.
/// </summary>
public class GlobalSaveData
{
    public float volBgm = 0.5f;
    public float volSe = 0.5f;
    public float volTs = 0.5f;
    public Lang currLang;
    public bool isFullScreen;
}

/// <summary>
/// JSON shape of one slot file.
/// </summary>
public class SaveData
{
    public bool isHomeStartFirst;
    public bool[] stageOpen;
    public bool[] isEntered;
    public bool[] struggleLearned;
    public bool[] stageLearned;
    public int coin;

    /// <summary>
    /// Seconds since the epoch, stored as an int.
    /// </summary>
    public int timeStamp;
}

/*
 * A single settings object that lives across scene loads. It loads four language tables from
 * Resources and mirrors the saved volume, window mode and language into sliders and toggles. User
 * changes go back into SaveManager.globalSaveData, and HideSettings("true") is the path here that
 * calls SaveManager.SaveGlobal. It also runs the in-game escape menu: it pauses or resumes the
 * player, localizes its six buttons and dispatches their clicks. Start pushes saved values into
 * the controls before it registers their listeners, so that first assignment triggers none of the
 * change handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;


public class GlobalSettingController : MonoBehaviour
{
    /// <summary>
    /// The first copy to reach Awake keeps this reference, and every later copy destroys its own
    /// GameObject.
    /// </summary>
    private static GlobalSettingController instance;

    [Header("audio")]
    public AudioClip milkSe;
    public AudioClip btnClickSe;
    [SerializeField] private Slider bgmSlider;
    [SerializeField] private Slider seSlider;
    [SerializeField] private Slider tsSlider;

    /// <summary>
    /// These 0.5 defaults hold only until Start's SyncVol overwrites them with the saved volumes.
    /// </summary>
    private float bgmVol = 0.5f;
    private float seVol = 0.5f;
    private float tsVol = 0.5f;

    [Header("win")]
    [SerializeField] private Toggle winCheckbox;
    [SerializeField] private Toggle fullCheckbox;

    [Header("lang")]
    [SerializeField] private Toggle jpCheckbox;
    [SerializeField] private Toggle zhCheckbox;
    [SerializeField] private Toggle enCheckbox;
    [SerializeField] private Toggle twCheckbox;

    [SerializeField] private TextMeshProUGUI winText;
    [SerializeField] private TextMeshProUGUI fullText;
    [SerializeField] private TextMeshProUGUI musicText;
    [SerializeField] private TextMeshProUGUI seText;
    [SerializeField] private TextMeshProUGUI tsText;
    [SerializeField] private TextMeshProUGUI okText;
    private bool isFullScreen = false;

    /// <summary>
    /// Static so that GetCurrLang works without an instance. It is set from save data in Awake and
    /// by OnLangChange afterwards.
    /// </summary>
    private static Lang currLang;

    /// <summary>
    /// Each table maps a text key to its translation. GetText picks one table by currLang.
    /// </summary>
    private Dictionary<string, string> zhData;
    private Dictionary<string, string> enData;
    private Dictionary<string, string> twData;
    private Dictionary<string, string> jpData;
    private AudioSource audioSource;

    public static GlobalSettingController GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        // This runs before the duplicate check, so a copy that is about to be destroyed also calls
        // it.
        SaveManager.Init();
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // The tables must be loaded before OnEnable, which Unity calls right after Awake and which
        // reaches GetText through OnLangChange and UpdateText.
        LoadLocalizationTexts();
        DontDestroyOnLoad(gameObject);
        // No language listener is registered yet, so checking the saved toggle here does not call
        // OnLangChange. OnEnable applies the language right after.
        SyncLangFromSave();
    }
    void Start()
    {
        Debug.Log("GlobalSettingController Start");
        // Until this runs, audioSource is null, which is why the sound paths check it before
        // playing.
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        // Passing bySave true reloads the fields from save data, and isSave false skips writing
        // them straight back. Because this runs before RegisterSliderEv, setting the slider values
        // fires no OnVolumeChanged.
        SyncVol(true, false);
        RegisterSliderEv();
        RegisterLangEv();
        // Like the volume sync, this sets the toggles before RegisterWinEv attaches listeners to
        // them.
        SyncWin();
        RegisterWinEv();
    }

    void OnEnable()
    {
        // A copy that destroyed itself in Awake still gets this call, before its tables are loaded.
        if (instance != this)
        {
            return;
        }
        // Each enable reapplies the current language. It runs on the first enable and on every
        // later reactivation.
        OnLangChange(currLang, true);
        // The flag is always passed as checked, so this reapplies the saved mode. OnWinChange
        // still does nothing until SaveManager.initFinish is true.
        OnWinChange(SaveManager.globalSaveData.isFullScreen ? 1 : 0, true);
    }

    public bool isSettingActive
    {
        // The panel is found by hierarchy path on every access, so renaming "Canvas/settingBox"
        // breaks all the members that use it.
        get { return transform.Find("Canvas/settingBox").gameObject.activeInHierarchy;}
    }

    public void ShowSettings()
    {
        transform.Find("Canvas/settingBox").gameObject.SetActive(true);
    }

    /// <summary>
    /// The callback runs synchronously, after the panel has been activated.
    /// </summary>
    public void ShowSettings(System.Action cb)
    {
        transform.Find("Canvas/settingBox").gameObject.SetActive(true);
        if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// Only the exact string "true" triggers a save. The default, "false" and any other value just
    /// hide the panel, and the changes stay only in globalSaveData in memory.
    /// </summary>
    public void HideSettings(string isSave = "") // isSave "true" or "false"
    {
        audioSource?.PlayOneShot(btnClickSe, seVol);
        transform.Find("Canvas/settingBox").gameObject.SetActive(false);
        if (SceneManager.GetActiveScene().name == "TitleScene")
        {
            TitleController.GetInstance().SetProcessing(false);
        }
        if (isSave == "true")
        {
            SaveManager.SaveGlobal();
        }
    }

    private void SyncWin()
    {
        // The window and full toggles are kept opposite, so exactly one of them starts checked.
        isFullScreen = SaveManager.globalSaveData.isFullScreen;
        if (winCheckbox != null)
        {
            winCheckbox.isOn = !isFullScreen;
        }
        if (fullCheckbox != null)
        {
            fullCheckbox.isOn = isFullScreen;
        }
    }

    private void RegisterWinEv()
    {
        if (winCheckbox != null)
        {
            // Each toggle passes its own mode, 0 for windowed and 1 for full. Because OnWinChange
            // ignores unchecks, only the toggle being turned on has any effect.
            winCheckbox.onValueChanged.AddListener(nextChecked => { OnWinChange(0, nextChecked); });
        }
        if (fullCheckbox != null)
        {
            fullCheckbox.onValueChanged.AddListener(nextChecked => { OnWinChange(1, nextChecked); });
        }
    }

    private void OnWinChange(int type, bool isChecked)
    {
        // This drops uncheck events and any call made before save initialisation has finished.
        if (!isChecked || !SaveManager.initFinish)
        {
            return;
        }
        switch (type)
        {
            case 0:
                // 窗口化（向下取最近的标准分辨率）
                // The widths and heights are paired by index and must stay the same length.
                int[] standardResW = {800, 1280, 1366, 1440, 1600, 1680, 1920, 2300, 2560, 3200, 3840};
                int[] standardResH = {600, 720, 768, 810, 900, 945, 1080, 1290, 1440, 1801, 2160};
                isFullScreen = false;
                // The monitor's resolution is used, not the window's, so the chosen size does not
                // depend on the current window size.
                int currScrWidth = Screen.currentResolution.width;
                int searchIndex = 0;
                // Picks the entry just below the monitor width. For example, a width of 1920 falls
                // in (1680, 1920], giving index 5 and 1680x945. Widths above 3840 give the last
                // entry, 3840x2160. Widths of 800 or less match no interval, so the index stays 0
                // and the result is 800x600.
                for (int i = 0; i < standardResW.Length; i++)
                {    
                    // At the last index, next stays equal to i, which lets the top entry match any
                    // width above it.
                    int next = i;
                    if (i < standardResW.Length-1)
                    {
                        next = i + 1;
                    }
                    int currW = standardResW[i];
                    int nextW = standardResW[next];
                    if (currScrWidth > currW && (currScrWidth <= nextW || next == i))
                    {
                        searchIndex = i;
                        break;
                    }
                }
                int resW = standardResW[searchIndex];
                int resH = standardResH[searchIndex];
                Screen.SetResolution(resW, resH, false);
                SaveManager.globalSaveData.isFullScreen = false;
                if (winCheckbox != null)
                {
                    // If this toggle was off, as it can be when OnEnable calls in, setting it
                    // fires its listener and re-enters this case once. On that second pass the
                    // toggle is already on, so the chain stops.
                    winCheckbox.isOn = true;
                }
                break;
            case 1:
                // 全屏（视口分辨率不变）
                isFullScreen = true;
                // Full screen keeps the monitor's current width and height.
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
                SaveManager.globalSaveData.isFullScreen = true;
                if (fullCheckbox != null)
                {
                    fullCheckbox.isOn = true;
                }
                break;
        }
        // This runs after the switch for any type, so the saved flag always ends up equal to
        // isFullScreen.
        SaveManager.globalSaveData.isFullScreen = isFullScreen;
    }

    public static Lang GetCurrLang()
    {
        return currLang;
    }

    private void SyncLangFromSave()
    {
        // Only the toggle that matches is set on. A saved value outside the four cases checks no
        // toggle.
        currLang = SaveManager.globalSaveData.currLang;
        switch (currLang)
        {
            case Lang.JP:
                if (jpCheckbox != null)
                {
                    jpCheckbox.isOn = true;
                }
                break;
            case Lang.ZH:
                if (zhCheckbox != null)
                {
                    zhCheckbox.isOn = true;
                }
                break;
            case Lang.EN:
                if (enCheckbox != null)
                {
                    enCheckbox.isOn = true;
                }
                break;
            case Lang.TW:
                if (twCheckbox != null)
                {
                    twCheckbox.isOn = true;
                }
                break;
        }
        LocalizationManager.SyncLang();
    }

    private void RegisterLangEv()
    {
        if (jpCheckbox != null)
        {
            // Each language toggle reports its own Lang, and unchecks are filtered out in
            // OnLangChange.
            jpCheckbox.onValueChanged.AddListener(nextChecked => { OnLangChange(Lang.JP, nextChecked); });
        }
        if (zhCheckbox != null)
        {
            zhCheckbox.onValueChanged.AddListener(nextChecked => { OnLangChange(Lang.ZH, nextChecked); });
        }
        if (enCheckbox != null)
        {
            enCheckbox.onValueChanged.AddListener(nextChecked => { OnLangChange(Lang.EN, nextChecked); });
        }
        if (twCheckbox != null)
        {
            twCheckbox.onValueChanged.AddListener(nextChecked => { OnLangChange(Lang.TW, nextChecked); });
        }
    }

    private void OnLangChange(Lang lang, bool isChecked)
    {
        // Only the toggle being checked drives the change, so the uncheck from the previously
        // selected toggle is ignored.
        if (!isChecked)
        {
            return;
        }
        switch (lang)
        {
            case Lang.JP:
                currLang = Lang.JP;
                // Unlike the registration code, these lines need all four toggles assigned. When
                // called from OnEnable, checking a toggle fires its listener, which re-enters once
                // and then stops because the value no longer changes.
                jpCheckbox.isOn = true;
                break;
            case Lang.ZH:
                currLang = Lang.ZH;
                zhCheckbox.isOn = true;
                break;
            case Lang.EN:
                currLang = Lang.EN;
                enCheckbox.isOn = true;
                break;
            case Lang.TW:
                currLang = Lang.TW;
                twCheckbox.isOn = true;
                break;
        }
        SaveManager.globalSaveData.currLang = currLang;
        LocalizationManager.SyncLang();
        // The settings labels are refreshed only while this object is active. The escape menu
        // labels below are refreshed regardless.
        if (gameObject.activeSelf)
        {
            UpdateText();
        }
        SetEscBtnText();
    }

    private void UpdateText()
    {
        if (winText != null && winText.text != null)
        {
            winText.text = GetText("Window");
        }
        if (fullText != null)
        {
            fullText.text = GetText("Full");
        }
        if (musicText != null)
        {
            musicText.text = GetText("BGM");
        }
        if (seText != null)
        {
            seText.text = GetText("SE");
        }
        if (tsText != null)
        {
            tsText.text = GetText("Voice");
        }
        if (okText != null)
        {
            okText.text = GetText("OK");
        }
        // On the title scene, the title controller is asked to re-localize its own texts as well.
        if (SceneManager.GetActiveScene().name == "TitleScene")
        {
            TitleController controller = TitleController.GetInstance();
            if (controller != null)
            {
                controller.ChangeLang();
            }
        }
    }

    private void LoadLocalizationTexts()
    {
        // A missing asset gives an empty table, and then GetText returns the raw keys. Malformed
        // JSON makes Newtonsoft throw here, inside Awake.
        TextAsset zhAsset = Resources.Load<TextAsset>("i18n/zh");
        if (zhAsset != null)
        {
            zhData = JsonConvert.DeserializeObject<Dictionary<string, string>>(zhAsset.text);
        } else
        {
            zhData = new Dictionary<string, string>();
        }
        TextAsset enAsset = Resources.Load<TextAsset>("i18n/en");
        if (enAsset != null)
        {
            enData = JsonConvert.DeserializeObject<Dictionary<string, string>>(enAsset.text);
        } else
        {
            enData = new Dictionary<string, string>();
        }

        TextAsset twAsset = Resources.Load<TextAsset>("i18n/tw");
        if (twAsset != null)
        {
            twData = JsonConvert.DeserializeObject<Dictionary<string, string>>(twAsset.text);
        }
        else
        {
            twData = new Dictionary<string, string>();
        }
        TextAsset jpAsset = Resources.Load<TextAsset>("i18n/jp");
        if (jpAsset != null)
        {
            jpData = JsonConvert.DeserializeObject<Dictionary<string, string>>(jpAsset.text);
        }
        else
        {
            jpData = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// The zh table is the fallback when currLang matches none of the cases. A key missing from the
    /// chosen table comes back unchanged, so GetText("OK") returns "OK" if the table has no such
    /// entry.
    /// </summary>
    public string GetText(string key)
    {
        Dictionary<string, string> langData = zhData;
        switch (currLang)
        {
            case Lang.JP:
                langData = jpData;
                break;
            case Lang.ZH:
                langData = zhData;
                break;
            case Lang.EN:
                langData = enData;
                break;
            case Lang.TW:
                langData = twData;
                break;
        }
        if (langData.TryGetValue(key, out string res))
        {
            return res;
        }
        return key;
    }

    public AudioSource GetAudioPlayer () { return audioSource; }

    // vol 滑动条 关联语音控制
    private void RegisterSliderEv()
    {
        if (bgmSlider != null)
        {
            // Each slider reports its own channel, and the handler stores the value and forwards
            // all three volumes at once.
            bgmSlider.onValueChanged.AddListener(vol => { OnVolumeChanged(VolType.Bgm, vol); });
        }
        if (seSlider != null)
        {
            seSlider.onValueChanged.AddListener(vol => { OnVolumeChanged(VolType.Se, vol); });
        }
        if (tsSlider != null)
        {
            tsSlider.onValueChanged.AddListener(vol => { OnVolumeChanged(VolType.Ts, vol); });
        }
    }

    /// <summary>
    /// Any type other than Bgm or Se returns tsVol.
    /// </summary>
    public float GetVol(VolType type)
    {
        if (type == VolType.Bgm)
        {
            return bgmVol;
        }
        if (type == VolType.Se)
        {
            return seVol;
        }
        return tsVol;
    }

    /// <summary>
    /// With bySave true, the fields are first reloaded from save data. The sliders are then set
    /// from the fields, and with isSave true the fields are copied into globalSaveData in memory
    /// only.
    /// </summary>
    private void SyncVol(bool bySave, bool isSave)
    {
        if (bySave)
        {
            bgmVol = SaveManager.globalSaveData.volBgm;
            seVol = SaveManager.globalSaveData.volSe;
            tsVol = SaveManager.globalSaveData.volTs;
        }
        if (bgmSlider != null)
        {
            // When this is called from OnVolumeChanged, the slider already holds this value, so
            // the assignment fires no further change event.
            bgmSlider.value = bgmVol;
        }
        if (seSlider != null)
        {
            seSlider.value = seVol;
        }    
        if (tsSlider != null)
        {
            tsSlider.value = tsVol;
        }
        if (isSave)
        {
            SaveManager.globalSaveData.volBgm = bgmVol;
            SaveManager.globalSaveData.volSe = seVol;
            SaveManager.globalSaveData.volTs = tsVol;
        }
    }

    // 滑动事件
    private void OnVolumeChanged(VolType type, float vol)
    {
        if (type == VolType.Bgm)
        {
            bgmVol = vol;
        }
        if (type == VolType.Se)
        {
            seVol = vol;
        }
        if (type == VolType.Ts)
        {
            tsVol = vol;
        }
        // The audio controller always receives all three current volumes, not just the one that
        // changed.
        AudioController.Instance?.UpdateVolume(bgmVol, seVol, tsVol);
        // This copies the new values into save data without reloading them from it.
        SyncVol(false, true);
    }

    public bool isEscActive
    {
        get { return transform.Find("Canvas/gameEscBox").gameObject.activeInHierarchy; }
    }

    private void SetEscBtnText()
    {
        // Buttons b1 to b6 take keyArr entries 0 to 5, in the same order that OnEscBtnClick
        // handles them.
        for (int index = 1; index <= 6; index++)
        {
            GameObject textObj = transform.Find($"Canvas/gameEscBox/btnGroup/b{index}/Text (TMP)")?.gameObject;
            TextMeshProUGUI tmp = textObj?.GetComponent<TextMeshProUGUI>();
            if (tmp != null)
            {
                string[] keyArr = { "Load", "Save", "Settings", "Continue", "Retry", "Title" };
                string key = keyArr[index-1] ?? keyArr[0];
                tmp.text = GetText(key);
            }
        }
    }

    public void ShowEsc()
    {
        transform.Find("Canvas/gameEscBox").gameObject.SetActive(true);
        if (SceneManager.GetActiveScene().name != "TitleScene")
        {
            // Outside the title scene, opening the menu pauses the player.
            PlayerMovement.Pause();
        } 
        SetEscBtnText();
        // The first button starts highlighted, and the hover sound plays as well.
        OnEscBtnEnter(1);
    }

    public void HideEsc(bool hideTextPlayer = false)
    {
        transform.Find("Canvas/gameEscBox").gameObject.SetActive(false);
        if (SceneManager.GetActiveScene().name != "TitleScene")
        {
            // While dialogue is playing, the player is not resumed. The text player is either
            // hidden or given focus back.
            if (TextPlayer.playing)
            {
                if (hideTextPlayer)
                {
                    TextPlayer.Instance?.Hide();
                }
                else
                {
                    TextPlayer.FocusBtn();
                }
            }
            else
            {
                PlayerMovement.Resume();
            }
        } 
    }

    public void OnEscBtnClick(int index)
    {
        OnPlaySe(btnClickSe);
        switch (index)
        {
            case 1:
                NormalDataListManager.isNewGame = false;
                NormalDataListManager.ShowObj(DataListType.Load);
                break;
            case 2:
                NormalDataListManager.ShowObj(DataListType.Save);
                break;
            case 3:
                ShowSettings();
                break;
            case 4:
                HideEsc();
                break;
            case 5:
                string sceneName = SceneManager.GetActiveScene().name;
                // Retry reloads the current scene only when its name starts with "stage". In any
                // other scene this button only plays the click sound.
                if (sceneName.StartsWith("stage"))
                {
                    HideEsc(true);
                    AudioController.Instance?.StopAudio("all");
                    SceneManager.LoadScene(sceneName);
                }
                break;
            case 6:
                HideEsc(true);
                // Build index 0 is loaded, after the menu and any dialogue have been hidden.
                SceneManager.LoadScene(0);
                break;
        }
    }

    public void OnEscBtnEnter(int index)
    {
        OnPlaySe(milkSe);
        for (int i = 1; i <= 6; i++)
        {
            GameObject b = transform.Find($"Canvas/gameEscBox/btnGroup/b{i}")?.gameObject;
            if (b != null)
            {
                // Only the hovered button's Image is enabled, and each button found must have an
                // Image component.
                b.GetComponent<Image>().enabled = i == index;
            }
        }
    }

    private void OnPlaySe(AudioClip se)
    {
        float vol = GetVol(VolType.Se);
        Debug.Log($"play se: {se != null}, vol: {vol}, name: {se?.name}");
        // If the clip is missing, or Start has not yet created the AudioSource, nothing plays.
        if (se != null && audioSource != null) 
        {
            audioSource.PlayOneShot(se, GetVol(VolType.Se));
        }
    }

    public void PlayClickSe()
    {
        OnPlaySe(btnClickSe);
    }
}

/// <summary>
/// Stored in globalSaveData.currLang. Each value has one toggle, one table and one case in GetText.
/// </summary>
public enum Lang
{
    JP,
    ZH,
    EN,
    TW
}

/// <summary>
/// GetVol returns tsVol for any value other than Bgm and Se.
/// </summary>
public enum VolType
{
    Bgm,
    Se,
    Ts
}

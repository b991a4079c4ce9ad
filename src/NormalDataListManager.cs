/*
 * Drives one persistent menu panel that shows six save slots for saving or loading, or a
 * placeholder gallery page. Static calls such as ShowObj and MakeConfirm reach the single live
 * instance. Activating the object runs OnEnable, which rereads every save file from disk and
 * relabels the slot buttons for the current mode. Slot clicks go through OnClickBtn, which either
 * acts at once or stores callbacks in static fields and opens a confirm box whose buttons invoke
 * them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NormalDataListManager : MonoBehaviour
{
    /// <summary>
    /// Read by OnEnable and OnClickBtn, so it has to be set before the object is activated, as
    /// ShowObj does.
    /// </summary>
    public static DataListType dataListType = DataListType.Load;
    /// <summary>
    /// When true, the next manual save starts a fresh run: OnClickBtn resets the progress statics,
    /// writes the slot and loads scene index 1 without asking for confirmation.
    /// </summary>
    public static bool isNewGame = false;

    /// <summary>
    /// Callbacks held while the confirm box is open. isConfirming is true while either one is
    /// non-null, and each click handler clears only the callback it invoked.
    /// </summary>
    private static Action OnOkFn;
    private static Action OnCancelFn;

    [SerializeField]
    private GameObject sideBtns;
    [SerializeField]
    private TextMeshProUGUI bottomBtnText;
    [SerializeField]
    private TextMeshProUGUI pageNo;
    [SerializeField]
    private TextMeshProUGUI pageName;

    [SerializeField]
    private Button[] btns;

    // Save and Load
    public static Dictionary<int, SaveData> saveList;
    /// <summary>
    /// Indexed by slot number, so seven entries leave index 0 unused. True marks a slot whose file
    /// was read when the panel opened, and only those slots can be loaded.
    /// </summary>
    private bool[] slotsUsed;

    /// <summary>
    /// dataListType is set before activation because OnEnable builds the page from it.
    /// </summary>
    public static void ShowObj(DataListType type)
    {
        dataListType = type;
        instance.gameObject.SetActive(true);
    }

    public static void HideObj()
    {
        instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// False before any instance has run Awake, so callers can check this before using the other
    /// static members.
    /// </summary>
    public static bool isOpened { get => instance != null && instance.gameObject.activeInHierarchy; }
    public static bool isConfirming { get => OnOkFn != null || OnCancelFn != null; }

    public static void MakeConfirm(string text, Action onOk, Action onCancel = null)
    {
        OnOkFn = onOk;
        OnCancelFn = onCancel;
        // Both callbacks are replaced before the box shows, so a pending confirmation is
        // overwritten rather than queued.
        instance.ConfirmBoxShow(text);
    }

    /// <summary>
    /// Closes the box and drops both callbacks without invoking either; does nothing when no
    /// confirmation is pending.
    /// </summary>
    public static void CancelConfirmAndHide()
    {
        if (isConfirming)
        {
            instance.ConfirmBoxHide();
            OnOkFn = null;
            OnCancelFn = null;
        }
    }

    public static NormalDataListManager instance { get; private set; }

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys later copies, so the static
    /// members keep reaching the same panel.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Unity runs OnEnable before Start, so the first activation has already read the saves and
    /// built a Load page before this hides the panel.
    /// </summary>
    private void Start()
    {
        HideObj();
    }

    private void OnEnable()
    {
        // Reread on every activation, so the slots reflect saves written since the panel was last
        // open.
        saveList = SaveManager.GetSaveDataList();

        // When the settings controller is missing, each label falls back to its untranslated key
        // text.
        var setting = GlobalSettingController.GetInstance();

        switch (dataListType)
        {
            case DataListType.Save:
                ChangeGalleryComp(false);
                OnSaveOrLoad();
                pageName.text = setting?.GetText("Save") ?? "Save";
                break;
            case DataListType.Load:
                ChangeGalleryComp(false);
                OnSaveOrLoad();
                pageName.text = setting?.GetText("Load") ?? "Load";
                break;
            case DataListType.Gallery:
                ChangeGalleryComp(true);
                pageName.text = setting?.GetText("Gallery") ?? "Gallery";
                break;
            default:
                break;
        }

        bottomBtnText.text = setting?.GetText("BACK") ?? "BACK";

        // Closes any box left open from an earlier showing; the stored callbacks are not cleared
        // here.
        ConfirmBoxHide();
    }

    private void ConfirmBoxShow(string tip)
    {
        // Needs children at these exact paths under the panel; Find returns null for any other
        // layout.
        transform.Find("Canvas/confirmBox/tipText").gameObject.GetComponent<TextMeshProUGUI>().text = tip;
        transform.Find("Canvas/confirmBox").gameObject.SetActive(true);
    }

    private void ConfirmBoxHide()
    {
        transform.Find("Canvas/confirmBox").gameObject.SetActive(false);
    }

    public void OnClickConfirmBtn()
    {
        ClickSe();
        ConfirmBoxHide();
        OnOkFn?.Invoke();
        OnOkFn = null;
    }

    public void OnClickCancelBtn()
    {
        ClickSe();
        ConfirmBoxHide();
        OnCancelFn?.Invoke();
        OnCancelFn = null;
    }

    private void OnSaveOrLoad()
    {

        // Seven entries so that slot numbers 1 to 6 index the array directly.
        slotsUsed = new bool[7];
        for (int i = 1; i <= 6; i++)
        {
            // Buttons are matched by GameObject name b1 to b6. A missing button is skipped, and
            // its slot stays false in slotsUsed.
            var btn = btns.FirstOrDefault(x => x.name == $"b{i}");
            var saveData = saveList.ContainsKey(i) ? saveList[i] : null;
            if (btn != null)
            {
                if (saveData != null)
                {
                    int timestamp = saveData.timeStamp;
                    // timeStamp holds local wall-clock seconds since the Unix epoch (see
                    // SaveDataBySlot). It is added to a UTC epoch without conversion, so the label
                    // shows the local time the save was made. For example, a value of 90 gives a
                    // second line of 00-01-30.
                    var time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp);
                    string formattedTime = time.ToString("yyyy-MM-dd\nHH-mm-ss");
                    // Slot 1 is the target of SaveManager's parameterless auto save, so its label
                    // is prefixed.
                    if(i == 1)
                    {
                        formattedTime = "Auto Save\n" + formattedTime;
                    }
                    btn.transform.Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = formattedTime;
                    slotsUsed[i] = true;
                }
                else
                {
                    btn.transform.Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = "Empty";
                    slotsUsed[i] = false;
                }
            }
        }
    }

    /// <summary>
    /// index is the slot number, 1 to 6, that each button passes in.
    /// </summary>
    public void OnClickBtn(int index)
    {
        ClickSe();

        var setting = GlobalSettingController.GetInstance();

        switch (dataListType)
        {
            case DataListType.Save:
                // Manual saves into slot 1 are ignored, which keeps that slot for auto saves.
                if(index == 1)
                {
                    break;
                }
                if(isNewGame)
                {
                    // Puts starting values into the progress statics, including the same door
                    // arrays that StageDoor starts with, before the slot is written. The new save
                    // therefore holds a fresh run.
                    HomeScript.isHomeStartFirst = false;
                    StageDoor.isOpen = new bool[] { false, true, false, false };
                    StageDoor.isEntered = new bool[] { false, false, false, false };
                    PlayerMovement.isLearnedStruggle = false;
                    PlayerMovement.isLearnedStruggleWin = false;
                    PlayerMovement.isLearnedStruggleLose = false;
                    Stage1.isLearned = false;
                    CoinManager.CoinCount = 0;
                    isNewGame = false;

                    SaveManager.SaveDataBySlot(index);
                    HideObj();
                    SceneManager.LoadScene(1);
                    break;
                }

                MakeConfirm(
                    setting.GetText("Are you sure you want to save your progress?"),
                    () =>
                    {
                        // Storing the returned data keeps the cached list in step without
                        // rereading files. OnSaveOrLoad then refreshes the timestamp label.
                        saveList[index] = SaveManager.SaveDataBySlot(index);
                        OnSaveOrLoad();
                    }
                );
                break;
            case DataListType.Load:
                // Only slots read successfully when the panel opened can be loaded; clicks on
                // empty slots do nothing.
                if(slotsUsed != null && slotsUsed[index])
                {
                    MakeConfirm(setting.GetText("Are you sure you want to load this save?"),
                        () =>
                        {
                            // The panel and any playing text are hidden, and the statics are
                            // loaded from the file, before scene 1 is loaded. Its scripts
                            // therefore start from the loaded values.
                            var name = SceneManager.GetActiveScene().name;
                            if (name == "TitleScene")
                            {
                                TitleController.GetInstance()?.SetProcessing(true);
                            }
                            HideObj();
                            if (TextPlayer.playing) TextPlayer.Instance?.Hide();
                            GlobalSettingController.GetInstance().HideEsc(false);
                            SaveManager.LoadDataBySlot(index);
                            AudioController.Instance?.StopAudio("all");
                            SceneManager.LoadScene(1);
                        }
                    );
                }
                break;
            // Gallery slots have no click action.
            case DataListType.Gallery:
                break;
        }
    }

    public void ClickSe()
    {
        GlobalSettingController.GetInstance()?.PlayClickSe();
    }

    /// <summary>
    /// Shows the side buttons and page number only for the gallery. In gallery mode all six slot
    /// labels become "???", while the save and load modes relabel them afterwards through
    /// OnSaveOrLoad.
    /// </summary>
    private void ChangeGalleryComp(bool show)
    {
        sideBtns.SetActive(show);
        pageNo.gameObject.SetActive(show);

        if (show)
        {
            var setting = GlobalSettingController.GetInstance();
            sideBtns.transform.Find("s1/Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = setting.GetText("Outfit");
            sideBtns.transform.Find("s2/Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = setting.GetText("CG");
            sideBtns.transform.Find("s3/Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = setting.GetText("Trap");
            for (int i = 1; i <= 6; i++)
            {
                var btn = btns.FirstOrDefault(x => x.name == $"b{i}");
                if (btn != null)
                {
                    btn.transform.Find("Text (TMP)").gameObject.GetComponent<TextMeshProUGUI>().text = "???";
                }
            }
        }
    }
}

/// <summary>
/// Page mode for the panel; Load is the value that dataListType starts with.
/// </summary>
public enum DataListType
{
    Save,
    Load,
    Gallery
}

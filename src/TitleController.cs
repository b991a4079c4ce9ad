/*
 * Runs the title menu: five buttons navigated by mouse hover or the left and right keys, with Z,
 * Space or Return confirming. The highlighted button takes the sprite and color of sourceImage,
 * the previous one is cleared to transparent, and prevName and prevImage track the current choice.
 * onProcessing locks both hover and click once a choice starts a scene load or the settings
 * callback fires. Keyboard input is ignored while the NormalDataListManager object is active in
 * the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class TitleController : MonoBehaviour
{
    [Header("btn group")]
    [SerializeField] private GameObject settingBtn;
    [SerializeField] private GameObject loadBtn;
    [SerializeField] private GameObject startBtn;
    [SerializeField] private GameObject galleryBtn;
    [SerializeField] private GameObject endBtn;
    [SerializeField] private GameObject sourceBtn;
    [Header("lang")]
    [SerializeField] private TextMeshProUGUI settingText;
    [SerializeField] private TextMeshProUGUI loadText;
    [SerializeField] private TextMeshProUGUI startText;
    [SerializeField] private TextMeshProUGUI galleryText;
    [SerializeField] private TextMeshProUGUI endText;

    private Image settingImage;
    private Image loadImage;
    private Image startImage;
    private Image galleryImage;
    private Image endImage;
    private Image sourceImage;
    private Image prevImage;
    private string prevName;
    private AudioSource audioSource;
    /// <summary>
    /// Input lock checked by OnMouseEnterFn and OnClickFn; SetProcessing lets other code set or
    /// clear it.
    /// </summary>
    private bool onProcessing;

    /// <summary>
    /// Set by each Awake, so the most recently awakened controller is returned.
    /// </summary>
    private static TitleController instance;
    public void SetProcessing(bool nextP)
    {
        onProcessing = nextP;
    }

    private GlobalSettingController SettingPanel()
    {
        return GlobalSettingController.GetInstance();
    }

    public static TitleController GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Every button except start is cleared to no sprite and a transparent color; start keeps its
    /// authored look and becomes the first highlight. An AudioSource is added for menu sounds.
    /// </summary>
    void Start()
    {
        SettingPanel().HideSettings("");
        ChangeLang();
        onProcessing = false;
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        settingImage = settingBtn.GetComponent<Image>();
        loadImage = loadBtn.GetComponent<Image>();
        startImage = startBtn.GetComponent<Image>();
        galleryImage = galleryBtn.GetComponent<Image>();
        endImage = endBtn.GetComponent<Image>();
        sourceImage = sourceBtn.GetComponent<Image>();
        settingImage.sprite = null;
        loadImage.sprite = null;
        galleryImage.sprite = null;
        endImage.sprite = null;

        settingImage.color = new Color(0,0,0,0);
        loadImage.color = new Color(0,0,0,0);
        galleryImage.color = new Color(0,0,0,0);
        endImage.color = new Color(0,0,0,0);
        prevImage = startImage;
        prevName = "start";
        AudioController.Instance?.StopAudio("all");
    }
    void Update(){
        if(NormalDataListManager.instance.gameObject.activeInHierarchy){
            return;
        }
        // dir stays 0 when no arrow key is pressed, and GetNextBtnName then returns the current
        // name, so nothing changes. Pressing both directions in one frame goes right, because that
        // check runs last.
        var dir = 0f;
        if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A)){   
            dir = -1;
        }
        if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D)){
            dir = 1;
        }
        var nextBtnName = GetNextBtnName(prevName, dir);
        if(nextBtnName != prevName){
            OnMouseEnterFn(nextBtnName);
        }

        if(Input.GetKeyDown(KeyCode.Z) || 
            Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)){
                OnClickFn(prevName);
        }
    }

    /// <summary>
    /// Returns with no sound and no highlight change for any name SetBtn does not map.
    /// </summary>
    public void OnMouseEnterFn(string btnName){
        if(onProcessing){
            return;
        }
        Image nowMenu = SetBtn(btnName);
        if(nowMenu == null){
            return;
        }

        OnPlaySe(SettingPanel().milkSe);
        prevImage.sprite = null;
        prevImage.color = new Color(0,0,0,0);
        nowMenu.sprite = sourceImage.sprite;
        nowMenu.color = sourceImage.color;
        prevImage = nowMenu;
        prevName = btnName;
    }

    /// <summary>
    /// Steps through setting, load, start, gallery and end, and stops at both ends. Right from
    /// start gives gallery, while right from end stays end, which Update treats as no move.
    /// </summary>
    private string GetNextBtnName(string curr, float dir)
    {
        if (dir > 0)
        {
            if (curr == "setting") { return "load"; }
            if (curr == "load") { return "start"; }
            if (curr == "start") { return "gallery"; }
            if (curr == "gallery") { return "end"; }
            if (curr == "end") { return "end"; }
        }
        else if (dir < 0)
        {
            if (curr == "setting") { return "setting"; }
            if (curr == "load") { return "setting"; }
            if (curr == "start") { return "load"; }
            if (curr == "gallery") { return "start"; }
            if (curr == "end") { return "gallery"; }
        }
        return curr;
    }

    
    public void OnClickFn(string btnName)
    {
        if(onProcessing){
            return;
        }
        OnPlaySe(SettingPanel().btnClickSe);
        // start new game
        if (btnName == "start")
        {
            onProcessing = true;
            HomeScript.isHomeStartFirst = false;
            StageDoor.isOpen = new bool[] { false, true, false, false };
            StageDoor.isEntered = new bool[4];
            PlayerMovement.isLearnedStruggle = false;
            PlayerMovement.isLearnedStruggleWin = false;
            PlayerMovement.isLearnedStruggleLose = false;
            Stage1.isLearned = false;
            CoinManager.CoinCount = 0;
            SceneManager.LoadScene(1);
        }
        else if (btnName == "end")
        {
            Application.Quit();
        }
        else if (btnName == "setting")
        {
            // onProcessing is set only when ShowSettings invokes this callback.
            SettingPanel().ShowSettings(() => {
                onProcessing = true;
            });
        }    
        else if (btnName == "load")
        {
            // While the data list is active, Update also ignores keyboard input.
            NormalDataListManager.ShowObj(DataListType.Load);
        }    
        else if (btnName == "gallery")
        {
            NormalDataListManager.ShowObj(DataListType.Gallery);
        }
    }

    /// <summary>
    /// Maps a button name to its Image and returns null for any other name.
    /// </summary>
    private Image SetBtn(string btnName){
        Image nowBtn = null;
        if(btnName == "setting"){
            nowBtn = settingImage;
        }
        if(btnName == "load"){
            nowBtn = loadImage;
        }
        if(btnName == "start"){
            nowBtn = startImage;
        }
        if(btnName == "gallery"){
            nowBtn = galleryImage;
        }
        if(btnName == "end"){
            nowBtn = endImage;
        }
        return nowBtn;
    }

    /// <summary>
    /// Volume comes from the settings; nothing plays when the clip or the AudioSource is missing.
    /// </summary>
    private void OnPlaySe(AudioClip se)
    {
        var volSe = SettingPanel().GetVol(VolType.Se);
        if (se != null && audioSource != null)
        {
            audioSource.PlayOneShot(se, volSe);
        }
    }

    /// <summary>
    /// Labels are looked up by fixed English keys through the settings controller's GetText.
    /// </summary>
    public void ChangeLang()
    {
        var setting = SettingPanel();
        settingText.text = setting.GetText("Settings");
        loadText.text = setting.GetText("Load");
        startText.text = setting.GetText("New Game");
        galleryText.text = setting.GetText("Gallery");
        endText.text = setting.GetText("Exit");
    }
}

/*
 * Persistent singleton that plays a range of indexed dialogue lines and, separately, shows a
 * standing character portrait. StartPlay and ToggleStanding set static flags and cycle the
 * GameObject's active state, so OnEnable picks the mode: playback calls RestartPlay, standing
 * calls ShowStanding, and otherwise the object turns itself off. Each line is fetched by index
 * from LocalizationManager and applied to sprites and audio in StartTextDisplay. The TypeText
 * coroutine then types it out, sharing index, isPlaying and isFast with Update and
 * OnTextAreaClick. A click first finishes the current line and then advances. Passing the range
 * end calls Hide, which restores standing mode and the UI canvas and fires the completion
 * callback.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class TextPlayer : MonoBehaviour
{
    private string fullText = "";
    private float typingSpeed = 0.05f;
    private float fastTypingSpeed = 0.01f;

    public static bool playing
    {
        get { return playable; }
    }

    private static System.Action onCompleteCallback;
    private static bool showStanding = false;
    private static TextListItem standingItem;
    private static bool playable = false;
    private static int[] textRange = new int[]{1,116};
    private static bool prevShowStanding = false;
    /// <summary>
    /// Static copies of the serialized arrays and canvas, so static members and Hide can reach
    /// them; every instance's Awake overwrites them, including a duplicate that is then destroyed.
    /// </summary>
    private static Sprite[] BodySprites;
    private static Sprite[] FaceSprites;
    private static Sprite[] CgSprites;
    private static GameObject UiCanvas;

    [SerializeField] private GameObject uiCanvas;    
    [SerializeField] private TMP_Text sayName;
    [SerializeField] private TMP_Text textComponent;
    [SerializeField] private GameObject textBg;
    [SerializeField] private GameObject tip;
    [SerializeField] private GameObject standingGroup;
    [SerializeField] private Image bodyImage;
    [SerializeField] private Image faceImage;
    [SerializeField] private GameObject cgGroup;
    [SerializeField] private Image cgImage;
    [SerializeField] private Image debuffImage;
    [SerializeField] private Sprite[] bodySprites;
    [SerializeField] private Sprite[] faceSprites;
    [SerializeField] private Sprite[] cgSprites;

    public static TextPlayer Instance { get; private set; }

    /// <summary>
    /// Remembers whether standing mode was on so Hide can bring it back. It then turns the object
    /// off and on, so OnEnable runs even when the object was already active, and takes the playable
    /// branch.
    /// </summary>
    public static void StartPlay(int startIndex, int endIndex, System.Action onComplete = null)
    {
        onCompleteCallback = onComplete;
        textRange = new int[2]{startIndex, endIndex};
        playable = true;
        prevShowStanding = showStanding;
        showStanding = false;
        Instance.gameObject.SetActive(false);
        Instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Selects the child named TextClickArea in the EventSystem, so keyboard submit events go to
    /// the text area.
    /// </summary>
    public static void FocusBtn()
    {
        Transform clickAreaTrans = Instance.transform.Find("TextClickArea");
        EventSystem.current.SetSelectedGameObject(clickAreaTrans.gameObject);
    }

    public static void ToggleStanding(TextListItem _standingItem)
    {
        ToggleStanding(!showStanding, _standingItem);
    }

    /// <summary>
    /// Showing standing clears playable, which makes OnEnable take the standing branch; hiding just
    /// deactivates the object.
    /// </summary>
    public static void ToggleStanding(bool isShow, TextListItem _standingItem)
    {
        showStanding = isShow;
        if (showStanding)
        {
            playable = false;
        }
        standingItem = _standingItem;
        Instance.gameObject.SetActive(showStanding);
    }

    /// <summary>
    /// Has no effect unless standing mode is on.
    /// </summary>
    public static void UpdateStanding(TextListItem _standingItem)
    {
        if (showStanding)
        {
            standingItem = _standingItem;
            Instance.ShowStanding(standingItem);
        }
    }

    /// <summary>
    /// Only the first instance becomes Instance, starts with standing, CG and tip hidden, and
    /// survives scene loads; later ones destroy themselves.
    /// </summary>
    private void Awake()
    {
        BodySprites = bodySprites;
        FaceSprites = faceSprites;
        CgSprites = cgSprites;
        UiCanvas = uiCanvas;

        if (Instance == null)
        {
            Instance = this;
            standingGroup.SetActive(false);
            cgGroup.SetActive(false);
            tip.SetActive(false);
            isFast = false;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// Chooses the mode from the static flags: standing only when not playable, dialogue when
    /// playable, and otherwise the object turns itself back off.
    /// </summary>
    private void OnEnable()
    {
        if (showStanding && !playable)
        {
            standingGroup.SetActive(true);
            ShowStanding(standingItem);
        }
        else if(playable)
        {
            RestartPlay();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Ctrl down restarts typing at fast speed from the current character, since index is not
        // reset. If the line was already complete, OnTextAreaClick advances at once, and while
        // isFast stays true each later finished line advances itself.
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
        {
            if (typingCoroutine != null)
            {
                StopCoroutine(typingCoroutine);
                typingCoroutine = StartCoroutine(TypeText(fastTypingSpeed));
            }
            else
            {
                typingCoroutine = StartCoroutine(TypeText(fastTypingSpeed));
            }
            isFast = true;
            if (!isPlaying)
            {
                OnTextAreaClick();
            }
        }
        else
        if (Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightControl))
        {
            // Releasing Ctrl resumes normal speed from the same index. isFast is cleared first, so
            // a line already shown in full waits for a click.
            isFast = false;
            if (typingCoroutine != null)
            {
                StopCoroutine(typingCoroutine);
                typingCoroutine = StartCoroutine(TypeText(typingSpeed));
            }
            else
            {
                typingCoroutine = StartCoroutine(TypeText(typingSpeed));
            }
        }
    }

    /// <summary>
    /// Builds a line from LocalizationManager, using the index as a string key for the name, the
    /// text and each media column.
    /// </summary>
    TextListItem GetItemData(int index)
    {
        var sayName = LocalizationManager.Instance.GetName(index.ToString());
        var content = LocalizationManager.Instance.GetText(index.ToString());
        var body = LocalizationManager.Instance.Get(index.ToString(), "BODY");
        var face = LocalizationManager.Instance.Get(index.ToString(), "FACE");
        var cg = LocalizationManager.Instance.Get(index.ToString(), "CG");
        var voice = LocalizationManager.Instance.Get(index.ToString(), "VOICE");
        var bgm = LocalizationManager.Instance.Get(index.ToString(), "BGM");
        var se = LocalizationManager.Instance.Get(index.ToString(), "SE");
        var item = new TextListItem
        {
            content = content,
            sayName = sayName,
            body = body,
            face = face,
            cg = cg,
            voice = voice,
            bgm = bgm,
            se = se,
        };
        return item;
    }

    /// <summary>
    /// Rewinds to the first index of the range, selects the click area and hides the other UI
    /// canvas before showing the first line.
    /// </summary>
    public void RestartPlay()
    {
        textListIndex = textRange[0];
        var nowItemData = GetItemData(textListIndex);
        FocusBtn();
        if (UiCanvas != null)
        {
            UiCanvas.SetActive(false);
        }
        StartTextDisplay(nowItemData);
    }

    /// <summary>
    /// Two-step click. While typing, the first click stops the coroutine and shows the whole line;
    /// setting index to the full length means any restarted TypeText adds nothing. The next click
    /// moves to the following line, or hides once past the range end.
    /// </summary>
    public void OnTextAreaClick()
    {
        if(!playable){
            return;
        }
        if(isPlaying){
            if(typingCoroutine != null){
                StopCoroutine(typingCoroutine);
            }
            textComponent.text = fullText;
            index = fullText.Length;
            tip.SetActive(true);
            isPlaying = false;
            return;
        }
        textListIndex++;
        if (textListIndex > textRange[1])
        {
            Hide();
            return;
        }
        var nowItemData = GetItemData(textListIndex);
        tip.SetActive(false);
        StartTextDisplay(nowItemData);
    }

    /// <summary>
    /// playable is cleared before ToggleStanding reactivates the object, so OnEnable takes the
    /// standing branch rather than restarting playback. The callback runs last, after the UI canvas
    /// is back.
    /// </summary>
    public void Hide()
    {
        textBg.SetActive(false);
        this.gameObject.SetActive(false);
        playable = false;
        isFast = false;
        if(prevShowStanding){
            ToggleStanding(true, standingItem);
        }
        if(UiCanvas != null){
            UiCanvas.SetActive(true);
        }
        onCompleteCallback?.Invoke();
    }

    public void StartTextDisplay(TextListItem item)
    {
        if(!textBg.activeSelf){
            textBg.SetActive(true);
        }
        sayName.text = GlobalSettingController.GetInstance().GetText(item.sayName ?? "");
        
        fullText = item.content ?? "";
        textComponent.text = "";
        index = 0;

        // The standing portrait shows only for one speaker key and only when no CG is given; a
        // line with a CG shows the CG group instead.
        standingGroup.SetActive(item.sayName == "milfy" && item.cg == null);
        cgGroup.SetActive(item.cg != null);

        var paintBody = bodyImage;
        // Body keys starting with debuff are painted on the debuff image rather than on the body
        // image.
        if (item.body != null && item.body.StartsWith("debuff")){
            paintBody = debuffImage;
        }
        HandleSprite(item.body, BodySprites, paintBody);
        HandleFace(item.face);
        HandleSprite(item.cg, CgSprites, cgImage);

        if (item.voice != null)
        {
            AudioController.Instance.PlayAudio("ts", item.voice, false);
        }

        if (item.bgm != null)
        {
            // BGM and SE use the form name;mode. Only a second part equal to loop makes the clip
            // loop, and a missing part defaults to 1, so theme;loop loops while theme plays once.
            var bgmSplitList = item.bgm.Split(';');
            var bgm = bgmSplitList[0];
            var isBgmLoop = (bgmSplitList.Length > 1 ? bgmSplitList[1] : "1") == "loop";

            AudioController.Instance.PlayAudio("bgm", bgm, isBgmLoop);
        }
        if (item.se != null)
        {
            var seSplitList = item.se.Split(';');
            var se = seSplitList[0];
            var isSeLoop = (seSplitList.Length > 1 ? seSplitList[1] : "1") == "loop";
            AudioController.Instance.PlayAudio("se", se, isSeLoop);
        }

        // A running typing coroutine is stopped before the new line starts from index 0, so it
        // stops appending to the text.
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
        }
        isPlaying = true;
        var speed = isFast ? fastTypingSpeed : typingSpeed;
        typingCoroutine = StartCoroutine(TypeText(speed));
    }

    /// <summary>
    /// Leaves the image unchanged when the key is null or no sprite has exactly that name.
    /// </summary>
    private void HandleSprite(string key, Sprite[] sprites, Image image)
    {
        if (key != null)
        {
            var thisSprite = sprites.FirstOrDefault(s => s.name == key);
            if (thisSprite != null)
            {
                image.sprite = thisSprite;
            }
        }
    }

    private void HandleFace(string face)
    {
        if (face != null)
        {
            var animator = faceImage.GetComponent<Animator>();
            // Keys such as blink2 enable the animator and pass the number after the first five
            // characters as its index parameter, so blink2 sets 2; that suffix must parse as an
            // integer or int.Parse throws. Other keys disable the animator so it stops driving the
            // face, then set a static sprite.
            if (face.StartsWith("blink"))
            {
                animator.enabled = true;
                var numStr = face.Substring(5, face.Length - 5);
                var blinkType = int.Parse(numStr);
                animator.SetInteger("index", blinkType);
            }
            else
            {
                animator.enabled = false;
                var thisFace = FaceSprites.FirstOrDefault(s => s.name == face);
                if (thisFace != null)
                {
                    faceImage.sprite = thisFace;
                }
            }
        }
    }

    Coroutine typingCoroutine;

    /// <summary>
    /// Next character of fullText to type, shared by TypeText and OnTextAreaClick; StartTextDisplay
    /// resets it to 0.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// True while a line is still being typed; a click then completes the line instead of
    /// advancing.
    /// </summary>
    private bool isPlaying = false;
    private bool isFast = false;
    private int textListIndex = 0;

    /// <summary>
    /// Appends one character per step from index onward, so a restarted coroutine continues where
    /// the last one stopped. WaitForSecondsRealtime keeps the pace independent of Time.timeScale:
    /// at 0.05 a 40-character line takes about 2 seconds.
    /// </summary>
    IEnumerator TypeText(float speed)
    {
        isPlaying = true;
        tip.SetActive(false);
        char[] strArr = fullText.ToCharArray();
        while (index < strArr.Length)
        {
            textComponent.text += strArr[index].ToString();
            index++;
            yield return new WaitForSecondsRealtime(speed);
        }

        tip.SetActive(true);
        isPlaying = false;
        
        // In fast mode a finished line waits one frame and then advances by itself.
        if (isFast)
        {
            yield return null;
            OnTextAreaClick();
        }
    }

    /// <summary>
    /// Standing mode hides the CG and the text box. The debuff overlay comes from the body sprite
    /// set and shows only when the item has a debuff key.
    /// </summary>
    public void ShowStanding(TextListItem item)
    {
        cgGroup.SetActive(false);
        textBg.SetActive(false);
        standingGroup.SetActive(true);
        HandleFace(item.face);
        bodyImage.gameObject.SetActive(true);
        HandleSprite(item.body, BodySprites, bodyImage);
        debuffImage.gameObject.SetActive(item.debuff != null);
        HandleSprite(item.debuff, BodySprites, debuffImage);
    }
}

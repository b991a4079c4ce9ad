using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes from its components, with the objects, children and serialized
/// values that the scripts read. Art and sound are blanks named as the code and the data ask.
/// </summary>
public static class Scenes
{
    private const int groundLayer = 6;

    public static void Register()
    {
        EngineHost.AddScene("TitleScene", Title);
        EngineHost.AddScene("homeScene", Home);
        EngineHost.AddScene("stage1", Stage);
        EngineHost.AddScene("DropdownSample", Dropdown, false);
    }

    private static Sprite Sprite(string name) => new Sprite { name = name };
    private static AudioClip Clip(string name) => new AudioClip { name = name };
    private static Sprite[] Sprites(params string[] names) => names.Select(Sprite).ToArray();

    private static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.SetActive(active);
        return go;
    }

    private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = go.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            EngineHost.Set(component, field, value);
        }
        return component;
    }

    private static TextMeshProUGUI Text(GameObject parent, string name, string text = "")
    {
        var tmp = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    /// <summary>
    /// A button with an image, a "Text (TMP)" label, and a pointer-enter call when one is given.
    /// </summary>
    private static Button Button(GameObject parent, string name, Action click, Action enter = null, string label = "")
    {
        var go = Obj(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        button.onClick.AddListener(click);
        if (enter != null)
        {
            go.AddComponent<EventTrigger>().pointerEnter.AddListener(enter);
        }
        Text(go, "Text (TMP)", label);
        return button;
    }

    private static Slider Slider(GameObject parent, string name, out TextMeshProUGUI label)
    {
        var go = Obj(name, parent);
        label = Text(go, "Label");
        return go.AddComponent<Slider>();
    }

    private static Toggle Toggle(GameObject parent, string name, ToggleGroup group)
    {
        var toggle = Obj(name, parent).AddComponent<Toggle>();
        toggle.group = group;
        return toggle;
    }

    private static readonly Sprite highlight = Sprite("highlight");
    private static readonly Sprite[] bodySprites = Sprites("body1", "body2", "body3", "debuff1");
    private static readonly Sprite[] faceSprites = Sprites("smile");
    private static readonly Sprite[] cgSprites = Sprites("cg1");

    private static void Title()
    {
        var setting = Obj("GlobalSettingController");
        var canvas = Obj("Canvas", setting);
        var box = Obj("settingBox", canvas, active: false);
        var bgm = Slider(box, "bgm", out var musicText);
        var se = Slider(box, "se", out var seText);
        var ts = Slider(box, "voice", out var tsText);
        var winGroup = Obj("winGroup", box).AddComponent<ToggleGroup>();
        var win = Toggle(winGroup.gameObject, "window", winGroup);
        var full = Toggle(winGroup.gameObject, "full", winGroup);
        var langGroup = Obj("langGroup", box).AddComponent<ToggleGroup>();
        var controller = Add<GlobalSettingController>(setting,
            ("milkSe", Clip("hover")), ("btnClickSe", Clip("click")),
            ("bgmSlider", bgm), ("seSlider", se), ("tsSlider", ts),
            ("winCheckbox", win), ("fullCheckbox", full),
            ("jpCheckbox", Toggle(langGroup.gameObject, "jp", langGroup)),
            ("zhCheckbox", Toggle(langGroup.gameObject, "zh", langGroup)),
            ("enCheckbox", Toggle(langGroup.gameObject, "en", langGroup)),
            ("twCheckbox", Toggle(langGroup.gameObject, "tw", langGroup)),
            ("winText", Text(win.gameObject, "Label")), ("fullText", Text(full.gameObject, "Label")),
            ("musicText", musicText), ("seText", seText), ("tsText", tsText));
        var ok = Button(box, "ok", () => controller.HideSettings("true"));
        EngineHost.Set(controller, "okText", ok.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>());
        var btnGroup = Obj("btnGroup", Obj("gameEscBox", canvas, active: false));
        for (int i = 1; i <= 6; i++)
        {
            int index = i;
            Button(btnGroup, $"b{i}", () => controller.OnEscBtnClick(index), () => controller.OnEscBtnEnter(index)).GetComponent<Image>().sprite = highlight;
        }

        var clipNames = new[] { "home stage", "关卡中", "voice1", "voice2", "chime" };
        Add<AudioController>(Obj("AudioController"), ("tsAudioMixer", new AudioMixerGroup { name = "ts" }), ("audioClips", clipNames.Select(Clip).ToArray()));
        Obj("GlobalInputManager").AddComponent<GlobalInputManager>();
        Obj("LocalizationManager").AddComponent<LocalizationManager>();

        var list = Obj("NormalDataListManager");
        var listCanvas = Obj("Canvas", list);
        var manager = list.AddComponent<NormalDataListManager>();
        var confirm = Obj("confirmBox", listCanvas);
        Text(confirm, "tipText");
        Button(confirm, "ok", () => manager.OnClickConfirmBtn(), label: "OK");
        Button(confirm, "cancel", () => manager.OnClickCancelBtn(), label: "Cancel");
        var slots = Enumerable.Range(1, 6).Select(i => Button(listCanvas, $"b{i}", () => manager.OnClickBtn(i))).ToArray();
        var back = Button(listCanvas, "back", () => list.SetActive(false));
        var sideBtns = Obj("sideBtns", listCanvas);
        for (int i = 1; i <= 3; i++)
        {
            Button(sideBtns, $"s{i}", () => { });
        }
        EngineHost.Set(manager, "sideBtns", sideBtns);
        EngineHost.Set(manager, "bottomBtnText", back.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>());
        EngineHost.Set(manager, "pageNo", Text(listCanvas, "pageNo", "1/1"));
        EngineHost.Set(manager, "pageName", Text(listCanvas, "pageName"));
        EngineHost.Set(manager, "btns", slots);

        var textPlayer = Obj("TextPlayer");
        var player = textPlayer.AddComponent<TextPlayer>();
        Button(textPlayer, "TextClickArea", () => player.OnTextAreaClick());
        var textBg = Obj("textBg", textPlayer);
        var standing = Obj("standingGroup", textPlayer);
        var face = Obj("face", standing);
        var cgGroup = Obj("cgGroup", textPlayer);
        var tip = Obj("tip", textBg);
        tip.AddComponent<Image>().sprite = Sprite("next");
        Add<Animator>(face);
        TextPlayerArt(player, null);
        EngineHost.Set(player, "sayName", Text(textBg, "sayName"));
        EngineHost.Set(player, "textComponent", Text(textBg, "text"));
        EngineHost.Set(player, "textBg", textBg);
        EngineHost.Set(player, "tip", tip);
        EngineHost.Set(player, "standingGroup", standing);
        EngineHost.Set(player, "bodyImage", Obj("body", standing).AddComponent<Image>());
        EngineHost.Set(player, "faceImage", face.AddComponent<Image>());
        EngineHost.Set(player, "debuffImage", Obj("debuff", standing).AddComponent<Image>());
        EngineHost.Set(player, "cgGroup", cgGroup);
        EngineHost.Set(player, "cgImage", Obj("cg", cgGroup).AddComponent<Image>());

        Obj("EventSystem").AddComponent<EventSystem>();

        var title = Obj("Title");
        var titleController = title.AddComponent<TitleController>();
        foreach (var name in new[] { "setting", "load", "start", "gallery", "end" })
        {
            var button = Button(title, name, () => titleController.OnClickFn(name), () => titleController.OnMouseEnterFn(name));
            button.GetComponent<Image>().sprite = highlight;
            EngineHost.Set(titleController, name + "Btn", button.gameObject);
            EngineHost.Set(titleController, name + "Text", button.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>());
        }
        var source = Obj("source", title, active: false);
        source.AddComponent<Image>().sprite = highlight;
        EngineHost.Set(titleController, "sourceBtn", source);
    }

    private static void TextPlayerArt(TextPlayer player, GameObject uiCanvas)
    {
        EngineHost.Set(player, "uiCanvas", uiCanvas);
        EngineHost.Set(player, "bodySprites", bodySprites);
        EngineHost.Set(player, "faceSprites", faceSprites);
        EngineHost.Set(player, "cgSprites", cgSprites);
    }

    /// <summary>
    /// What homeScene and stage1 share: camera, player, ground, HUD, the TextPlayer copy that
    /// hands the HUD over, and the fade.
    /// </summary>
    private static GameObject Level(float groundLeft, float groundRight)
    {
        Obj("EventSystem").AddComponent<EventSystem>();

        var hud = Obj("HUD");
        var hearts = Enumerable.Range(1, 3).Select(i => Obj($"h{i}", hud).AddComponent<Image>()).ToArray();
        var coin = Obj("coin", hud);
        Add<CoinManager>(coin, ("coinCountText", coin.AddComponent<TextMeshProUGUI>()));
        var bar = Obj("struggleBar", hud);
        var follow = bar.AddComponent<StruggleBarFollow>();
        Add<StruggleController>(bar, ("bar", bar.AddComponent<Slider>()));
        var f11 = Obj("F11Tip", hud);
        Obj("TipImage", f11).AddComponent<Image>();
        Add<F11Tip>(f11, ("images", Sprites("Guide_en", "Guide_jp", "Guide_zh", "Guide_tw")));

        var player = Obj("Player", null, 0f, 1f);
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<SpriteRenderer>().sprite = Sprite("player");
        player.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
        player.AddComponent<Animator>();
        var heart = Sprite("heart");
        foreach (var h in hearts)
        {
            h.sprite = heart;
        }
        var heartManager = Add<HeartManager>(player, ("h1", hearts[0]), ("h2", hearts[1]), ("h3", hearts[2]),
            ("heart", heart), ("heartDebuff", Sprite("heart debuff")), ("hpMinus1SE", Clip("hurt")));
        var movement = Add<PlayerMovement>(player, ("moveSpeed", 6f), ("jumpForce", 11f),
            ("groundCheck", Obj("GroundCheck", player, 0f, -1f).transform), ("groundLayer", (LayerMask)(1 << groundLayer)),
            ("heartManager", heartManager), ("jumpSE", Clip("jump")), ("inTrapS1SE", Clip("trap")), ("struggleSuccessSE", Clip("struggle success")));
        follow.target = player.transform;

        var camera = Obj("Main Camera");
        camera.transform.localPosition = new Vector3(0f, 1f, -10f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var bg = Obj("bg", null, (groundLeft + groundRight) / 2f, 5f);
        var bgRenderer = bg.AddComponent<SpriteRenderer>();
        bgRenderer.sprite = Sprite("background");
        bgRenderer.size = new Vector2(groundRight - groundLeft, 20f);
        var far = Obj("farBackground", null, 0f, 1f);
        far.AddComponent<SpriteRenderer>().sprite = Sprite("far background");
        var middle = Obj("middleBackground", null, 0f, 1f);
        middle.AddComponent<SpriteRenderer>().sprite = Sprite("middle background");
        Add<CameraController>(camera, ("player", player.transform), ("farBackground", far.transform), ("middleBackground", middle.transform),
            ("minHeight", 1f), ("maxHeight", 4f), ("bg", bg), ("playerMovement", movement));

        var ground = Obj("Ground", null, (groundLeft + groundRight) / 2f, -0.5f);
        ground.layer = groundLayer;
        ground.AddComponent<BoxCollider2D>().size = new Vector2(groundRight - groundLeft, 1f);

        TextPlayerArt(Obj("TextPlayer").AddComponent<TextPlayer>(), hud);
        return player;
    }

    private static void Fade()
    {
        var fade = Obj("SceneFade");
        Obj("maskImage", fade).AddComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
        fade.AddComponent<SceneFade>();
    }

    private static GameObject Thing(string name, float x, float y, float width, float height, string tag = "Untagged")
    {
        var go = Obj(name, null, x, y);
        go.tag = tag;
        go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = true;
        return go;
    }

    private static void Home()
    {
        var player = Level(-25f, 25f);
        Obj("HomeScript").AddComponent<HomeScript>();
        for (int i = 1; i <= 3; i++)
        {
            var door = Thing($"Door{i}", 1f + 3f * i, 1f, 1f, 2f);
            Add<StageDoor>(door, ("doorIndex", i), ("text", Text(door, "Text")), ("enterDoorSE", Clip("door")));
        }
        var npc = Thing("NPC", -4f, 1f, 2f, 2f);
        Add<HeroToward>(npc, ("player", player.transform), ("tipText", Text(npc, "Tip")));
        Fade();
    }

    private static void Stage()
    {
        Level(-10f, 40f);
        Obj("Stage1").AddComponent<Stage1>();
        Add<CoinInstance>(Thing("Coin1", 3f, 1f, 0.5f, 0.5f), ("getCoinSE", Clip("coin")));
        Add<CoinInstance>(Thing("Coin2", 4f, 1f, 0.5f, 0.5f), ("getCoinSE", Clip("coin")));
        Thing("Trap", 7f, 0.5f, 1f, 1f, "Trap");
        Thing("Spike", 11f, 0.5f, 1f, 1f, "Spike");
        var drop = Thing("DropTrap", 17f, 6f, 1f, 1f, "Spike");
        var body = drop.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        var dropTrap = Add<TrapDrop>(drop, ("anim", drop.AddComponent<Animator>()), ("rb", body));
        Add<TrapDropDetection>(Thing("DropDetection", 15f, 1f, 1f, 2f), ("trapDrop", dropTrap));
        Add<TrapMoveHorizontal>(Thing("MoveTrap", 22f, 0.5f, 1f, 1f, "Spike"), ("moveLeft", -2f));
        Add<StageEnd>(Thing("StageEnd", 32f, 1f, 1f, 2f), ("stageEndSE", Clip("stage clear")), ("enterDoorSE", Clip("door")));
        Fade();
    }

    private static void Dropdown()
    {
        var root = Obj("DropdownSample");
        var sample = Add<DropdownSample>(root, ("text", Text(root, "Text")),
            ("dropdownWithoutPlaceholder", Obj("Dropdown", root).AddComponent<TMP_Dropdown>()));
        var withPlaceholder = Obj("DropdownWithPlaceholder", root).AddComponent<TMP_Dropdown>();
        withPlaceholder.value = -1;
        EngineHost.Set(sample, "dropdownWithPlaceholder", withPlaceholder);
        Button(root, "Button", () => sample.OnButtonClick(), label: "Submit");
    }
}

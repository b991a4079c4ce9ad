using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part: plays a scene, then reads one command a line, runs frames and prints the
/// screen as text after each.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "TitleScene");
        Console.WriteLine(Print());
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line);
                try
                {
                    Console.WriteLine(Run(line) ?? Print());
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException)
                {
                    Console.WriteLine("bad command: " + e.Message);
                }
            }
        }
    }

    public static void Start(string scene)
    {
        Scenes.Register();
        EngineHost.Play(scene);
        EngineHost.Frame();
    }

    /// <summary>
    /// Runs one command; gives an error message, or null when it ran.
    /// </summary>
    public static string Run(string line)
    {
        var parts = line.Trim().Split(' ', 2);
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "down":
            case "up":
            case "press":
                if (!Enum.TryParse(arg, true, out KeyCode key))
                {
                    return "unknown key: " + arg + " (keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode))) + ")";
                }
                EngineHost.SetKey(key, parts[0] != "up");
                if (parts[0] == "press")
                {
                    EngineHost.Frame();
                    EngineHost.SetKey(key, false);
                }
                break;
            case "wait":
                for (int i = 1; i < int.Parse(arg); i++)
                {
                    EngineHost.Frame();
                }
                break;
            case "click":
            case "hover":
            case "set":
                var path = parts[0] == "set" ? arg.Substring(0, arg.LastIndexOf(' ')) : arg;
                var target = EngineHost.Find(path);
                if (target == null || !target.activeInHierarchy)
                {
                    return "nothing shown at " + path;
                }
                if (parts[0] == "click")
                {
                    target.GetComponent<Button>()?.onClick.Invoke();
                }
                else if (parts[0] == "hover")
                {
                    target.GetComponent<EventTrigger>()?.pointerEnter.Invoke();
                }
                else
                {
                    var value = arg.Substring(path.Length + 1);
                    if (target.TryGetComponent(out Slider slider))
                    {
                        slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                    }
                    else if (target.TryGetComponent(out Toggle toggle))
                    {
                        toggle.isOn = bool.Parse(value);
                    }
                    else if (target.TryGetComponent(out TMP_Dropdown dropdown))
                    {
                        dropdown.value = int.Parse(value);
                    }
                }
                break;
            default:
                return "commands: down KEY, up KEY, press KEY, wait N, click PATH, hover PATH, set PATH VALUE";
        }
        EngineHost.Frame();
        return null;
    }

    /// <summary>
    /// The screen as text: scene, shown texts, images and sprites, bodies, camera, animator
    /// values, sliders, toggles and what each audio source plays, with the one-shots since the
    /// last print.
    /// </summary>
    public static string Print()
    {
        var sb = new StringBuilder();
        sb.AppendLine($"== {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}, screen {Screen.width}x{Screen.height} {(Screen.fullScreen ? "full screen" : "windowed")}");
        foreach (var root in EngineHost.Roots)
        {
            Print(sb, root.transform, root.name);
        }
        return sb.ToString().TrimEnd();
    }

    private static void Print(StringBuilder sb, Transform transform, string path)
    {
        var sources = transform.gameObject.GetComponents<Component>();
        var audio = sources.OfType<AudioSource>().ToList();
        foreach (var source in audio)
        {
            var name = audio.Count > 1 ? $"{path}[{audio.IndexOf(source) + 1}]" : path;
            foreach (var (clip, volume) in source.oneShots)
            {
                sb.AppendLine($"one-shot {name}: {clip.name}, volume {volume:0.00}");
            }
            source.oneShots.Clear();
            if (source.isPlaying && transform.gameObject.activeInHierarchy)
            {
                sb.AppendLine($"audio {name}: {source.clip.name}, {(source.loop ? "loop" : "once")}, volume {source.volume:0.00}");
            }
        }
        foreach (var component in sources.Where(c => c.gameObject.activeInHierarchy))
        {
            switch (component)
            {
                case TMP_Text text when text.enabled && !string.IsNullOrEmpty(text.text):
                    sb.AppendLine($"text {path}: {text.text.Replace("\n", "\\n")}");
                    break;
                case Image image when image.enabled && image.color.a > 0 && (image.sprite != null || image.color.r + image.color.g + image.color.b < 3f):
                    sb.AppendLine($"image {path}: {image.sprite?.name ?? "plain"}{Alpha(image.color)}");
                    break;
                case SpriteRenderer sprite:
                    sb.AppendLine($"sprite {path}: {sprite.sprite?.name ?? "blank"} at {sprite.transform.position}{(sprite.flipX ? ", flipX" : "")}{Alpha(sprite.color)}");
                    break;
                case Rigidbody2D body:
                    sb.AppendLine($"body {path} at {body.transform.position}, velocity {body.velocity}");
                    break;
                case Camera camera:
                    sb.AppendLine($"camera {path} at {camera.transform.position}");
                    break;
                case Animator animator when animator.enabled && animator.Parameters.Count > 0:
                    sb.AppendLine($"animator {path}: " + string.Join(", ", animator.Parameters.Select(p => $"{p.Key} {p.Value}")));
                    break;
                case Slider slider:
                    sb.AppendLine($"slider {path}: {slider.value:0.00} at {slider.transform.position}");
                    break;
                case Toggle toggle:
                    sb.AppendLine($"toggle {path}: {(toggle.isOn ? "on" : "off")}");
                    break;
                case TMP_Dropdown dropdown:
                    sb.AppendLine($"dropdown {path}: {dropdown.value}");
                    break;
            }
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            Print(sb, child, path + "/" + child.name);
        }
    }

    private static string Alpha(Color color) => color.a < 1f ? $", alpha {color.a:0.00}" : "";
}

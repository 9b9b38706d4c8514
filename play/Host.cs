/*
 * Reads commands from standard input, one a line, and turns them into engine calls until input
 * ends or a script sets the quit flag. Start registers the two scene builders and loads Begin. Run
 * splits a line into words and dispatches on the first; click, drag and key each step one frame
 * afterwards, so scripts react before the next line is read. show prints the active object trees
 * with a short note for each component, and bad arguments print the usage line.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The console host that does the engine's part: starts at the title scene, runs frames and passes
/// typed input in, one command a line; prints what a screen would show on `show`.
/// </summary>
public static class Host
{
    private const string Usage = "commands: wait S | click NAME | drag X1 Y1 X2 Y2 | key K | show";

    public static void Main()
    {
        Start();
        string line;
        // Quit is tested before reading, so once a frame quits, the loop ends without waiting for
        // more input.
        while (!Engine.Quit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    public static void Start()
    {
        // Engine.Start looks the builder up by name, so both registrations must come first.
        Engine.Register("Begin", Scenes.BeginScene);
        Engine.Register("Main", Scenes.MainScene);
        Engine.Start("Begin");
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // RemoveEmptyEntries makes a blank line give no words, so FirstOrDefault is null and
            // the line is ignored.
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "wait":
                    // Seconds become a frame count: with a FrameTime of 0.02, wait 1 gives 50
                    // frames, a negative time gives none, and a quit stops the loop early.
                    for (int i = (int)Math.Round(Number(words[1]) / Engine.FrameTime); i > 0 && !Engine.Quit; --i)
                    {
                        Engine.Frame();
                    }
                    break;
                case "click":
                    Click(words[1]);
                    Engine.Frame();
                    break;
                case "drag":
                    var from = new Vector2(Number(words[1]), Number(words[2]));
                    var to = new Vector2(Number(words[3]), Number(words[4]));
                    // The down event goes at the start point, then one drag and the up at the end
                    // point, all before the single frame that follows.
                    Send<IPointerDownHandler>(0, from, (h, e) => h.OnPointerDown(e));
                    Send<IDragHandler>(0, to, (h, e) => h.OnDrag(e));
                    Send<IPointerUpHandler>(0, to, (h, e) => h.OnPointerUp(e));
                    Engine.Frame();
                    break;
                case "key":
                    // Key names match ignoring case, so key s works; an unknown name throws
                    // ArgumentException and prints the usage.
                    Engine.Press(Enum.Parse<KeyCode>(words[1], true));
                    Engine.Frame();
                    break;
                case "show":
                    foreach (var root in Engine.Roots())
                    {
                        Show(root, "");
                    }
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // A script's exception of these types thrown during a frame also lands here; other
            // types end the program.
            Console.WriteLine(Usage);
        }
    }

    private static float Number(string word)
    {
        // Invariant culture makes 0.5 parse the same in every locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static void Click(string name)
    {
        // Takes the first enabled button of that exact name on an active object, in creation
        // order; its onClick runs directly, with no pointer event.
        Button button = Engine.Active<Button>().FirstOrDefault(b => b.enabled && b.name == name);
        if (button is null)
        {
            Console.WriteLine($"no active button {name}");
            return;
        }
        button.onClick.Invoke();
    }

    /// <summary>
    /// Sends a pointer event to the enabled handlers on active objects.
    /// </summary>
    public static void Send<T>(int pointerId, Vector2 position, Action<T, PointerEventData> send)
    {
        var data = new PointerEventData { pointerId = pointerId, position = position };
        // Handlers are collected before any is called, and all of them share one event data
        // object.
        foreach (var handler in Engine.Active<Behaviour>().Where(b => b.enabled).OfType<T>().ToList())
        {
            send(handler, data);
        }
    }

    private static void Show(GameObject go, string indent)
    {
        // An inactive object hides its whole subtree.
        if (!go.activeSelf)
        {
            return;
        }
        Console.WriteLine(indent + go.name + " " + go.transform.position + string.Concat(go.components.Select(Describe)));
        foreach (var child in go.transform.children)
        {
            Show(child.gameObject, indent + "  ");
        }
    }

    private static string Describe(Component component)
    {
        switch (component)
        {
            case SpriteRenderer renderer:
                return " sprite " + renderer.sprite?.name;
            case Image image:
                return $" fill {image.fillAmount:0.00}";
            case Text text:
                // Rich-text tags are drawn, not shown.
                return " \"" + Regex.Replace(text.text, "<.*?>", "") + "\"";
            case Animator animator:
                return (animator.enabled ? " animator" : " animator (off)") + string.Concat(animator.parameters.Select(p => $" {p.Key}={p.Value}"));
            case Button button:
                return " button";
            default:
                return "";
        }
    }
}

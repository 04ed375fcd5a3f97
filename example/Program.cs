/*
 * Runs the app from a console. Main registers the scenes, queues Main, runs three seconds of
 * frames and prints the object tree, then passes each input line to Execute until input ends or
 * Execute returns false. Game time passes only inside wait and touch, so a tap or link acts at
 * once, but anything it queues, such as a scene load, waits for the next of those. Tap and Show
 * read the scene as the last frame left it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvsaVan;
using ImaginationOverflow.UniversalDeepLinking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Plays Unity's part: starts the first scene, runs frames and turns lines of input into what a
/// user and the device would do. The first argument, when given, is the link that launched the app.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        if (args.Length > 0)
            DeepLinkManager.Instance.Activate(args[0]);
        SceneManager.LoadScene("Main");
        // LoadScene only queues the scene; these frames build it and run Start, Update and
        // coroutines, e.g. 180 frames at the default 60 a second.
        Engine.Run(3);
        Show();

        string line;
        // Stops at end of input, where ReadLine gives null, or when Execute returns false; the
        // work is in the condition.
        while ((line = Console.ReadLine()) != null && Execute(line))
        {
        }
    }

    // one command; false once the app is to stop
    public static bool Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        // The text after the command word, inner spaces kept, so "tap Play Video" gives the label
        // "Play Video".
        var rest = line.Trim().Substring(words[0].Length).Trim();
        // Each later word becomes a float read with a dot as decimal point, or NaN when it does
        // not parse: "wait 1.5" gives [1.5], "wait soon" gives [NaN].
        var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        switch (words[0].ToLowerInvariant())
        {
            // NaN fails the >= test, so a missing, unreadable or negative time falls through to
            // the help line.
            case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                Engine.Run(numbers[0]);
                break;
            case "tap":
                Tap(rest);
                break;
            case "link":
                DeepLinkManager.Instance.Activate(rest);
                break;
            case "see":
            case "lose":
                if (!TrackerManager.Instance.See(rest, words[0] == "see"))
                    Console.WriteLine("the camera finds no target " + rest + " (none by that name, or the tracker is stopped)");
                break;
            // Four numbers make one finger and eight make two, each as X Y DX DY; "touch 100 200 0
            // 0 110 210 5 5" puts fingers at (100, 200) and (110, 210), the second moved by (5,
            // 5), for one frame.
            case "touch" when (numbers.Length == 4 || numbers.Length == 8) && !numbers.Any(float.IsNaN):
                Engine.Touch(Enumerable.Range(0, numbers.Length / 4).Select(i => new Touch
                {
                    position = new Vector2(numbers[i * 4], numbers[i * 4 + 1]),
                    deltaPosition = new Vector2(numbers[i * 4 + 2], numbers[i * 4 + 3])
                }).ToArray());
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: wait S | tap LABEL | link URL | see TARGET | lose TARGET | touch X Y DX DY [X Y DX DY] | show | quit");
                break;
        }
        // A script may have called Application.Quit during this command's frames, which ends the
        // loop as quit does.
        return !Engine.quit;
    }

    // presses the active button whose name or shown text is the label
    public static Button Tap(string label)
    {
        // Only components on active objects come back, so hidden buttons never match; the label is
        // compared, ignoring case, with the name and every Text in the active subtree, and the
        // first match in scene order wins.
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => Interactable(b.transform)
            && (Same(b.name, label) || Texts(b.transform).Any(t => Same(t, label))));
        if (button == null)
        {
            Console.WriteLine("no button to tap: " + label);
            return null;
        }
        Console.WriteLine("tapped " + button.name);
        button.onClick.Invoke();
        return button;
    }

    static bool Same(string a, string b)
    {
        return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    // the texts shown on an object and its active children
    static IEnumerable<string> Texts(Transform t)
    {
        var texts = t.Cast<Transform>().Where(c => c.gameObject.activeSelf).SelectMany(Texts);
        var own = t.GetComponent<Text>();
        return own == null ? texts : texts.Append(own.text);
    }

    static bool Interactable(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && !group.interactable)
                return false;
        }
        return true;
    }

    // the scene's active objects as a tree
    public static void Show()
    {
        foreach (var root in Engine.roots)
            Show(root.transform, 0);
    }

    static void Show(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf)
            return;
        var line = new string(' ', depth * 2) + t.name;
        var text = t.GetComponent<Text>();
        if (text != null)
            line += " \"" + text.text?.Replace("\n", "\\n") + "\"";
        var group = t.GetComponent<CanvasGroup>();
        if (group != null)
            line += " alpha=" + group.alpha.ToString("0.##", CultureInfo.InvariantCulture);
        var image = t.GetComponent<RawImage>();
        if (image != null && image.texture != null)
            line += " image=" + image.texture.name;
        // Only objects with a Prefab component, as each content root from Scenes.Content has,
        // print place and size.
        if (t.GetComponent<Prefab>() != null)
            line += " at " + Format(t.localPosition) + " scale " + Format(t.localScale);
        Console.WriteLine(line);
        foreach (Transform child in t)
            Show(child, depth + 1);
    }

    static string Format(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", v.x, v.y, v.z);
    }
}

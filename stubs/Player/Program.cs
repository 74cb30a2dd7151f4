// Stand-in for the Unity player: builds the scenes, runs frames in real time and takes the user's
// input as typed commands, one line at a time (see README.md).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using ImaginationOverflow.UniversalDeepLinking;
using PygmyMonkey.FileBrowser;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the scenes from standard input. Main registers and loads the scenes, and a background
/// thread queues each line it reads. The loop then runs a frame about every 16 ms and takes at most
/// one command per frame, and none while a wait is still pending. Run maps each command onto the UI
/// by path, where Find prefers an active match, and screen prints every visible object. An error is
/// printed and play goes on, and the end of input quits.
/// </summary>
static class Program
{
    static void Main()
    {
        Host.RegisterScene(Scenes.Boot, Scenes.BuildBoot);
        Host.RegisterScene(Scenes.Main, Scenes.BuildMain);
        SceneManager.LoadScene(Scenes.Boot);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        float resumeAt = 0;
        while (Host.RunFrame())
        {
            Thread.Sleep(16);
            if (Time.realtimeSinceStartup < resumeAt) continue;
            if (lines.TryTake(out var command))
            {
                Console.WriteLine("> " + command);
                try { resumeAt = Run(command.Split(' ', 3)); }
                catch (Exception e) { Console.WriteLine("Error: " + (e.InnerException ?? e).Message); }
            }
            else if (lines.IsCompleted) Application.Quit();
        }
    }

    /// <summary>Runs one command; returns the time to wait until the next.</summary>
    static float Run(string[] words)
    {
        switch (words[0])
        {
            case "click":
                var target = Find(words[1]);
                if (target.GetComponent<Button>() is Button button) { if (button.interactable) button.onClick.Invoke(); else Console.WriteLine("Not interactable"); }
                else if (target.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = !toggle.isOn;
                else foreach (var handler in target.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(new PointerEventData());
                break;
            case "type":
                var field = Find(words[1]).GetComponent<InputField>();
                field.text = words.Length > 2 ? words[2] : "";
                field.onEndEdit.Invoke(field.text);
                break;
            case "call":
                var method = words[2].Split(' ', 2);
                var component = Find(words[1]).GetComponents<Component>().First(c => c.GetType().GetMethod(method[0]) != null);
                var info = component.GetType().GetMethod(method[0]);
                var parameters = info.GetParameters();
                info.Invoke(component, parameters.Select((p, i) => i == 0 && method.Length > 1 ? Convert(method[1], p.ParameterType) : p.DefaultValue).ToArray());
                break;
            case "key":
                var key = Enum.Parse<KeyCode>(words[1]);
                Host.SetKey(key, true);
                Host.RunFrame();
                Host.SetKey(key, false);
                break;
            case "link": DeepLinkManager.Instance.Activate(words[1]); break;
            case "folder": FileBrowser.Answer(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null); break;
            case "wait": return Time.realtimeSinceStartup + float.Parse(words[1]);
            case "screen":
                foreach (var (obj, path) in All().Where(p => p.obj.activeInHierarchy && p.obj.hideFlags == HideFlags.None)) Print(obj, path);
                if (GUIUtility.systemCopyBuffer != null) Console.WriteLine("Clipboard: " + GUIUtility.systemCopyBuffer);
                break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("Unknown command: " + words[0]); break;
        }
        return 0;
    }

    static object Convert(string value, Type type) => type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type);

    /// <summary>The object at PATH, a/b/c from the root, where a leading part may be left out.</summary>
    static GameObject Find(string path)
    {
        var all = All().Where(p => p.path == path || p.path.EndsWith("/" + path));
        return all.OrderBy(p => p.obj.activeInHierarchy ? 0 : 1).Select(p => p.obj).FirstOrDefault() ?? throw new ArgumentException("No object " + path);
    }

    /// <summary>Every object with its path, parents before their children.</summary>
    static System.Collections.Generic.IEnumerable<(GameObject obj, string path)> All() => Host.Roots.SelectMany(r => Walk(r, r.name));

    static System.Collections.Generic.IEnumerable<(GameObject obj, string path)> Walk(GameObject obj, string path) =>
        new[] { (obj, path) }.Concat(Enumerable.Range(0, obj.transform.childCount).Select(i => obj.transform.GetChild(i).gameObject).SelectMany(c => Walk(c, path + "/" + c.name)));

    /// <summary>Prints an object by path: a Text or InputField with its text, a Button, Toggle or RawImage with its state.</summary>
    static void Print(GameObject obj, string path)
    {
        var line = path + (obj.GetComponent<Text>() is Text text ? ": " + text.text : obj.GetComponent<InputField>() is InputField field ? ": " + field.text : "");
        if (obj.GetComponent<Selectable>() is Selectable s and (Button or Toggle))
            line += " [" + (s is Toggle t ? (t.isOn ? "on" : "off") : "button") + (s.interactable ? "" : ", not interactable") + "]";
        if (obj.GetComponent<RawImage>() is RawImage image) line += image.texture ? " [image]" : " [no image]";
        Console.WriteLine(line);
    }
}

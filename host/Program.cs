using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: plays Unity's part for the game's scripts. It sets the Resources and save folders, creates the
/// start object carrying GameManager, runs frames at 30 per second of game time and passes the player's
/// actions, read one a line from standard input, to the screens' handlers.
/// </summary>
public static class Program
{
    private const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        string save = args.Length > 0 ? args[0] : "save";
        EngineHost.Setup(FindResources(), save);
        new GameObject("GameManager").AddComponent<GameManager>();
        Run(1f);

        string line;
        while ((line = Console.ReadLine()) != null && !UnityEngine.Application.isQuitting)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "wait":
                        Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case "tap":
                        Tap(words[1], words.Length > 2 ? words[2] : null);
                        break;
                    case "type":
                        Type(words[1], words.Length > 2 ? words[2] : "");
                        break;
                    case "key":
                        EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        return 0;
                    default:
                        Console.WriteLine("unknown action: " + words[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + (e is TargetInvocationException t ? t.InnerException : e));
            }
        }
        return 0;
    }

    private static string FindResources()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "Resources", "Datatables")))
            {
                return Path.Combine(dir.FullName, "Resources");
            }
        }
        return "Resources";
    }

    private static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime); i++)
        {
            EngineHost.RunFrame(FrameTime);
        }
    }

    /// <summary>The shown screen, the loaded scene or the loading screen while it is up, of that name; null, said, when it is not shown.</summary>
    private static MonoBehaviour Find(string name)
    {
        MonoBehaviour[] named = EngineHost.FindAll<MonoBehaviour>()
            .Where(b => (b is Screen || b is Scene || b is LoadingScreen) && (b.name == name || b.GetType().Name == name)).ToArray();
        if (named.Length == 0)
        {
            throw new ArgumentException("no screen or scene named " + name);
        }
        MonoBehaviour found = named.FirstOrDefault(Shown);
        if (found == null)
        {
            Console.WriteLine(name + " is not shown");
        }
        return found;
    }

    /// <summary>An enabled screen, the loaded scene, or the loading screen while it is up.</summary>
    private static bool Shown(MonoBehaviour b)
    {
        return b is Screen screen ? screen.Enabled : !(b is LoadingScreen loading) || loading.ThisCanvasGroup.alpha > 0f;
    }

    private static (MonoBehaviour, string) Target(string path)
    {
        int dot = path.IndexOf('.');
        return (Find(path.Substring(0, dot)), path.Substring(dot + 1));
    }

    /// <summary>Calls a public handler, or the onClick of a button field, as the EventSystem does for a tap.</summary>
    private static void Tap(string path, string arg)
    {
        var (target, member) = Target(path);
        if (target == null)
        {
            return;
        }
        FieldInfo field = target.GetType().GetField(member);
        if (field != null && field.GetValue(target) is Button button)
        {
            button.onClick.Invoke();
            return;
        }
        MethodInfo method = target.GetType().GetMethods().First(m => m.Name == member && m.GetParameters().Length == (arg == null ? 0 : 1));
        object[] values = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
        method.Invoke(target, values);
    }

    private static object Convert(string text, System.Type type)
    {
        return type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>Sets what a player types or picks: an InputField's text, a Dropdown's value or a Toggle.</summary>
    private static void Type(string path, string text)
    {
        var (target, member) = Target(path);
        if (target == null)
        {
            return;
        }
        object field = target.GetType().GetField(member).GetValue(target);
        switch (field)
        {
            case InputField input:
                input.text = text;
                break;
            case Dropdown dropdown:
                dropdown.value = int.Parse(text);
                break;
            case Toggle toggle:
                toggle.isOn = bool.Parse(text);
                break;
        }
    }

    /// <summary>What the player sees: each enabled screen's texts and art, and the loading screen's texts.</summary>
    private static void Show()
    {
        foreach (Screen screen in EngineHost.FindAll<Screen>().Where(s => s.Enabled))
        {
            var sprites = screen.GetComponentsInChildren<Image>().Where(i => i.sprite && !Hidden(i)).Select(i => "<" + i.sprite.name + ">");
            Console.WriteLine("[" + screen.name + "] " + string.Join(" | ", Texts(screen).Concat(sprites)));
        }
        LoadingScreen loading = ScreenManager.Instance ? ScreenManager.Instance.LoadingScreen : null;
        if (loading && Shown(loading))
        {
            Console.WriteLine("[LoadingScreen] " + string.Join(" | ", Texts(loading).Distinct()));
        }
    }

    private static IEnumerable<string> Texts(Component root)
    {
        return root.GetComponentsInChildren<Text>().Where(t => !Hidden(t)).Select(t => t.text).Where(t => !string.IsNullOrWhiteSpace(t));
    }

    /// <summary>Whether a CanvasGroup at alpha 0 on the object or one above it hides it (inactive objects are never found).</summary>
    private static bool Hidden(Component c)
    {
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            if (t.GetComponents<CanvasGroup>().Any(g => g.alpha <= 0f))
            {
                return true;
            }
        }
        return false;
    }
}

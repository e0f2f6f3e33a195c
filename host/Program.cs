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

    /// <summary>The loaded screen, scene or loading screen of that name.</summary>
    private static MonoBehaviour Find(string name)
    {
        MonoBehaviour found = EngineHost.FindAll<MonoBehaviour>()
            .Where(b => b is Screen || b is Scene || b is LoadingScreen)
            .FirstOrDefault(b => b.name == name || b.GetType().Name == name);
        return found ?? throw new ArgumentException("no screen or scene named " + name);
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
            var sprites = screen.GetComponentsInChildren<Image>().Where(i => i.sprite).Select(i => "<" + i.sprite.name + ">");
            Console.WriteLine("[" + screen.name + "] " + string.Join(" | ", Texts(screen).Concat(sprites)));
        }
        LoadingScreen loading = ScreenManager.Instance ? ScreenManager.Instance.LoadingScreen : null;
        if (loading && loading.ThisCanvasGroup.alpha > 0f)
        {
            Console.WriteLine("[LoadingScreen] " + string.Join(" | ", Texts(loading).Distinct()));
        }
    }

    private static IEnumerable<string> Texts(Component root)
    {
        return root.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => !string.IsNullOrWhiteSpace(t));
    }
}

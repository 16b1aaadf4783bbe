using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

/// <summary>
/// Unity's part: loads the main scene, runs the player loop and passes typed input to it, one
/// command a line. See README for the commands.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 30f;

    public static void Main()
    {
        Host.RealTime = true;
        SceneManager.Register(0, "Main", Scene.Build);
        Host.Build(Scene.Build);
        Host.Run(1f);

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null) {
            Console.WriteLine("> " + line);
            if (!Execute(line.Trim())) break;
        }
    }

    /// <summary>Runs one command and then lets the app play on for a moment; false ends the run.</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0]) {
            case "quit":
                return false;
            case "show":
                Console.WriteLine(Host.Dump());
                return true;
            case "wait":
                Host.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return true;
            case "click":
                Host.Click(arg, words.Length > 2 ? int.Parse(words[2]) : 1);
                break;
            case "type":
                Host.Type(arg, string.Join(" ", words.Skip(2)));
                break;
            case "key":
                Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                break;
            case "swipe":
                TouchKit.Swipe(arg == "left" ? TKSwipeDirection.Left : TKSwipeDirection.Right);
                break;
            case "touch":
                Input.SetTouches(words.Skip(1).Select((p, i) => new Touch {
                    fingerId = i,
                    position = new Vector2(float.Parse(p.Split(',')[0], CultureInfo.InvariantCulture), float.Parse(p.Split(',')[1], CultureInfo.InvariantCulture))
                }).ToArray());
                break;
            case "drag":
                Host.Drag(arg, float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "network":
                UnityEngine.StandIn.Network.Online = arg != "off";
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                return true;
        }
        Host.Run(0.6f);
        return true;
    }
}

// The start: builds the scene, runs the engine's frames, and takes the page's messages, the clicks and the
// input devices from the lines on standard input (the README lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a scripted session: each input line becomes one action on the scene, and after every line
/// the watched values that changed are printed as "key: value".
/// </summary>
public static class Program
{
    public static void Main()
    {
        Run(Console.In, Console.Out);
    }

    /// <summary>
    /// The quit flag is checked before each line is read, so no line is read after Application.Quit
    /// fires; running out of input ends the run without printing quit.
    /// </summary>
    public static void Run(TextReader input, TextWriter output)
    {
        Scene scene = Scene.Build();
        bool quit = false;
        // Subscribed after Scene.Build, because Build resets the engine and Application.Reset
        // drops every quitting handler.
        Application.quitting += () => quit = true;
        Dictionary<string, string> shown = new Dictionary<string, string>();
        // One frame first lets each script's Start run, so the first Show prints the starting
        // texts; with shown empty it prints every key, except keys whose value is null.
        Engine.Frame();
        Show(scene, shown, output);
        string line;
        while (!quit && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            try
            {
                Do(scene, line);
            }
            catch (Exception e)
            {
                // Messages and engine callbacks are invoked by reflection, which wraps their
                // exceptions, so the inner message is printed when there is one; Show still runs
                // after a failed line.
                output.WriteLine("cannot read: " + line + " (" + (e.InnerException ?? e).Message + ")");
            }
            Show(scene, shown, output);
        }
        if (quit)
        {
            output.WriteLine("quit");
        }
    }

    /// <summary>
    /// A line with too few words throws IndexOutOfRangeException and a bad number throws
    /// FormatException; Run catches both.
    /// </summary>
    private static void Do(Scene scene, string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                Frames(Number(words[1]));
                break;
            case "click":
                scene.Get<Button>(words[1]).onClick.Invoke();
                break;
            // The key stays down across all the frames, so GetKeyDown is true only in the first of
            // them; "key Escape 0" still holds it for one frame.
            case "key":
                KeyCode key = Enum.Parse<KeyCode>(words[1]);
                Input.SetKey(key, true);
                Frames(Number(words[2]));
                Input.SetKey(key, false);
                break;
            // The axes keep these values for every frame of the drag and are zeroed afterwards, so
            // later frames see no movement.
            case "drag":
                Input.SetAxis("Mouse X", Number(words[1]));
                Input.SetAxis("Mouse Y", Number(words[2]));
                Input.SetMouseButton(0, true);
                Frames(Number(words[3]));
                Input.SetMouseButton(0, false);
                Input.SetAxis("Mouse X", 0);
                Input.SetAxis("Mouse Y", 0);
                break;
            case "scroll":
                Input.SetAxis("Mouse ScrollWheel", Number(words[1]));
                Frames(0);
                Input.SetAxis("Mouse ScrollWheel", 0);
                break;
            case "pinch":
                // Up to two distances, one frame each, with the touches at x 0 and x = distance:
                // "pinch 100 200" gives a gap of 100, then 200.
                foreach (string apart in words.Skip(1).Take(2))
                {
                    Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(0, 0) },
                        new Touch { phase = TouchPhase.Moved, position = new Vector2(Number(apart), 0) });
                    Engine.Frame();
                }
                Input.SetTouches();
                break;
            default:
                // The limit of 3 keeps the rest of the line as one argument: "A B c d" sends B to
                // object A with the string "c d". No frame runs after a message or a click.
                string[] message = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                scene.Objects[message[0]].SendMessage(message[1], message.Length > 2 ? message[2] : null);
                break;
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Runs the frames of that many seconds, at least one.
    /// </summary>
    private static void Frames(float seconds)
    {
        // Frame counts are rounded: 0.25 s at 60 frames a second gives 15 frames.
        for (int i = Math.Max(1, (int)Math.Round(seconds * Engine.FrameRate)); i > 0; i--)
        {
            Engine.Frame();
        }
    }

    private static void Show(Scene scene, Dictionary<string, string> shown, TextWriter output)
    {
        Vector3 camera = scene.Objects["Camera"].transform.position;
        // Camera coordinates at two decimals hide drift below 0.005; trail counts the copies
        // Instantiate made of Mask; grid counts what GL recorded in the last frame, since each
        // Frame clears that record first.
        Dictionary<string, string> now = new Dictionary<string, string>
        {
            ["web"] = scene.Get<TextMesh>("WebText").text,
            ["action"] = scene.Get<Text>("ActionText").text,
            ["position"] = scene.Get<Text>("PositionText").text,
            ["camera"] = string.Format(CultureInfo.InvariantCulture, "{0:F2} {1:F2} {2:F2}", camera.x, camera.y, camera.z),
            ["trail"] = Engine.Objects.Count(o => o.name == "Mask(Clone)").ToString(),
            ["play"] = scene.Get<Image>("Play").sprite.name,
            ["screen"] = scene.Get<Image>("Shrink").sprite.name,
            ["grid"] = GL.drawn.Count(p => p.mode == GL.QUADS) + " quads, " + GL.drawn.Count(p => p.mode == GL.LINES) + " lines",
        };
        foreach (KeyValuePair<string, string> value in now)
        {
            shown.TryGetValue(value.Key, out string old);
            if (old != value.Value)
            {
                output.WriteLine(value.Key + ": " + value.Value);
                shown[value.Key] = value.Value;
            }
        }
    }
}

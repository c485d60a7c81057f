using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets the example's scene after its first frame.
/// </summary>
public abstract class SceneTest
{
    protected readonly Scene scene = Scene.Build();

    protected SceneTest()
    {
        Engine.Frame();
    }

    protected Transform Folk => scene.Objects["Folk"].transform;

    protected Transform Camera => scene.Objects["Camera"].transform;

    protected string Action => scene.Get<Text>("ActionText").text;

    protected static int Trail => Engine.Objects.Count(o => o.name == "Mask(Clone)");

    protected void Send(string method, string value = null, string target = "FolkManager")
    {
        scene.Objects[target].SendMessage(method, value);
    }

    protected static void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds * Engine.FrameRate); i > 0; i--)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The text of the keys joined by '+', with the numbers in place.
    /// </summary>
    protected static string Say(string keys, params object[] numbers)
    {
        string text = string.Concat(keys.Split('+').Select(LanguageManager.Instance.SetText));
        return numbers.Length == 0 ? text : string.Format(text, numbers);
    }

    protected static void Near(float x, float y, float z, Vector3 actual)
    {
        Assert.Equal(x, actual.x, 0.02);
        Assert.Equal(y, actual.y, 0.02);
        Assert.Equal(z, actual.z, 0.02);
    }
}

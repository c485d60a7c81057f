/*
 * Checks rules the jobs depend on, each on a fresh scene. They cover directions relative to the
 * heading, language lookup for unknown languages and missing keys, the camera's lowest height, and
 * zoom by keys and by pinch.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on.
/// </summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void AfterAQuarterTurnDirectionsFollowTheNose()
    {
        // After a 90° clockwise turn the nose points along +x, so front adds x, left adds z, right
        // takes it back and back returns to the origin. A straight move of x 1 then goes to z -1,
        // to the right of the nose.
        Send("FolkRotate", "{\"clockwise\":1,\"degree\":90}");
        Wait(4.1f);
        string[] directions = { "front", "left", "right", "back", "up", "down" };
        float[][] expected = { new[] { 1f, 0, 0 }, new[] { 1f, 0, 1 }, new[] { 1f, 0, 0 }, new[] { 0f, 0, 0 }, new[] { 0f, 1, 0 }, new[] { 0f, 0, 0 } };
        for (int i = 0; i < directions.Length; i++)
        {
            Send("FolkAction", "{\"direction\":\"" + directions[i] + "\",\"distance\":1,\"speed\":1}");
            Wait(1.1f);
            Near(expected[i][0], expected[i][1], expected[i][2], Folk.position);
        }
        Send("FolkMove", "{\"x\":1,\"y\":0,\"z\":0,\"speed\":1}");
        Wait(1.1f);
        Near(0, 0, -1, Folk.position);
    }

    [Fact]
    public void UnknownLanguageChangesNothingAndMissingKeysAreEmpty()
    {
        // An unknown language code leaves the current text unchanged. A missing key yields an
        // empty string, and on a TextMeshPro that empty string overwrites the old text.
        string standby = Action;
        Send("LanguageState", "Fr", "LanguageManager");
        Assert.Equal(standby, Action);
        Assert.Equal("待机", LanguageManager.Instance.SetText("standby"));
        Assert.Equal("", LanguageManager.Instance.SetText("nokey"));
        TMPro.TextMeshPro text = scene.Objects["WebText"].AddComponent<TMPro.TextMeshPro>();
        text.text = "old";
        LanguageManager.Instance.SetText(text, "nokey");
        Assert.Equal("", text.text);
    }

    [Fact]
    public void CameraIsNotMovedBelowATenth()
    {
        // Holding the key lowers the camera to between 0.06 and 0.1. A position set below that is
        // raised to 0.1 within 0.5 s.
        Input.SetKey(KeyCode.Keypad2, true);
        Wait(5);
        Assert.InRange(Camera.position.y, 0.06f, 0.1f);
        Input.SetKey(KeyCode.Keypad2, false);
        Camera.position = new Vector3(0, -0.2f, -4);
        Wait(0.5f);
        Assert.Equal(0.1f, Camera.position.y, 0.001);
    }

    [Fact]
    public void KeysAndPinchZoomAlongTheGround()
    {
        // Keys move the camera along the ground at five units a second: 1 s of minus goes back
        // from -4 to -9, and 0.6 s of plus goes forward to -6. A pinch spreading from 100 to 300
        // pixels apart brings it 0.17 closer.
        Input.SetKey(KeyCode.Minus, true);
        Wait(1);
        Input.SetKey(KeyCode.Minus, false);
        Near(0, 2, -9, Camera.position);
        Input.SetKey(KeyCode.KeypadPlus, true);
        Wait(0.6f);
        Input.SetKey(KeyCode.KeypadPlus, false);
        Near(0, 2, -6, Camera.position);
        foreach (float apart in new[] { 100f, 300f })
        {
            Input.SetTouches(new Touch { phase = TouchPhase.Moved }, new Touch { phase = TouchPhase.Moved, position = new Vector2(apart, 0) });
            Wait(1f / Engine.FrameRate);
        }
        Near(0, 2, -5.83f, Camera.position);
    }
}

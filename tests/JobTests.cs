/*
 * Runs the example scene through the SceneTest helpers, one fresh scene per test, built and
 * advanced one frame. Each test sends a message to a scene object (FolkManager unless named),
 * steps whole frames with Wait, then checks one of several things: the aircraft transform, the
 * action text built by Say, the trail count, the camera, the UI icons or the recorded GL
 * primitives. The two Program.Run tests instead feed a script through a StringReader and inspect
 * the lines written to the StringWriter.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each thing the program does, sent as the page, the UI or the devices send it.
/// </summary>
public class JobTests : SceneTest
{
    [Fact]
    public void TakeoffRisesLevelToOneLeavingATrailThenHovers()
    {
        // Starting at a 30° yaw checks that takeoff turns the nose back to 0. At 0.5 s that yaw is
        // asserted together with a height of 0.5 and more than 20 trail clones alive.
        Folk.eulerAngles = new Vector3(0, 30, 0);
        Send("FolkTakeoff");
        Assert.Equal(Say("takeoff"), Action);
        Wait(0.5f);
        Assert.Equal(0.5f, Folk.position.y, 0.03);
        Assert.Equal(0, Folk.eulerAngles.y, 0.01);
        Assert.True(Trail > 20);
        // By 1.1 s the climb has ended at height 1 and every trail clone is gone, yet the action
        // text still reads takeoff. It reads hovering only by 2.6 s.
        Wait(0.6f);
        Near(0, 1, 0, Folk.position);
        Assert.Equal(0, Trail);
        Assert.Equal(Say("takeoff"), Action);
        Wait(1.5f);
        Assert.Equal(Say("hovering"), Action);
    }

    [Fact]
    public void LandDescendsAtHalfAUnitASecond()
    {
        Send("FolkTakeoff");
        Wait(3);
        // Landing from height 1 passes 0.5 at 1 s, which is half a unit a second. It reaches
        // exactly 0 by 2.1 s, when the text falls back to standby.
        Send("FolkLand");
        Assert.Equal(Say("land"), Action);
        Wait(1);
        Assert.Equal(0.5f, Folk.position.y, 0.03);
        Wait(1.1f);
        Assert.Equal(0, Folk.position.y);
        Assert.Equal(Say("standby"), Action);
    }

    [Fact]
    public void FlyFrontTheDistanceAtTheSpeed()
    {
        Send("FolkTakeoff");
        Wait(3);
        // Distance and speed arrive in metres and are shown in centimetres, so 1 and 0.5 format as
        // 100 and 50. Covering one unit at 0.5 a second puts the aircraft halfway after 1 s.
        Send("FolkAction", "{\"direction\":\"front\",\"distance\":1,\"speed\":0.5}");
        Assert.Equal(Say("flyfoward", 100, 50), Action);
        Wait(1);
        Near(0, 1, 0.5f, Folk.position);
        Wait(1.1f);
        Near(0, 1, 1, Folk.position);
    }

    [Fact]
    public void StraightFlightTakesZAsHeight()
    {
        // The JSON y is forward (world z) and z is height, so the target is world (1, 0.5, 1). The
        // path is 1.5 units long, so at speed 1 the midpoint (0.5, 0.25, 0.5) comes at 0.75 s.
        Send("FolkMove", "{\"x\":1,\"y\":1,\"z\":0.5,\"speed\":1}");
        Assert.Equal(Say("flystraight", 100, 100, 50, 100), Action);
        Wait(0.75f);
        Near(0.5f, 0.25f, 0.5f, Folk.position);
        Wait(0.8f);
        Near(1, 0.5f, 1, Folk.position);
    }

    [Fact]
    public void TurnChangesTheYawByTheSignedDegree()
    {
        // A 90° turn is at 45° after 2 s, so it turns 22.5° a second. A clockwise value of -1
        // picks the counterclockwise text and turns the yaw back by its degrees.
        Send("FolkRotate", "{\"clockwise\":1,\"degree\":90}");
        Assert.Equal(Say("clockwise+rotate", 90), Action);
        Wait(2);
        Assert.Equal(45, Folk.eulerAngles.y, 0.5);
        Wait(2.1f);
        Assert.Equal(90, Folk.eulerAngles.y, 0.01);
        Send("FolkRotate", "{\"clockwise\":-1,\"degree\":45}");
        Assert.Equal(Say("counterclockwise+rotate", 45), Action);
        Wait(2.1f);
        Assert.Equal(45, Folk.eulerAngles.y, 0.01);
    }

    [Fact]
    public void HoverStaysBusyForTheTime()
    {
        // The takeoff sent during a 2 s hover must wait: the aircraft is still on the ground at
        // 1.9 s and rising by 2.2 s.
        Send("FolkHover", "2");
        Assert.Equal(Say("hover", 2), Action);
        Send("FolkTakeoff");
        Wait(1.9f);
        Assert.Equal(0, Folk.position.y);
        Wait(0.3f);
        Assert.True(Folk.position.y > 0);
    }

    [Fact]
    public void CircleLapsAroundTheCentreAheadAndComesBack()
    {
        // The centre marker is hidden before the lap, shown during it and hidden after. It sits
        // one unit ahead, a radius of 1 shown as 100. Half the lap takes 8 s and reaches z 2
        // facing 180°; the full lap ends at the origin facing 0.
        GameObject centre = scene.Objects["CenterPoint"];
        Assert.False(centre.activeSelf);
        Send("FolkAround", "1");
        Assert.Equal(Say("surroundingflight", 100), Action);
        Assert.True(centre.activeSelf);
        Near(0, 0, 1, centre.transform.position);
        Wait(8);
        Near(0, 0, 2, Folk.position);
        Assert.Equal(180, Folk.eulerAngles.y, 0.5);
        Wait(8.2f);
        Near(0, 0, 0, Folk.position);
        Assert.Equal(0, Folk.eulerAngles.y, 0.01);
        Assert.False(centre.activeSelf);
    }

    [Fact]
    public void FlipTurnsOnceRestoresThePoseAndStaysBusy()
    {
        // At 0.25 s the nose points backwards, and by 0.55 s the pose is restored. A takeoff sent
        // at that point stays grounded for a further 1.9 s, so the flip keeps the queue busy after
        // the turn itself ends.
        Send("FolkFlip", "front");
        Assert.Equal(Say("flipforward"), Action);
        Wait(0.25f);
        Assert.Equal(-1, (Folk.rotation * Vector3.forward).z, 0.05);
        Wait(0.3f);
        Near(0, 0, 1, Folk.rotation * Vector3.forward);
        Send("FolkTakeoff");
        Wait(1.9f);
        Assert.Equal(0, Folk.position.y);
        Wait(0.2f);
        Assert.True(Folk.position.y > 0);
    }

    [Fact]
    public void BounceSwingsUpAndDownAndEndsAtItsStart()
    {
        // A bounce of 3 is at height 0.45 after 0.45 s. The loop samples every frame to find the
        // lowest point, expected at -0.5, and 1.5 s later the aircraft is back at exactly 0.
        Send("FolkBounce", "3");
        Assert.Equal(Say("bouncemode", 3), Action);
        Wait(0.45f);
        Assert.Equal(0.45f, Folk.position.y, 0.03);
        float lowest = 0;
        for (int frame = 0; frame < 90; frame++)
        {
            Wait(1f / Engine.FrameRate);
            lowest = System.Math.Min(lowest, Folk.position.y);
        }
        Assert.Equal(-0.5f, lowest, 0.03);
        Wait(1.5f);
        Assert.Equal(0, Folk.position.y);
        // A second bounce of 1.5, started from height 0, is expected at -0.23 after 1.75 s.
        Send("FolkBounce", "1.5");
        Wait(1.75f);
        Assert.Equal(-0.23f, Folk.position.y, 0.03);
    }

    [Fact]
    public void CurveFliesHalfAnEllipseToTheOffset()
    {
        // Offsets use the same JSON axes as straight flight, so (-1, -1, 0) ends at world (-1, 0,
        // -1) after about 8 s. At 4 s the aircraft is at (-0.25, 0, -0.75) rather than on the
        // straight-line midpoint.
        Send("FolkEllipse", "{\"clockwise\":1,\"x\":-1,\"y\":-1,\"z\":0,\"speed\":1}");
        Assert.Equal(Say("clockwise+curveflying", -100, -100, 0, 100), Action);
        Wait(4);
        Near(-0.25f, 0, -0.75f, Folk.position);
        Wait(4.1f);
        Near(-1, 0, -1, Folk.position);
    }

    [Fact]
    public void CommandsSentWhileOneRunsWaitAndRunInOrder()
    {
        // Three one-unit moves at speed 1 run one after another. At 0.5 s the climb is halfway; at
        // 1.5 s it is done and the forward leg is midway; at 2.5 s forward is done and the right
        // leg is midway; by 3.1 s all end at (1, 1, 1).
        Send("FolkAction", "{\"direction\":\"up\",\"distance\":1,\"speed\":1}");
        Send("FolkAction", "{\"direction\":\"front\",\"distance\":1,\"speed\":1}");
        Send("FolkAction", "{\"direction\":\"right\",\"distance\":1,\"speed\":1}");
        Wait(0.5f);
        Near(0, 0.5f, 0, Folk.position);
        Wait(1);
        Assert.Equal(1, Folk.position.y);
        Assert.InRange(Folk.position.z, 0.3f, 0.7f);
        Wait(1);
        Assert.Equal(1, Folk.position.z);
        Assert.InRange(Folk.position.x, 0.3f, 0.7f);
        Wait(0.6f);
        Near(1, 1, 1, Folk.position);
    }

    [Fact]
    public void CommandThatDoesNotParseShowsTheError()
    {
        foreach (string method in new[] { "FolkAction", "FolkMove", "FolkRotate", "FolkEllipse", "FolkAround" })
        {
            // Clearing the text first means each malformed payload must write the error itself.
            // The takeoff afterwards shows that a failed parse leaves the queue able to run the
            // next command.
            scene.Get<Text>("ActionText").text = "";
            Send(method, "{front");
            Assert.Equal(Say("STRING_CMD_ERROR"), Action);
        }
        Send("FolkTakeoff");
        Wait(0.5f);
        Assert.True(Folk.position.y > 0.4f);
    }

    [Fact]
    public void StopDropsTheQueueAndLands()
    {
        Send("FolkTakeoff");
        Send("FolkAction", "{\"direction\":\"front\",\"distance\":1,\"speed\":1}");
        Wait(0.5f);
        // Stop arrives mid-takeoff at a height of about 0.5, so landing takes about 1 s. The
        // queued forward move never runs, leaving the aircraft at the origin 4 s later.
        Send("PlatformStop", null, "Expander");
        Assert.Equal(Say("land"), Action);
        Wait(1.1f);
        Assert.Equal(Say("standby"), Action);
        Wait(4);
        Near(0, 0, 0, Folk.position);
    }

    [Fact]
    public void QuitByMessageOrEscapeEndsTheProgram()
    {
        // Both a quit message and a 0.1 s Escape press must end the run with the line quit. The
        // takeoff line after them must add no output line starting with web:.
        foreach (string quit in new[] { "FolkManager PlatformQuit", "key Escape 0.1" })
        {
            StringWriter output = new StringWriter();
            Program.Run(new StringReader(quit + "\nFolkManager FolkTakeoff\n"), output);
            string[] lines = output.ToString().TrimEnd().Split('\n');
            Assert.Equal("quit", lines.Last().Trim());
            Assert.DoesNotContain(lines, l => l.StartsWith("web:"));
        }
    }

    [Fact]
    public void PositionReadoutShowsXZYInCentimetres()
    {
        // The target is world (1, 0.25, 0.5). The readout lists x, forward and height in
        // centimetres, each right-aligned in five characters, and must already differ from the
        // zeros after 0.1 s.
        Send("FolkMove", "{\"x\":1,\"y\":0.5,\"z\":0.25,\"speed\":1}");
        Wait(0.1f);
        Assert.NotEqual(Say("aircraftposition") + ":    0    0    0", scene.Get<Text>("PositionText").text);
        Wait(1.2f);
        Assert.Equal(Say("aircraftposition") + ":  100   50   25", scene.Get<Text>("PositionText").text);
    }

    [Fact]
    public void LanguageSwitchShowsTheLastActionAgain()
    {
        Send("FolkHover", "2");
        // Switching language rewrites the current action text at once. The position label has
        // changed by the check 0.1 s later.
        Send("LanguageState", "Eng", "LanguageManager");
        Assert.Equal("Hover 2 s", Action);
        Wait(0.1f);
        Assert.StartsWith("Position:", scene.Get<Text>("PositionText").text);
        Send("LanguageState", "TChn", "LanguageManager");
        Assert.Equal("懸停2秒", Action);
        Send("LanguageState", "Chn", "LanguageManager");
        Assert.Equal("悬停2秒", Action);
        // SetText on a TextMeshPro fills it with the key's text in the language now set.
        TMPro.TextMeshPro text = scene.Objects["WebText"].AddComponent<TMPro.TextMeshPro>();
        LanguageManager.Instance.SetText(text, "standby");
        Assert.Equal("待机", text.text);
    }

    [Fact]
    public void DemoButtonsRunTheirSequences()
    {
        // ActionUp's sequence ends within 13 s at (0, 0, 1), yawed 45°, with a curve as its last
        // action. ActionDown's sequence is at about 2.95 up after 22 s, showing a 200 cm climb at
        // 10 cm/s, and is on the ground in standby 7 s later.
        scene.Get<Button>("ActionUp").onClick.Invoke();
        Wait(13);
        Near(0, 0, 1, Folk.position);
        Assert.Equal(45, Folk.eulerAngles.y, 0.01);
        Assert.Equal(Say("clockwise+curveflying", -100, -100, 0, 100), Action);
        scene.Get<Button>("ActionDown").onClick.Invoke();
        Wait(22);
        Near(0, 2.95f, 0, Folk.position);
        Assert.Equal(Say("flyup", 200, 10), Action);
        Wait(7);
        Near(0, 0, 0, Folk.position);
        Assert.Equal(Say("standby"), Action);
    }

    [Fact]
    public void CameraPansOrbitsAndZoomsLookingAtTheAircraft()
    {
        // The up arrow raises the camera from its start height of 2. Then, from (0, 2, -4), a
        // horizontal drag orbits a quarter turn to (4, 2, 0), keeping the distance of 4 from the
        // aircraft.
        Input.SetKey(KeyCode.UpArrow, true);
        Wait(0.5f);
        Input.SetKey(KeyCode.UpArrow, false);
        Assert.True(Camera.position.y > 2.5f);
        Camera.position = new Vector3(0, 2, -4);
        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse X", 1);
        Wait(0.25f);
        Input.SetMouseButton(0, false);
        Near(4, 2, 0, Camera.position);
        // One frame of scroll 0.1 moves the camera 0.75 closer, from 4 to 3.25 away.
        Input.SetAxis("Mouse ScrollWheel", 0.1f);
        Wait(1f / Engine.FrameRate);
        Near(3.25f, 2, 0, Camera.position);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Input.SetAxis("Mouse X", 0);
        // A vertical drag orbits upwards at the same distance: (3.25, 2, 0) and (2.47, 2.91, 0)
        // are both about 3.82 from the origin. The last check confirms the camera still faces the
        // aircraft.
        Input.SetAxis("Mouse Y", 0.2f);
        Input.SetMouseButton(0, true);
        Wait(0.25f);
        Input.SetMouseButton(0, false);
        Near(2.47f, 2.91f, 0, Camera.position);
        Vector3 toFolk = Folk.position - Camera.position;
        Near(toFolk.x / toFolk.magnitude, toFolk.y / toFolk.magnitude, toFolk.z / toFolk.magnitude, Camera.rotation * Vector3.forward);
    }

    [Fact]
    public void GridDrawsAFloorQuadAndTwentyOneLinesEachWay()
    {
        // The floor quad spans -10 to 10 with alpha 0.1. The 42 lines are 21 each way, and exactly
        // two red lines start at (0, 0, -10) and (-10, 0, 0), the axes through the origin.
        GL.Primitive[] quads = GL.drawn.Where(p => p.mode == GL.QUADS).ToArray();
        GL.Primitive[] lines = GL.drawn.Where(p => p.mode == GL.LINES).ToArray();
        Assert.Single(quads);
        Assert.Equal(0.1f, quads[0].color.a);
        Near(-10, 0, -10, quads[0].vertices[0]);
        Near(10, 0, 10, quads[0].vertices[2]);
        Assert.Equal(42, lines.Length);
        GL.Primitive[] red = lines.Where(p => p.color.r == 1).ToArray();
        Assert.Equal(2, red.Length);
        Near(0, 0, -10, red[0].vertices[0]);
        Near(-10, 0, 0, red[1].vertices[0]);
    }

    [Fact]
    public void PlatformPanelHidesAndSetsTheIcons()
    {
        // The platform panel starts hidden. Each icon shows the action on offer, so playing shows
        // pause and full screen shows shrink, whether set by the screen state or by the 0 and 1
        // flag.
        Assert.False(scene.Objects["Expander"].activeSelf);
        Image play = scene.Get<Image>("Play");
        Image shrink = scene.Get<Image>("Shrink");
        Send("PlatformUpdatePlayState", "play", "Expander");
        Assert.Equal("PauseImg", play.sprite.name);
        Send("PlatformUpdatePlayState", "stop", "Expander");
        Assert.Equal("PlayImg", play.sprite.name);
        Send("PlatformUpdateScreenState", "nonfull", "Expander");
        Assert.Equal("MagnifyImg", shrink.sprite.name);
        Send("PlatformUpdateScreenState", "full", "Expander");
        Assert.Equal("ShrinkImg", shrink.sprite.name);
        Send("PlatformSetFullScreen", "0", "Expander");
        Assert.Equal("MagnifyImg", shrink.sprite.name);
        Send("PlatformSetFullScreen", "1", "Expander");
        Assert.Equal("ShrinkImg", shrink.sprite.name);
    }

    [Fact]
    public void ExamplePrintsWhatChangesAfterEachLine()
    {
        // Positions in the output list x, forward and height, so takeoff gives 0 0 100 and the
        // forward move 0 100 100. Only one camera line differs from the start, the one after the
        // up-arrow press.
        StringWriter output = new StringWriter();
        Program.Run(new StringReader(string.Join("\n", "FolkManager FolkTakeoff", "wait 3", "# a comment",
            "FolkManager FolkAction {\"direction\":\"front\",\"distance\":1,\"speed\":0.5}", "wait 3", "key UpArrow 0.5",
            "LanguageManager LanguageState Eng", "Expander PlatformUpdatePlayState play", "wait x", "FolkManager PlatformQuit")), output);
        string[] lines = output.ToString().Split('\n').Select(l => l.TrimEnd()).ToArray();
        Assert.Contains("grid: 1 quads, 42 lines", lines);
        Assert.Contains("position: 飞机位置:    0    0  100", lines);
        Assert.Contains("position: 飞机位置:    0  100  100", lines);
        Assert.Single(lines, l => l.StartsWith("camera:") && l != "camera: 0.00 2.00 -4.00");
        Assert.Contains("action: Fly forward 100 cm at 50 cm/s", lines);
        Assert.Contains("play: PauseImg", lines);
        // An unreadable wait line is reported. Quit is the second-to-last element because the
        // output ends with a newline, which leaves an empty last element after the split.
        Assert.Contains(lines, l => l.StartsWith("cannot read: wait x"));
        Assert.Equal("quit", lines[lines.Length - 2]);
    }
}

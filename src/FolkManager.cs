/*
 * Drives the Folk object from text commands. Each public entry point takes a string, either JSON
 * for Action, Move, Rotate and Ellipse or a plain number for hover, bounce and orbit, parses it
 * into a FolkMotion struct or a float, and starts a coroutine. Every coroutine first waits for the
 * shared busy flag to clear and then claims it, so only one motion runs at a time while later
 * commands wait their turn. While it moves the object, a coroutine drops a copy of the Mask prefab
 * at the object's position each frame as a trail, and it destroys the list's markers when the
 * motion finishes. Status labels go through SetLanguageText, which formats a localized template
 * and formats it again when LanguageManager raises a language change.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Json 结构解析
/// </summary>
[Serializable]
public class FolkMotion
{
    /// <summary>
    /// 单个动作
    /// </summary>
    public struct Action
    {
        /// <summary>
        /// front back left right up down
        /// </summary>
        public string direction;
        /// <summary>
        /// distance is in world units and speed in units per second, so FolkAction runs for
        /// distance / speed seconds; labels show both multiplied by 100.
        /// </summary>
        public float distance;
        public float speed;
    }

    /// <summary>
    /// 椭圆
    /// </summary>
    public struct Ellipse
    {
        /// <summary>
        /// 1 顺时针 -1 逆时针
        /// </summary>
        public int clockwise;
        /// <summary>
        /// x and y give the end point's horizontal offset relative to the object's heading (x to
        /// its right, y ahead) and z gives the height change, as FolkEllipse computes them.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float speed;
    }

    /// <summary>
    /// 直线
    /// </summary>
    public struct Move
    {
        /// <summary>
        /// Same offset convention as Ellipse: x is to the right of the heading, y is ahead and z is
        /// straight up; speed is in units per second along the straight line.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float speed;
    }

    /// <summary>
    /// 旋转
    /// </summary>
    public struct Rotate
    {
        /// <summary>
        /// 1 顺时针 -1 逆时针
        /// </summary>
        public int clockwise;
        /// <summary>
        /// FolkRotate takes its duration from degree / rotateSpeed, so 45 degrees takes 2 s.
        /// </summary>
        public float degree;
    }

}

/// <summary>
/// Singleton component set in Awake; its public Folk* methods are the command entry points, and
/// StopTask aborts every command and lands.
/// </summary>
public class FolkManager : MonoBehaviour
{
    /// <summary>
    /// The transform that every motion coroutine moves and rotates.
    /// </summary>
    public GameObject Folk;

    public Button ActionUpButton;
    public Button ActionDownButton;

    /// <summary>
    /// Marks the orbit center; it is shown only while FolkAround runs.
    /// </summary>
    public GameObject CenterPoint;

    /// <summary>
    /// 22.5 degrees per second, one full turn every 16 s; used by FolkRotate, by the orbit in
    /// FolkAround and as the base rate of FolkEllipse.
    /// </summary>
    private const float rotateSpeed = 360f / 16f;
    /// <summary>
    /// 720 degrees per second; FolkFlip spins for 0.5 s, which is about one full turn before its
    /// angles are reset.
    /// </summary>
    private const float flipSpeed = 360f * 2;

    /// <summary>
    /// Shows the raw command string, or a short command name, as it arrives at a public entry
    /// point, before any parsing.
    /// </summary>
    public TextMesh WebText;

    /// <summary>
    /// 这个变量作为标记当前 代码是否在执行动作，用户输入信号指令时需要判断当前是否空闲
    /// </summary>
    private bool busy = false;

    /// <summary>
    /// Prefab cloned once per animated frame as a trail marker; MaskList holds the clones until the
    /// motion destroys them.
    /// </summary>
    public GameObject Mask;
    private List<GameObject> MaskList = new List<GameObject>();

    /// <summary>
    /// PositionText is rewritten every frame by Update; ActionText shows the label of the current
    /// command.
    /// </summary>
    public Text PositionText;
    public Text ActionText;

    private const string STRING_CMD_ERROR = "命令错误！";

    /// <summary>
    /// Assigned in Awake, so it stays null until a FolkManager has awoken, and a later instance
    /// replaces an earlier one.
    /// </summary>
    private static FolkManager instance;
    public static FolkManager Instance { get => instance; }

    private void Start()
    {
        // Logs the last write time of the assembly file that this class is loaded from.
        Debug.Log(File.GetLastWriteTime(GetType().Assembly.Location));

        // Captured by both button handlers and reused for each command they serialize.
        string json = null;

        // 隐藏旋转中心
        CenterPoint.SetActive(false);

        SetLanguageText(1, ActionText, 0, "standby", 0f, 0f, 0f, 0f);

        // Demo sequence: four commands are serialized to JSON and passed through the same string
        // entry points, each starting a coroutine that waits for busy before it moves.
        ActionUpButton.onClick.AddListener(() =>
        {
            FolkMotion.Action action = new FolkMotion.Action
            {
                direction = "front",
                distance = 1f,
                speed = 1f,
            };

            json = JsonConvert.SerializeObject(action);
            FolkAction(json);

            FolkMotion.Rotate rotate = new FolkMotion.Rotate
            {
                clockwise = 1,
                degree = 45f
            };

            json = JsonConvert.SerializeObject(rotate);
            FolkRotate(json);

            FolkMotion.Move move = new FolkMotion.Move
            {
                x = 1,
                y = 1,
                z = 0,
                speed = 1
            };

            json = JsonConvert.SerializeObject(move);
            FolkMove(json);

            FolkMotion.Ellipse ellipse = new FolkMotion.Ellipse
            {
                clockwise = 1,
                x = -1,
                y = -1,
                z = 0,
                speed = 1
            };

            json = JsonConvert.SerializeObject(ellipse);
            FolkEllipse(json);
        });

        // Takeoff, then a 2-unit climb at 0.1 units/s (20 s), then landing, all started the same
        // way; FolkTakeoff and FolkLand do not read their argument.
        ActionDownButton.onClick.AddListener(() =>
        {
            FolkTakeoff(null);

            FolkMotion.Action action = new FolkMotion.Action
            {
                direction = "up",
                distance = 2f,
                speed = 0.1f,
            };

            json = JsonConvert.SerializeObject(action);
            FolkAction(json);

            FolkLand(null);
        });
    }

    #region Action 动作指令的实现

    public void FolkAction(string json)
    {
        // The raw string is echoed before parsing so that it is visible even when parsing fails;
        // any exception from deserializing or starting the coroutine shows the command-error label
        // instead of propagating.
        WebText.text = json;
        try
        {
            FolkMotion.Action action = JsonConvert.DeserializeObject<FolkMotion.Action>(json);
            StartCoroutine(FolkAction(action));
        }
        catch
        {
            SetLanguageText(1, ActionText, 0, "STRING_CMD_ERROR", 0, 0f, 0f, 0f);
        }
    }

    /// <summary>
    /// 飞机的动作
    /// </summary>
    /// <param name="action">某个动作</param>
    private IEnumerator FolkAction(FolkMotion.Action action)
    {
        // The busy check here and the assignment below have no yield between them, so on Unity's
        // single main thread only one waiting coroutine can claim the flag once it clears.
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        busy = true;
        UpdateBusy(busy);
        // Uses real time rather than scaled time, so Time.timeScale does not change how long the
        // move takes.
        float tStart = Time.realtimeSinceStartup;
        // Example: distance 1 at speed 1 gives costTime 1 s.
        float costTime = action.distance / action.speed;
        Vector3 start = Folk.transform.position;
        Vector3 goal = Folk.transform.position;

        // Heading in radians. (sin, cos) is the forward direction on the XZ plane for this yaw,
        // scaled by distance. At yaw 90 degrees forward is +X, so "front" adds (distance, 0, 0),
        // "left" adds (0, 0, distance) and "right" adds (0, 0, -distance).
        float angle = Mathf.Deg2Rad * Folk.transform.eulerAngles.y;
        float sin = action.distance * Mathf.Sin(angle);
        float cos = action.distance * Mathf.Cos(angle);

        switch (action.direction)
        {
            case "front":
                goal += new Vector3(sin, 0, cos);
                SetLanguageText(1, ActionText, 0, "flyfoward", action.distance * 100, action.speed * 100, 0f, 0f);
                break;

            case "back":
                goal += new Vector3(-sin, 0, -cos);
                SetLanguageText(1, ActionText, 0, "flyback", action.distance * 100, action.speed * 100, 0f, 0f);
                break;

            case "left":
                goal += new Vector3(-cos, 0, sin);
                SetLanguageText(1, ActionText, 0, "flytoleft", action.distance * 100, action.speed * 100, 0f, 0f);


                break;
            case "right":
                goal += new Vector3(cos, 0, -sin);
                SetLanguageText(1, ActionText, 0, "flytoright", action.distance * 100, action.speed * 100, 0f, 0f);

                break;
            case "up":
                goal += new Vector3(0, action.distance, 0);
                SetLanguageText(1, ActionText, 0, "flyup", action.distance * 100, action.speed * 100, 0f, 0f);

                break;
            case "down":
                goal -= new Vector3(0, action.distance, 0);
                SetLanguageText(1, ActionText, 0, "flydown", action.distance * 100, action.speed * 100, 0f, 0f);

                break;
            // An unknown direction leaves goal equal to start and keeps the old label, so the
            // object stays in place for distance / speed seconds.
            default:
                break;
        }

        while (Time.realtimeSinceStartup <= tStart + costTime)
        {

            float lerp = (Time.realtimeSinceStartup - tStart) / costTime;
            Folk.transform.position = Vector3.Lerp(start, goal, lerp);

            // One trail marker per frame, parented under this manager.
            GameObject g = Instantiate(Mask, transform);
            g.transform.position = Folk.transform.position;
            MaskList.Add(g);

            yield return null;
        }

        foreach (GameObject g in MaskList)
        {
            Destroy(g);
        }

        // Snap to goal, because the last frame's lerp fraction is usually a little below 1.
        Folk.transform.position = goal;
        busy = false;
        UpdateBusy(busy);
    }

    public void FolkMove(string json)
    {
        WebText.text = json;
        try
        {
            FolkMotion.Move move = JsonConvert.DeserializeObject<FolkMotion.Move>(json);
            StartCoroutine(FolkMove(move));
        }
        catch
        {
            SetLanguageText(1, ActionText, 0, "STRING_CMD_ERROR", 0, 0f, 0f, 0f);
        }
    }

    private IEnumerator FolkMove(FolkMotion.Move move)
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        SetLanguageText(1, ActionText, 0, "flystraight", move.x * 100, move.y * 100, move.z * 100, move.speed*100);

        busy = true;
        UpdateBusy(busy);
        float tStart = Time.realtimeSinceStartup;

        Vector3 start = Folk.transform.position;

        // Rotates the (x, y) offset by the heading. At yaw 0 the goal is start + (x, z, y); at yaw
        // 90 degrees the offset (1, 1, 0) becomes (1, 0, -1) in world space.
        float angle = Mathf.Deg2Rad * Folk.transform.eulerAngles.y;
        float x = move.x * Mathf.Cos(angle) + move.y * Mathf.Sin(angle);
        float y = -move.x * Mathf.Sin(angle) + move.y * Mathf.Cos(angle);
        Vector3 goal = Folk.transform.position + new Vector3(x, move.z, y);

        // Duration comes from the straight-line distance; for example, (1, 1, 0) at speed 1 takes
        // about 1.41 s.
        float costTime = Vector3.Distance(start, goal) / move.speed;

        while (Time.realtimeSinceStartup <= tStart + costTime)
        {
            float lerp = (Time.realtimeSinceStartup - tStart) / costTime;
            Folk.transform.position = Vector3.Lerp(start, goal, lerp);

            GameObject gameobject = Instantiate(Mask, transform);
            gameobject.transform.position = Folk.transform.position;
            MaskList.Add(gameobject);

            yield return new WaitForEndOfFrame();
        }

        foreach (GameObject g in MaskList)
        {
            Destroy(g);
        }

        // Snap to the exact goal after the time-based lerp.
        Folk.transform.position = goal;
        busy = false;
        UpdateBusy(busy);
    }

    public void FolkRotate(string json)
    {
        WebText.text = json;

        try
        {
            FolkMotion.Rotate rotate = JsonConvert.DeserializeObject<FolkMotion.Rotate>(json);
            StartCoroutine(FolkRotate(rotate));
        }
        catch
        {
            SetLanguageText(1, ActionText, 0, "STRING_CMD_ERROR", 0, 0f, 0f, 0f);
        }

    }

    /// <summary>
    /// 飞机的动作
    /// </summary>
    /// <param name="rotate">某个动作</param>
    private IEnumerator FolkRotate(FolkMotion.Rotate rotate)
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        // Mode 0 puts the localized direction word before the label.
        SetLanguageText(0, ActionText, rotate.clockwise, "rotate", rotate.degree, 0, 0, 0);

        busy = true;
        UpdateBusy(busy);
        float tStart = Time.realtimeSinceStartup;
        // The starting angles are kept so that the end rotation can be set exactly, which removes
        // the error that builds up over per-frame steps.
        Vector3 start = Folk.transform.eulerAngles;

        // For example, 45 degrees takes 45 / 22.5 = 2 s.
        float costTime = rotate.degree / rotateSpeed;

        float last = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup <= tStart + costTime)
        {
            float now = Time.realtimeSinceStartup;

            // Each step is the speed times the real time since the previous frame; clockwise (1 or
            // -1) sets the direction of the turn.
            Folk.transform.Rotate(Vector3.up, rotateSpeed * (now - last) * rotate.clockwise);
            last = now;

            yield return null;
        }

        Folk.transform.eulerAngles = start + new Vector3(0, rotate.degree * rotate.clockwise);
        busy = false;
        UpdateBusy(busy);
    }

    public void FolkTakeoff(string json)
    {
        WebText.text = "Takeoff";
        StartCoroutine(FolkTakeoff());
    }

    public IEnumerator FolkTakeoff()
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        SetLanguageText(1, ActionText, 0, "takeoff", 0, 0, 0, 0);
        busy = true;
        UpdateBusy(busy);
        float tStart = Time.realtimeSinceStartup;

        // Takeoff resets the rotation and lifts from the world origin to (0, 1, 0) over 1 s,
        // wherever the object was before.
        Folk.transform.rotation = Quaternion.identity;

        Vector3 start = Vector3.zero;
        start.y = 0;
        Vector3 goal = start + new Vector3(0, 1, 0);

        while (Time.realtimeSinceStartup <= tStart + 1)
        {
            // The lerp fraction is the elapsed seconds themselves, because the climb lasts exactly
            // 1 s.
            Folk.transform.position = Vector3.Lerp(
                start, goal, Time.realtimeSinceStartup - tStart);

            GameObject gameobject = Instantiate(Mask, transform);
            gameobject.transform.position = Folk.transform.position;
            MaskList.Add(gameobject);

            yield return new WaitForEndOfFrame();
        }

        foreach (GameObject g in MaskList)
        {
            Destroy(g);
        }

        Folk.transform.position = goal;

        // Holds busy for 1.5 s at height before showing the hovering label and letting the next
        // command start.
        yield return new WaitForSeconds(1.5f);

        SetLanguageText(1, ActionText, 0, "hovering", 0, 0, 0, 0);

        busy = false;
        UpdateBusy(busy);
    }

    public void FolkLand(string json)
    {
        WebText.text = "Land";
        StartCoroutine(FolkLand());
    }

    /// <summary>
    /// 降落
    /// </summary>
    private IEnumerator FolkLand()
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        SetLanguageText(1, ActionText, 0, "land", 0, 0, 0, 0);
        busy = true;
        UpdateBusy(busy);
        float tStart = Time.realtimeSinceStartup;

        float last = tStart;

        // Descends to y = 0 at 0.5 units/s while keeping x and z; from height 1 this takes 2 s.
        Vector3 start = Folk.transform.position;
        Vector3 goal = start;
        goal.y = 0;

        float speed = 0.5f;
        float costTime = start.y / speed;

        while (Time.realtimeSinceStartup <= tStart + costTime)
        {
            // Moves by the speed times the real time since the last frame; the snap to goal after
            // the loop corrects any overshoot or shortfall.
            Folk.transform.Translate(Vector3.down * speed * (Time.realtimeSinceStartup - last));
            last = Time.realtimeSinceStartup;

            GameObject gameobject = Instantiate(Mask, transform);
            gameobject.transform.position = Folk.transform.position;
            MaskList.Add(gameobject);

            yield return new WaitForEndOfFrame();
        }

        foreach (GameObject g in MaskList)
        {
            Destroy(g);
        }

        Folk.transform.position = goal;

        // busy is cleared before the standby label is shown; StopTask also ends its work here
        // after aborting.
        busy = false;

        SetLanguageText(1, ActionText, 0, "standby", 0, 0, 0, 0);

        UpdateBusy(busy);

    }

    public void FolkHover(string hoverTime)
    {
        WebText.text = "Hover " + hoverTime + "s";
        // hoverTime is a number of seconds parsed from the string.
        StartCoroutine(FolkHover(float.Parse(hoverTime)));
    }

    private IEnumerator FolkHover(float hoverTime)
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        SetLanguageText(1, ActionText, 0, "hover", hoverTime, 0, 0, 0);

        busy = true;
        UpdateBusy(busy);

        // Only waits; the object is not moved.
        yield return new WaitForSeconds(hoverTime);

        busy = false;
        UpdateBusy(busy);
    }

    public void FolkAround(string radius)
    {
        WebText.text = "Around Radius:" + radius;
        try
        {
            // Parse failures from float.Parse are caught here and show the command-error label.
            StartCoroutine(FolkAround(float.Parse(radius)));
        }
        catch
        {
            SetLanguageText(1, ActionText, 0, "STRING_CMD_ERROR", 0, 0f, 0f, 0f);
        }
    }

    private IEnumerator FolkAround(float radius)
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        // The label shows the radius times 100, rounded to an integer.
        SetLanguageText(1, ActionText, 0, "surroundingflight", Mathf.RoundToInt(radius * 100), 0, 0, 0);

        busy = true;
        UpdateBusy(busy);
        float tStart = Time.realtimeSinceStartup;

        Vector3 angleStart = Folk.transform.eulerAngles;
        Vector3 posStart = Folk.transform.position;

        // The orbit center is radius units straight ahead along the current heading; a negative
        // radius puts it behind the object.
        Vector3 circle = Folk.transform.position;
        float angle = Mathf.Deg2Rad * Folk.transform.eulerAngles.y;
        float sin = radius * Mathf.Sin(angle);
        float cos = radius * Mathf.Cos(angle);
        circle += new Vector3(sin, 0, cos);

        CenterPoint.SetActive(true);

        CenterPoint.transform.position = circle;

        // 16 s at 22.5 degrees per second is exactly one full orbit. RotateAround also turns the
        // object, so it keeps facing the center.
        float costTime = 16;
        float last = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup <= tStart + costTime)
        {

            float now = Time.realtimeSinceStartup;
            Folk.transform.RotateAround(circle, Vector3.up, rotateSpeed * (now - last));
            last = now;
            GameObject gameobject = Instantiate(Mask, transform);
            gameobject.transform.position = Folk.transform.position;
            MaskList.Add(gameobject);
            yield return null;
        }

        foreach (GameObject g in MaskList)
        {
            Destroy(g);
        }

        // Restores the starting pose exactly; one orbit should return there, and this removes
        // drift.
        Folk.transform.eulerAngles = angleStart;
        Folk.transform.position = posStart;

        CenterPoint.SetActive(false);

        busy = false;
        UpdateBusy(busy);
    }

    public void FolkFlip(string direction)
    {
        WebText.text = "FolkFlip:" + direction;
        // Plays a 0.5 s spin about an axis chosen from direction, then holds for 2 s.
        StartCoroutine(FolkFlip(direction, 0));
    }

    private IEnumerator FolkFlip(string direction, int times)
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        busy = true;
        UpdateBusy(busy);
        Vector3 start = Folk.transform.eulerAngles;

        float costTime = 0.5f;

        // front and back spin about local X, while left and right spin about local Z. An unknown
        // direction leaves the axis at zero and does not change the label.
        Vector3 axis = Vector3.zero;
        switch (direction)
        {
            case "front":
                axis = Vector3.right;

                SetLanguageText(1, ActionText, 0, "flipforward", 0, 0f, 0f, 0f);

                break;
            case "back":
                axis = Vector3.left;

                SetLanguageText(1, ActionText, 0, "flipback", 0, 0f, 0f, 0f);

                break;
            case "left":
                axis = Vector3.forward;
                SetLanguageText(1, ActionText, 0, "turnleft", 0, 0f, 0f, 0f);
                break;
            case "right":
                axis = Vector3.back;
                SetLanguageText(1, ActionText, 0, "turnright", 0, 0f, 0f, 0f);
                break;

            default:
                break;
        }

        float tStart = Time.realtimeSinceStartup;

        float last = tStart;

        while (Time.realtimeSinceStartup <= tStart + costTime)
        {
            float now = Time.realtimeSinceStartup;

            Folk.transform.Rotate(axis, flipSpeed * (now - last));
            last = now;
            yield return null;
        }
        // The angles are set back to their starting values, so the flip leaves no net rotation.
        Folk.transform.eulerAngles = start;

        yield return new WaitForSeconds(2.0f);

        busy = false;
        UpdateBusy(busy);
    }

    public void FolkBounce(string time)
    {
        WebText.text = "FolkBounce " + time + "s";
        // time is the total bounce duration in seconds.
        StartCoroutine(FolkBounce(float.Parse(time)));
    }

    private IEnumerator FolkBounce(float time)
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        SetLanguageText(1, ActionText,0, "bouncemode", time, 0, 0, 0);

        busy = true;
        UpdateBusy(busy);
        float tStart = Time.realtimeSinceStartup;

        Vector3 start = Folk.transform.position;

        // State machine: "idle" rises 0.5 from start once. After that, "idle-up" falls to 0.5
        // below start and "up-down" rises back to 0.5 above start, and the two alternate until
        // time runs out.
        string state = "idle";
        float costTime = 0;
        float ts = Time.realtimeSinceStartup;
        Vector3 a=Vector3.zero, b=Vector3.zero;
        float speed = 1;
        while (Time.realtimeSinceStartup <= tStart + time)
        {
            switch (state)
            {
                case "idle":
                    a = start;
                    b = start + new Vector3(0, 0.5f, 0);
                    ts = Time.realtimeSinceStartup;
                    // 0.5 units at speed 1 takes 0.5 s. The extra deltaTime in the condition
                    // allows one more frame, so the clamped lerp reaches b.
                    costTime = Mathf.Abs(a.y - b.y) / speed;

                    while (Time.realtimeSinceStartup <= ts + costTime + Time.deltaTime
                         && Time.realtimeSinceStartup <= tStart + time)
                    {
                        Folk.transform.position =
                            Vector3.Lerp(a, b, (Time.realtimeSinceStartup - ts) / costTime);

                        GameObject gameobject = Instantiate(Mask, transform);
                        gameobject.transform.position = Folk.transform.position;
                        MaskList.Add(gameobject);

                        yield return null;
                    }

                    foreach (GameObject g in MaskList)
                    {
                        Destroy(g);
                    }

                    state = "idle-up";
                    break;
                case "idle-up":
                    a = start + new Vector3(0, 0.5f, 0);
                    b = start - new Vector3(0, 0.5f, 0);
                    ts = Time.realtimeSinceStartup;
                    // A 1-unit swing takes 1 s; with speed 1, elapsed * speed equals elapsed /
                    // costTime here.
                    costTime = Mathf.Abs(a.y - b.y) / speed;

                    // Every inner loop also stops at the overall deadline, so the bounce can end
                    // partway through a swing.
                    while (Time.realtimeSinceStartup <= ts + costTime
                         && Time.realtimeSinceStartup <= tStart + time)
                    {
                        Folk.transform.position =
                            Vector3.Lerp(a, b, (Time.realtimeSinceStartup - ts) * speed);

                        GameObject gameobject = Instantiate(Mask, transform);
                        gameobject.transform.position = Folk.transform.position;
                        MaskList.Add(gameobject);

                        yield return null;
                    }

                    foreach (GameObject g in MaskList)
                    {
                        Destroy(g);
                    }

                    state = "up-down";
                    break;
                case "up-down":
                    a = start - new Vector3(0, 0.5f, 0);
                    b = start + new Vector3(0, 0.5f, 0);
                    ts = Time.realtimeSinceStartup;
                    costTime = Mathf.Abs(a.y - b.y) / speed;

                    while (Time.realtimeSinceStartup <= ts + costTime
                        && Time.realtimeSinceStartup <= tStart + time)
                    {
                        Folk.transform.position =
                            Vector3.Lerp(a, b, (Time.realtimeSinceStartup - ts) * speed);

                        GameObject gameobject = Instantiate(Mask, transform);
                        gameobject.transform.position = Folk.transform.position;
                        MaskList.Add(gameobject);

                        yield return null;
                    }

                    foreach (GameObject g in MaskList)
                    {
                        Destroy(g);
                    }

                    state = "idle-up";
                    break;
                default:
                    break;
            }

        }

        // Returns from wherever the swing stopped to start at the same speed; for example, 0.3
        // above start takes 0.3 s. MoveTowards stops at b instead of passing it.
        a = Folk.transform.position;
        b = start;
        costTime = Mathf.Abs(a.y - b.y) / speed;
        ts = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup <= ts + costTime)
        {
            Folk.transform.position =
                Vector3.MoveTowards(a, b, (Time.realtimeSinceStartup - ts) * speed);

            GameObject gameobject = Instantiate(Mask, transform);
            gameobject.transform.position = Folk.transform.position;
            MaskList.Add(gameobject);

            yield return null;
        }

        foreach (GameObject g in MaskList)
        {
            Destroy(g);
        }

        Folk.transform.position = start;

        busy = false;

        UpdateBusy(busy);
    }

    public void FolkEllipse(string json)
    {
        WebText.text = json;
        try
        {
            FolkMotion.Ellipse action = JsonConvert.DeserializeObject<FolkMotion.Ellipse>(json);
            StartCoroutine(FolkEllipse(action));
        }
        catch
        {
            SetLanguageText(1, ActionText, 0, "STRING_CMD_ERROR", 0, 0f, 0f, 0f);
        }

    }

    private IEnumerator FolkEllipse(FolkMotion.Ellipse ellipse)
    {
        while (busy)
        {
            yield return new WaitForEndOfFrame();
        }

        SetLanguageText(0, ActionText, ellipse.clockwise, "curveflying", ellipse.x * 100, ellipse.y * 100, ellipse.z * 100, ellipse.speed * 100);

        busy = true;
        UpdateBusy(busy);

        float rotspeed = rotateSpeed;

        float tStart = Time.realtimeSinceStartup;

        Vector3 start = Folk.transform.position;
        
        float angle = Mathf.Deg2Rad * Folk.transform.eulerAngles.y;
        // x and y are half of the offset, rotated by the heading into world X and Z. w is half the
        // chord length (the semi-major axis) and h = w / 2 is the semi-minor axis.
        float x = ellipse.x / 2 * Mathf.Cos(angle) + ellipse.y / 2 * Mathf.Sin(angle);
        float y = -ellipse.x / 2 * Mathf.Sin(angle) + ellipse.y / 2 * Mathf.Cos(angle);
        float w = Mathf.Sqrt(ellipse.x * ellipse.x + ellipse.y * ellipse.y) / 2;
        float h = w / 2;

        // The duration is 16 s (360 / 22.5), or 2 * |z| seconds if that is larger. rotspeed is
        // then rescaled so that 360 degrees would take costTime, but only half of that time is
        // flown.
        float costTime = Mathf.Max(360 / rotspeed, Mathf.Abs(ellipse.z) * 2 / 1);

        rotspeed = 360 / costTime;

        // rot sweeps from 180 towards 0 when clockwise is 1, or towards 360 when it is -1. At rot
        // 180 the point is the start, and at 0 or 360 it is start plus the full offset, so the
        // path is half an ellipse whose major axis is the chord in direction l.
        float rot = 180;
        float last = tStart;

        float l = Mathf.Atan2(y, x);

        while (Time.realtimeSinceStartup <= tStart + costTime / 2)
        {
            rot -= (Time.realtimeSinceStartup - last) * rotspeed * ellipse.clockwise;
            last = Time.realtimeSinceStartup;
            float xt = w * Mathf.Cos(rot * Mathf.Deg2Rad);
            float yt = h * Mathf.Sin(rot * Mathf.Deg2Rad);

            // Example from the demo button at yaw 0 with x = y = -1: the world offset is (-1, 0,
            // -1), w is about 0.71, h about 0.35, and the half-ellipse takes 8 s.
            x = xt * Mathf.Cos(l) - yt * Mathf.Sin(l) + w * Mathf.Cos(l) + start.x;
            y = xt * Mathf.Sin(l) + yt * Mathf.Cos(l) + w * Mathf.Sin(l) + start.z;
            // Height changes linearly with the swept angle, from start.y to start.y + z.
            // DeltaAngle makes 0 and 360 both count as 180 degrees away from 180.
            Folk.transform.position = new Vector3(x,
                Mathf.Lerp(start.y, start.y + ellipse.z, Mathf.Abs(Mathf.DeltaAngle(180, rot)) / 180),
                y);

            GameObject gameobject = Instantiate(Mask, transform);
            gameobject.transform.position = Folk.transform.position;
            MaskList.Add(gameobject);

            yield return new WaitForEndOfFrame();

        }

        // Snap to the exact end point: start plus the full rotated offset and z.
        Folk.transform.position = start + new Vector3(ellipse.x * Mathf.Cos(angle) + ellipse.y * Mathf.Sin(angle), ellipse.z, -ellipse.x * Mathf.Sin(angle) + ellipse.y * Mathf.Cos(angle));

        foreach (GameObject g in MaskList)
        {
            Destroy(g);
        }

        busy = false;
        UpdateBusy(busy);
    }

    #endregion

    /// <summary>
    /// Fills the template stored under key with up to four numbers. A missing key blanks the text,
    /// and a mode other than 0 or 1 leaves the text unchanged.
    /// </summary>
    private void SetText(int mode, Text text, int clockwise, string key, float arg0, float arg1, float arg2, float arg3)
    {
        if(LanguageManager.Instance.dict.TryGetValue(key, out string format))
        {
            if (mode == 0)
            {
                // Mode 0 puts the localized direction word before the format text, and the word
                // "clockwise" is used only when clockwise is exactly 1.
                LanguageManager.Instance.dict.TryGetValue(clockwise == 1 ? "clockwise" : "counterclockwise", out string direction);
                text.text = string.Format(direction + format, arg0, arg1, arg2, arg3);
            }
            else
            {
                if (mode == 1)
                {
                    text.text = string.Format(format, arg0, arg1, arg2, arg3);
                }
            }
        }
        else
        {
            text.text = string.Empty;
        }
    }

    /// <summary>
    /// The handler currently subscribed to LanguageManager.ChangeLanguageEvent; each call to
    /// SetLanguageText replaces it.
    /// </summary>
    private ChangeLanguage replayText;

    /// <summary>
    /// title Action UI 界面的文字显示
    /// </summary>
    private void SetLanguageText(int mode, Text text, int clockwise, string key, float arg0, float arg1, float arg2, float arg3)
    {
        // A null or empty key changes nothing, not even the handler kept for language changes.
        if (!string.IsNullOrEmpty(key))
        {
            SetText(mode, text, clockwise, key, arg0, arg1, arg2, arg3);
            // Only the last text is kept to show again on a language change; the one before it is
            // unsubscribed.
            LanguageManager.Instance.ChangeLanguageEvent -= replayText;
            replayText = () => { SetText(mode, text, clockwise, key, arg0, arg1, arg2, arg3); };
            LanguageManager.Instance.ChangeLanguageEvent += replayText;
        }
    }

    private void UpdateBusy(bool busy)
    {
    }

    #region 其他

    /// <summary>
    /// 飞机位置显示
    /// </summary>
    private void Update()
    {
        // Shows the position in hundredths of a unit, truncated toward zero, in the order x, z, y,
        // each right-aligned in 5 characters. For example, (1.234, 0.5, -2) gives "  123 -200
        // 50".
        Vector3 pos = Folk.transform.position;
        // Skipped while LanguageManager.Instance is missing; Unity's bool conversion also treats a
        // destroyed instance as missing.
        if (LanguageManager.Instance)
        {
            PositionText.text = string.Format(LanguageManager.Instance.SetText("aircraftposition")+
                ":{0,5}{1,5}{2,5}",
                ((int)(pos.x * 100)),
                ((int)(pos.z * 100)),
                ((int)(pos.y * 100)));
        }
    }
    /// <summary>
    /// 设置单例
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 退出程序
    /// </summary>
    public void PlatformQuit()
    {
        Application.Quit();
    }

    public void StopTask()
    {
        // Stops the running command and every command still waiting on busy, then clears the flag
        // so that the landing below can start at once from the object's current position.
        StopAllCoroutines();

        busy = false;

        UpdateBusy(busy);

        StartCoroutine(FolkLand());
    }

    #endregion
}

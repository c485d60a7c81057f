// The host's part: the scene that the Unity editor would hold, with every public field of the scripts wired.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds each created object under the name given to Add; Get throws KeyNotFoundException for an
/// unknown name and gives null when the object lacks that component.
/// </summary>
public class Scene
{
    public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();

    public T Get<T>(string name) where T : class
    {
        return Objects[name].GetComponent<T>();
    }

    /// <summary>
    /// Empties the engine and builds the scene anew; its scripts start on the first frame.
    /// </summary>
    public static Scene Build()
    {
        // Reset comes first because every GameObject constructor registers itself with the engine;
        // without it, the objects of an earlier run would still be updated and counted.
        Engine.Reset();
        Scene scene = new Scene();
        GameObject folk = scene.Add("Folk");
        scene.Add("Mask");
        scene.Add("CenterPoint");
        scene.Add("WebText").AddComponent<TextMesh>();
        scene.Add("PositionText").AddComponent<Text>();
        scene.Add("ActionText").AddComponent<Text>();
        scene.Add("ActionUp").AddComponent<Button>();
        scene.Add("ActionDown").AddComponent<Button>();
        scene.Add("LanguageManager").AddComponent<LanguageManager>();

        // AddComponent calls Awake at once, before these fields are set; Start runs only on the
        // first frame, after every field below has been wired.
        FolkManager folkManager = scene.Add("FolkManager").AddComponent<FolkManager>();
        folkManager.Folk = folk;
        folkManager.Mask = scene.Objects["Mask"];
        folkManager.CenterPoint = scene.Objects["CenterPoint"];
        folkManager.WebText = scene.Get<TextMesh>("WebText");
        folkManager.PositionText = scene.Get<Text>("PositionText");
        folkManager.ActionText = scene.Get<Text>("ActionText");
        folkManager.ActionUpButton = scene.Get<Button>("ActionUp");
        folkManager.ActionDownButton = scene.Get<Button>("ActionDown");

        GameObject camera = scene.Add("Camera");
        camera.transform.position = new Vector3(0, 2, -4);
        CameraManager cameraManager = camera.AddComponent<CameraManager>();
        // Engine.Frame calls OnPostRender only on behaviours whose object has a Camera, so
        // GridManager must sit on this object; both managers share the one Camera.
        cameraManager.camera = camera.AddComponent<Camera>();
        cameraManager.folk = folk;
        GridManager gridManager = camera.AddComponent<GridManager>();
        gridManager.shader = new Shader("Hidden/Internal-Colored");
        gridManager.camera = cameraManager.camera;

        scene.Add("InputManager").AddComponent<InputManager>();

        Expander expander = scene.Add("Expander").AddComponent<Expander>();
        expander.PlayImg = new Sprite { name = "PlayImg" };
        expander.PauseImg = new Sprite { name = "PauseImg" };
        expander.ShrinkImg = new Sprite { name = "ShrinkImg" };
        expander.MagnifyImg = new Sprite { name = "MagnifyImg" };
        expander.ExpandImg = new Sprite { name = "ExpandImg" };
        expander.BackImg = new Sprite { name = "BackImg" };
        // The buttons start with PlayImg and ShrinkImg, the sprite names that Program prints as
        // play and screen.
        expander.PlayBtn = scene.AddButton("Play", expander.PlayImg);
        expander.ShrinkBtn = scene.AddButton("Shrink", expander.ShrinkImg);
        expander.ExpandBtn = scene.AddButton("Expand", expander.ExpandImg);
        return scene;
    }

    private GameObject Add(string name)
    {
        // A repeated name replaces the map entry, but the earlier object stays registered with the
        // engine.
        return Objects[name] = new GameObject(name);
    }

    private Button AddButton(string name, Sprite icon)
    {
        GameObject button = Add(name);
        button.AddComponent<Image>().sprite = icon;
        return button.AddComponent<Button>();
    }
}

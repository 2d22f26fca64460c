// The scene for index 0: the objects the game's scripts expect, built inactive, fields set, then activated.
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneBuilder
{
    /// <summary>The scene's root (activated last) and its UI canvas.</summary>
    public static GameObject Root;
    public static Transform Ui;
    /// <summary>Where ControllerAct instantiates the setting canvases.</summary>
    public static Transform CanvasParent;
    /// <summary>The one visual-update event asset that VariableAct invokes and the spots listen to.</summary>
    public static SOEvent VisualUpdate;
    public static List<Individuals> Cast;
    public static List<InteractableObjects> Objects;

    public static void Build()
    {
        Root = new GameObject("Scene");
        Root.SetActive(false);
        Ui = Obj("Canvas", Root.transform, 0, 0, 1920, 1080).transform;
        CanvasParent = Obj("Settings", Ui, 0, 0, 1920, 1080).transform;
        BuildData();
        BuildCore();
        BuildCanvases();
        BuildBattleCanvas();
        BuildMenus();
        Set(Controller, "_landscapeCanvases", SettingPrefabs.ToArray());
        Set(Controller, "_portraitCanvases", SettingPrefabs.ToArray());
        // As a scene load does: the dialogue first (it loads the localisation), then audio, then the rest.
        Dialogue.gameObject.SetActive(true);
        AudioRoot.SetActive(true);
        Root.SetActive(true);
    }
}

/*
 * Saves and restores game progress as one SaveData record under the key "GameState". SaveGame
 * resets the save system and then builds a SaveData. Its constructor snapshots the achievements,
 * current node, season, background, build version, each dialogue node's visited flag and every
 * story variable. LoadGame hands the SaveDataEvent delegate to SaveSystem.Load, and GameLoaded,
 * which Init subscribes, applies the record only when its build version matches; otherwise the
 * dialogue starts fresh. GameReady reports when that handling has finished.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Yarn;

/// <summary>
/// The constructor is the only way shown to fill this record, and building one reads the live
/// controller, dialogue, variable and achievement state at that moment.
/// </summary>
[System.Serializable]
public class SaveData
{
    public DateTime time = new DateTime();

    public Node currentNode;
    public List<NodeSave> allNodes;

    public List<VariableSave> variables;
    public MetAchievement achievements;

    /// <summary>
    /// GameLoaded compares this with exact equality, so a save from any other build version is
    /// ignored rather than migrated.
    /// </summary>
    public float gameVersion;
    public string background = ControllerAct.DAY_CANVAS_NAME;
    public Season season = Season.Spring;

    public SaveData(DateTime t, bool reinit = false)
    {
        time = t;

        Debug.Log("Saving progress");

        achievements = AchievementController.Instance.SaveAchievements();

        currentNode = ControllerAct.diff.CurrentNode;
        season = ControllerAct.diff.CurrentSeason;
        background = ControllerAct.diff.curBackground;
        allNodes = new List<NodeSave>();

        // Only the name and visited flag of each node are kept; GameLoaded later matches them back
        // by name.
        foreach (var node in DialogueAct.Instance.nodes)
        {
            allNodes.Add(new NodeSave(node.name, node.visited));
        }

        gameVersion = ControllerAct.diff.BuildVersion;
        variables = new List<VariableSave>();

        foreach (var Var in VariableAct.diff.Variables)
        {
            variables.Add(new VariableSave(Var.Key, Var.Value));
        }

    }
}

public class VariableData
{
    public string name;
    public Value value;
    public VariableData(string n, Value v)
    {
        name = n;
        value = v;
    }
}

/// <summary>
///  A class that holds loading and saving data
/// </summary>
public static class GameSave
{
    /// <summary>
    /// Init clears this, and GameLoaded sets it on every branch, including a version mismatch and a
    /// load with no data.
    /// </summary>
    public static bool GameReady;
    public static bool SaveExists;

    // Scriptable Object where the data is kept
    private static SaveData _saveData;

    // Data Event when the system is done loading
    public static event Action<SaveData, bool> SaveDataEvent;

    /// <summary>
    /// Must run before LoadGame, because the event's current delegate is passed by value and
    /// handlers added later are not called. Calling Init twice subscribes GameLoaded twice.
    /// </summary>
    public static void Init()
    {
        SaveDataEvent += GameLoaded;
        GameReady = false;
    }

    public static void SaveGame()
    {
        SaveSystem.Reset();

        _saveData = new SaveData(DateTime.UtcNow);

        // LoadGame reads and SaveExistCheck checks this same "GameState" key.
        SaveSystem.Save("GameState", _saveData, true);
    }

    public static void LoadGame()
    {
        //update savedate object 'gamesave'
        SaveSystem.Load(key: "GameState", action: SaveDataEvent, loadAsync: true);
    }
    
    public static void GameLoaded(SaveData data, bool withData)
    {
        if (withData)
        {
            // A mismatch leads to DialogueAct.Instance.Init, the same fresh start used when no
            // data was loaded, and leaves SaveExists unchanged.
            if (data.gameVersion == ControllerAct.diff.BuildVersion)
            {
                Debug.Log("[GameSave] Loading information from saved data.");
                _saveData = data;

                AchievementController.Instance.LoadAchievements(_saveData.achievements);

                // set all the variables.
                foreach (VariableSave var in _saveData.variables)
                {
                    // Restored values are written back through the variable store before nodes are
                    // reset, so the stored values are in place before dialogue nodes are rebuilt.
                    VariableAct.diff.SetValue(var.name, new Value(var.type == Value.Type.String ? var.text : var.type == Value.Type.Bool ? var.value != 0 : (object)var.value));
                }


                // reset nodes and take visited nodes out of save
                DialogueAct.Instance.InitNodes();

                var savedNodes = _saveData.allNodes;

                if (savedNodes.Count > 0)
                {
                    var curNodes = DialogueAct.Instance.nodes;

                    foreach (var node in curNodes)
                    {
                        // This is a linear search for each node, and the first saved entry with a
                        // matching name wins. Nodes absent from the save keep the state InitNodes
                        // gave them, and saved names with no current node are ignored.
                        var foundNode = savedNodes.Find(it => it.name == node.name);
                        if (foundNode != null)
                            node.visited = foundNode.visited;
                    }
                    DialogueAct.Instance.nodes = curNodes;
                }

                ControllerAct.diff.CurrentNode = _saveData.currentNode;
                ControllerAct.diff.curBackground = _saveData.background;
                ControllerAct.diff.CurrentSeason = _saveData.season;

                SaveExists = true;
            }
            else
                DialogueAct.Instance.Init();
        }
        else
        {
            // Else start a fresh game with init variables
            DialogueAct.Instance.Init();
        }
        
        GameReady = true;
    }

    public static bool SaveExistCheck()
    {
        return SaveSystem.HasFile("GameState");
    }

    /// <summary>
    /// GameReady is not reset here. With destroy set, the objects holding AudioController.Instance
    /// and DialogueAct.Instance are also destroyed.
    /// </summary>
    public static void ClearSaveData(bool destroy = false)
    {
        PlayerPrefs.DeleteKey("curmus");
        SaveSystem.Reset();
        SaveExists = false;

        if (destroy)
        {
            GameObject.Destroy(AudioController.Instance.gameObject);
            GameObject.Destroy(DialogueAct.Instance.gameObject);
        }
    }
}

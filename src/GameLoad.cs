using System.Collections;
using UnityEngine;
using Yarn.Unity;

/// <summary>
/// The title screen's New game and Continue: wakes the game objects, sets the variables and nodes,
/// loads the save and starts the first node (or the saved one).
/// </summary>
public class GameLoad : MonoBehaviour
{
    [SerializeField] private GameObject _titleScreen;
    [SerializeField] private GameObject _continueButton;
    // Inactive on the title screen: ControllerAct is found only once this is on, which also ends
    // the opening song (AudioController waits for ControllerAct).
    [SerializeField] private GameObject _game;
    // A new game forces this node, since the pick by tags only takes nodes of the file of the
    // last completed node, and none has completed yet.
    [SerializeField] private string _firstNode = "Start";

    private void OnEnable()
    {
        _continueButton.SetActive(GameSave.SaveExistCheck());
    }

    /// <summary>
    /// The saved game is dropped, so ControllerAct.Init finds nothing to load; the across-runs
    /// records (ends, achievements) stay.
    /// </summary>
    public void LoadNewGame()
    {
        GameSave.ClearSaveData();
        StartCoroutine(StartGame(true));
    }

    public void LoadGame()
    {
        StartCoroutine(StartGame(false));
    }

    /// <summary>
    /// Variables go to their defaults before ControllerAct.Init, whose canvases register observers
    /// and whose GameSave.LoadGame writes the saved values over the defaults. DialogueAct.Init must
    /// come first too, as the loaded save rebuilds the nodes through its runner.
    /// </summary>
    private IEnumerator StartGame(bool newGame)
    {
        // After a restart (scene reload) the static flag still says ready: the defaults set below
        // must not be checked for achievements before the game is loaded.
        GameSave.GameReady = false;
        _game.SetActive(true);
        VariableAct.diff.Init();
        DialogueAct.Instance.Init();
        // The Dialogue object outlives a scene reload: its runner writes to this scene's variables.
        DialogueAct.Instance.GetComponent<DialogueRunner>().variableStorage = VariableAct.diff;
        DialogueAct.Instance.InitNodes();
        ControllerAct.diff.InGame = true;
        ControllerAct.diff.Init();

        // One frame passes first, so the caller (the AutoTester) can hook the node events before
        // the first pick. The save is read asynchronously; GameReady is set on every outcome.
        yield return null;
        while (!GameSave.GameReady) yield return null;

        // A save of another build version leaves SaveExists unset and starts fresh.
        if (!newGame && GameSave.SaveExists)
            DialogueAct.Instance.StartNode(ControllerAct.diff.CurrentNode.name);
        else
            DialogueAct.Instance.StartNode(_firstNode);
        _titleScreen.SetActive(false);
    }
}

/*
 * Drives the scene presentation from dialogue nodes: it loads the save, instantiates the portrait
 * or landscape canvas prefabs, and for each node picks which canvas and season to show, running a
 * transition and swapping the active canvas. It then shows actor text and waits for player input.
 * It also presents conditional highlights over individuals and interactable objects, waits for a
 * selection, applies that selection's consequences and feeds the choice back to the dialogue.
 * Shared state ties these steps together: curSetting is the active canvas, isTransitionning makes
 * the text and highlight coroutines wait while a canvas change or time effect runs, and
 * _selectedOptions records which highlight indices the current node has already used. Init must
 * run before InitNode, and SetControl must supply the display and text components before text or
 * highlights are shown.
 */
using DG;
using Yarn.Unity;
using DG.Tweening;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class ControllerAct : MonoBehaviour {
     
    /// <summary>
    /// These names are compared with GameObject names of the instantiated canvases, which
    /// SetUpCanvases copies from the prefabs, and with condition and background strings.
    /// </summary>
    public const string DAY_CANVAS_NAME = "DayCanvas";
    public const string NIGHT_CANVAS_NAME = "NightCanvas";
    public const string BARN_CANVAS_NAME = "BarnCanvas";
    public const string ORCHARD_CANVAS_NAME = "OrchardCanvas";
    public const string FARMHOUSE_CANVAS_NAME = "FarmhouseCanvas";
    public const string BATTLE_CANVAS_NAME = "BattleCanvas";

    private const float RESET_PRESS_TIME = 5f;

    #region Save
    [Header("SAVE SYSTEM CONTROL")]
    [SerializeField]
    private bool _resetSave;
    [SerializeField]
    private float _testBuildVersion;
    #endregion

    [Space]
    [Header("SETTINGS")]
    [SerializeField]
    private char settingSplitChar;
    [SerializeField]
    private float _startNodeTextWaitTime = 4f;

    /// <summary>
    /// Filled by SetUpCanvases with the instantiated canvases; every lookup goes by GameObject
    /// name.
    /// </summary>
    public List<GameObject> settings = new List<GameObject>();
    /// <summary>
    /// Matched by name, or by nature as a fallback, against condition variables, highlight targets,
    /// consequence variables and actor strings.
    /// </summary>
    public List<Individuals> individuals = new List<Individuals>();
    public List<InteractableObjects> interactableObjects = new List<InteractableObjects>();

    [SerializeField]
    private TransitionsController _transitionsController;
    [SerializeField]
    private SOLaws _lawReference;

    [Space]
    [SerializeField]
    private GameObject[] _portraitCanvases;
    [SerializeField]
    private GameObject[] _landscapeCanvases;
    [SerializeField]
    private Transform _canvasParentObject;

    // TEMPORARILY PUBLIC + necessary vars
    public float charTime = 0.03f;
    /// <summary>
    /// When InitNode sees a different node name, the selected options are cleared, so revisiting
    /// the same node keeps earlier choices hidden.
    /// </summary>
    private string _previousNode = "";
    /// <summary>
    /// Highlight indices already chosen in the current node. The value highlights.Count stands for
    /// the farmhouse handbook spot, one past the last real highlight.
    /// </summary>
    private List<int> _selectedOptions = new List<int>();
    [HideInInspector]
    public Season CurrentSeason = Season.Spring;
    private string _currentStateName = "";
    /// <summary>
    /// The last canvas or canvas-and-season string applied. InitNode falls back to it when a node
    /// has no backgroundWithSetting.
    /// </summary>
    public string curBackground = "";
    /// <summary>
    /// Finds the scene's ControllerAct on first read and caches it in _diff. While none exists,
    /// every read searches again.
    /// </summary>
    public static ControllerAct diff {
        get {
            if (_diff == null)
                _diff = FindObjectOfType<ControllerAct>();
            return _diff;
        }
    }
    public float BuildVersion {
        get {
            return _testBuildVersion;
        }
    }
    private static ControllerAct _diff;

    [HideInInspector]
    public bool BattleNextStateReady = false;
    /// <summary>
    /// Index of the farmhouse door highlight that is held back until the handbook is opened. It
    /// stays -1 until such a door is deferred.
    /// </summary>
    private int doorId = -1;

    public bool InGame;
    public Node CurrentNode;
    public BackgroundAct scDisplay;
    private DialogueRunner _runner;
    private SOAudioSequence _currentStateScriptable;
    /// <summary>
    /// Vertical threshold in pixels above which clicks are ignored by GetAnyInput.
    /// </summary>
    private float _touchYValue;
    private float _resetTimer;

    //INTERFACE CALLS 
    public void Init() {
        _runner = FindObjectOfType<DialogueRunner>();

        if (_resetSave) {
            GameSave.ClearSaveData(false);
        }
        GameSave.Init();

        // The canvases must exist before the loop below looks for the active one.
        this.SetUpCanvases();

        // The last active canvas wins. If none is active, curSetting stays null, and the first
        // ChangeCanvases skips the transition and OnNewCanvas.
        foreach (GameObject setting in settings)
            if (setting.activeSelf)
                curSetting = setting;

        // Input.mousePosition.y counts from the bottom of the screen, so only the lower 65%
        // accepts clicks. On a 1920-pixel-high screen the threshold is 1248.
        _touchYValue = Screen.height * 0.65f; // 65% considering middle height

        GameSave.LoadGame();

        // Keeps running for the lifetime of this component.
        StartCoroutine("ChronicUnload");
    }
    /// <summary>
    /// Frees assets that are no longer referenced, every 10 seconds.
    /// </summary>
    IEnumerator ChronicUnload() {
        while (true) {
            Resources.UnloadUnusedAssets();
            yield return new WaitForSeconds(10);
        }
    }
    /// <summary>
    /// Instantiates each prefab under the parent. The prefab name is copied back because Unity
    /// appends "(Clone)" to instances, which would break every name comparison in this class.
    /// </summary>
    void SetUpCanvases() {
        if (ScreenOrientation.Instance.PortraitMode) {
            foreach (GameObject canvas in this._portraitCanvases) {
                GameObject newCanvas = Instantiate(canvas, this._canvasParentObject);
                newCanvas.name = canvas.name;

                settings.Add(newCanvas);
            }
        }
        else {
            foreach (GameObject canvas in this._landscapeCanvases) {
                GameObject newCanvas = Instantiate(canvas, this._canvasParentObject);
                newCanvas.name = canvas.name;

                settings.Add(newCanvas);
            }
        }
    }
    public void ClearSelected() {
        _selectedOptions.Clear();
    }
    /// <summary>
    /// Returns true only when it started a canvas change. The node's conditions are checked first,
    /// and the first condition that names a known canvas decides the result. Only if no condition
    /// does is the background string used, either the node's own or curBackground.
    /// </summary>
    public bool InitNode(Node curnode) {
        CurrentNode = curnode;
        string back = curnode.backgroundWithSetting;
        if (string.IsNullOrEmpty(back)) {
            back = curBackground;
        }
        // Saves on every node unless its background names the battle canvas. An empty background
        // string does not contain the name, so that case saves too.
        if (back.Contains(BATTLE_CANVAS_NAME) == false) {
            GameSave.SaveGame();
        }
        if (_previousNode == null) {
            ClearSelected();
            _previousNode = curnode.name;
        }
        if (_previousNode != curnode.name) {
            Debug.Log("Clearing selected options list!!");
            ClearSelected();
            _previousNode = curnode.name;
        }
        // Subscribers are told about the node before any canvas work begins.
        if (OnNewNode != null) {
            OnNewNode(curnode);
        }
        GameObject set = null;
        foreach (Condition cond in curnode.conditions) {
            set = null;
            // Canvas-and-season form. An unrecognised season word leaves wantedseas at Spring.
            if (cond.var.Contains(settingSplitChar.ToString())) {
                string[] sets = cond.var.Split(settingSplitChar);
                set = settings.Find(it => it.name == sets[0]);
                // A condition naming an unknown canvas is skipped, and the loop moves on to the
                // next condition.
                if (set == null)
                    continue;
                Season wantedseas = Season.Spring;
                switch (sets[1]) {
                    case "spring":
                        wantedseas = Season.Spring;
                        break;
                    case "summer":
                        wantedseas = Season.Summer;
                        break;
                    case "autumn":
                        wantedseas = Season.Autumn;
                        break;
                    case "winter":
                        wantedseas = Season.Winter;
                        break;
                }
                // A new canvas or a new season both start a change. The same canvas with a new
                // season still goes through ChangeCanvases, which toggles it off and on. Otherwise
                // the method returns false without looking at later conditions or the background.
                if ((set != curSetting || wantedseas != CurrentSeason)) {
                    curBackground = cond.var;
                    if (wantedseas != CurrentSeason) {
                        CurrentSeason = wantedseas;
                    }
                    StartCoroutine(ChangeCanvases(set));
                    return true;
                }
                else {
                    return false;
                }
            }
            // The revisit tag only marks the node, and the loop continues with the next condition.
            if (cond.var == VariableAct.diff.RevisitTag) {
                curnode.toRevisit = true;
            } else {
                set = settings.Find(it => it.name == cond.var);
                if (set) {
                    // A plain DayCanvas name while the season isn't Spring forces a change and
                    // sets Summer. For example, on DayCanvas in Autumn, the condition "DayCanvas"
                    // switches the season to Summer and re-toggles the canvas.
                    if (set != curSetting || (CurrentSeason != Season.Spring && cond.var == DAY_CANVAS_NAME)) {
                        curBackground = cond.var;
                        if (CurrentSeason != Season.Spring && cond.var == DAY_CANVAS_NAME) {
                            CurrentSeason = Season.Summer;
                        }
                        StartCoroutine(ChangeCanvases(set));
                        return true;
                    }
                    else {
                        return false;
                    }
                }
            }
        }
        // Unlike the condition path, curBackground is updated here even when nothing changes.
        if (!string.IsNullOrEmpty(back)) {
            curBackground = back;
            print(back);
            if (back.Contains(settingSplitChar.ToString())) {
                string[] sets = back.Split(settingSplitChar);
                set = settings.Find(it => it.name == sets[0]);
                // An unknown canvas name in the background means no change.
                if (set == null)
                    return false;
                Season wantedseas = Season.Spring;
                switch (sets[1]) {
                    case "spring":
                        wantedseas = Season.Spring;
                        break;
                    case "summer":
                        wantedseas = Season.Summer;
                        break;
                    case "autumn":
                        wantedseas = Season.Autumn;
                        break;
                    case "winter":
                        wantedseas = Season.Winter;
                        break;
                }
                if ((set != curSetting || wantedseas != CurrentSeason)) {
                    if (wantedseas != CurrentSeason) {
                        CurrentSeason = wantedseas;
                    }
                    StartCoroutine(ChangeCanvases(set));
                    return true;
                }
                else {
                    return false;
                }
            }
            // A plain background names a canvas with no season; the same DayCanvas rule as in the
            // conditions applies. If nothing changes, the method falls through to return false.
            set = settings.Find(it => it.name == back);
            if (!set)
                return false;
            if (set != curSetting || (CurrentSeason != Season.Spring && back == DAY_CANVAS_NAME)) {
                curBackground = back;
                if (CurrentSeason != Season.Spring && back == DAY_CANVAS_NAME) {
                    CurrentSeason = Season.Summer;
                }
                StartCoroutine(ChangeCanvases(set));
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// This method will compare the interactable objects and individuals conditions
    /// on the node and highlight them.
    /// </summary>
    public void HighlightNodeCenter() {
        // Needs both a node and a display. It plays the time effect and spots one subject. Because
        // the loop overwrites its matches, the last matching individual wins, and an interactable
        // object is used only if no individual matched.
        if (CurrentNode == null)
            return;
        if (scDisplay == null)
            return;
        this.StartCoroutine("YieldTimeFly");
        Individuals indivIdFound = null;
        InteractableObjects interactIdFound = null;
        foreach (Condition cond in CurrentNode.conditions) {
            Individuals ind = individuals.Find(it => it.name == cond.var);
            if (ind != null) {
                indivIdFound = ind;
                continue;
            }
            InteractableObjects io = interactableObjects.Find(it => it.name == cond.var);
            if (io != null) {
                interactIdFound = io;
                continue;
            }
        }
        if (indivIdFound != null) {
            scDisplay.ActivateSpot(indivIdFound, 0, null, null, true);
        }
        else if (interactIdFound != null) {
            scDisplay.ActivateSpot(interactIdFound, 0, null, null, true);
        }
    }
    /// <summary>
    /// Holds isTransitionning for about 0.7 seconds so that text and highlights wait. The particle
    /// tweens can run up to 1.5 seconds (0.2 + 0.4 + 0.5 + 0.4), so they keep going after the flag
    /// clears.
    /// </summary>
    public IEnumerator YieldTimeFly() {
        lastwasaction = false;
        isTransitionning = true;
        GameObject[] enviroPS = GameObject.FindGameObjectsWithTag("Environment");
        AudioController.Instance.PlaySound("timepass");
        yield return new WaitForSeconds(0.2f);
        foreach (GameObject go in enviroPS) {
            if (go == null)
                continue;
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            if (ps != null) {
                Sequence mySequence = DOTween.Sequence();
                // MainModule is a struct, but its setters write through to the particle system, so
                // the tween lambdas can assign through this local copy.
                ParticleSystem.MainModule main = ps.main;
                // Speeds the system up to 300x over 0.4 seconds, holds for a random 0 to 0.5
                // seconds per system, then eases back to 1x over 0.4 seconds.
                mySequence.Append(
                    DOTween.To(() => main.simulationSpeed, x => main.simulationSpeed = x, 300f, 0.4f
                    )
                    .SetEase(Ease.OutCubic)).AppendInterval(Util.Rand(0f, 0.5f))
                .Append(DOTween.To(() => main.simulationSpeed, x => main.simulationSpeed = x, 1f, 0.4f)
                    .SetEase(Ease.InCubic));
            }
        }
        yield return new WaitForSeconds(0.5f);
        isTransitionning = false;
    }
    /// <summary>
    /// Waits 0.3 seconds, then until input arrives or the wait time passes, and then highlights the
    /// node's subject.
    /// </summary>
    public IEnumerator YieldStartNode() {
        yield return new WaitForSeconds(.3f);
        float timeItTook = 0f;
        // The timeout alone does not end the wait while the game isn't active or a transition
        // runs. Time still accumulates during those periods, so the highlight can follow
        // immediately afterwards. With the default of 4 seconds and no input, the highlight
        // appears about 4.3 seconds after start.
        while ((!GetAnyInput() && timeItTook <= _startNodeTextWaitTime) || !InGame || isTransitionning) {
            timeItTook += Time.deltaTime;
            yield return 0;
        }
        // If there is at least one interactable item in it, highlight it.
        this.HighlightNodeCenter();
    }

    private void Update() {
        // HOTKEYS
        if(Input.GetKeyDown(KeyCode.Escape)) {
            // Escape opens the settings menu at any time, regardless of InGame.
            Menu.diff.ShowSettingsMenu();
        }
    }

    /// <summary>
    /// Waits for any transition, shows the line through scText, then waits for a continue input
    /// with a minimum hold. Battle text additionally waits for BattleNextStateReady.
    /// </summary>
    public IEnumerator ShowText(string actor, string text, bool skipcontinue, bool battletext) {
        while (isTransitionning) {
            yield return 0;
        }
        if (battletext) {
            BattleNextStateReady = false;
        }
        // The actor string has the form "Name_tag". The part before the underscore is matched as
        // an individual's name, then as a nature; the part after it is passed as the reaction or
        // portrait tag.
        string[] act = actor.Split('_');
        Individuals car = individuals.Find(it => it.name == act[0]);
        if (car == null) {
            car = individuals.Find(it => it.nature.ToString() == act[0]);
        }
        string tag = act.Length > 1 ? act[1] : "";

        // With no matching individual, the voice-over is looked up by the current node's name, so
        // CurrentNode must be set.
        if (car == null) {
            // Probably narrator - voice over is played per node
            AudioController.Instance.PlayVO(CurrentNode.name);
        }
        else {
            // A reaction plays only when the speaker changes, so consecutive lines from the same
            // individual play one reaction. Narrator lines leave lastindividual unchanged.
            if (lastindividual != car) {
                AudioController.Instance.PlayReaction(car, tag);
            }
            lastindividual = car;
        }
        yield return StartCoroutine(scText.ShowText(act[0], tag, car, text));
        float timeItTook = 0f;
        // Waits for input unless the caller asked to skip, or the text is blank or the literal
        // "Empty Text".
        if (!skipcontinue && !string.IsNullOrWhiteSpace(text) && !string.IsNullOrEmpty(text) && text != "Empty Text") {
            while (!GetAnyInput()) {
                timeItTook += Time.deltaTime;
                yield return 0;
            }
        }
        else {
            // Pre-charging 0.3 makes the minimum hold below last only about 0.1 seconds when input
            // is skipped.
            timeItTook = 0.3f;
        }

        // Makes every line last at least 0.4 seconds after its text finishes. A quick input after
        // 0.1 seconds still waits another 0.3 seconds.
        while (timeItTook < 0.4f) {
            timeItTook += Time.deltaTime;
            yield return 0;
        }
        if (battletext) {
            while (!BattleNextStateReady) {
                yield return 0;
            }
        }
    }
    /// <summary>
    /// If a box is already showing, only its text is replaced. _textRoutine is cleared only by
    /// HideTextBox, so until that call every later call updates the same box.
    /// </summary>
    public void ShowTextBox(string actor, string text) {
        string[] act = actor.Split('_');
        Individuals car = individuals.Find(it => it.name == act[0]);
        if (car == null) {
            car = individuals.Find(it => it.nature.ToString() == act[0]);
        }
        if(_textRoutine != null) {
            scText.UpdateText(text);
            return;
        } 
        _textRoutine = scText.ShowText(act[0], "box", car, text);
        StartCoroutine(_textRoutine);
    }
    public void HideTextBox() {
        StartCoroutine(scText.HideText());
        _textRoutine = null;
    }
    IEnumerator _textRoutine;
    /// <summary>
    /// Spots every highlight whose conditions pass and that wasn't already chosen in this node. It
    /// waits for the player's pick, applies that pick's consequences, links the dialogue, then
    /// plays the feedback and waits for it to end.
    /// </summary>
    public IEnumerator SetAndSelectHighlights(List<Highlight> highlights, DialogueAct scDia) {

        while (this.isTransitionning) {
            yield return 0;
        }

        scDisplay.RemoveSpots();
        List<Individuals> activeIns = new List<Individuals>();
        List<Consequence> consequences = new List<Consequence>();
        bool hasHighlights = false;
        for (int ind = 0; ind < highlights.Count; ind++) {
            // With test set, highlights that were already chosen are shown again.
            if (test || _selectedOptions.Count == 0 || _selectedOptions.Contains(ind) == false) {
                Highlight high = highlights[ind];
                bool conditionsmet = true;

                // Every condition must pass. The result is stored on the highlight as valid.
                foreach (Condition cond in high.conditions) {
                    if (!VariableAct.diff.TestValue(cond.var, cond.val, cond.operation, cond.secondval)) {
                        conditionsmet = false;
                    }
                }

                high.valid = conditionsmet;

                if (conditionsmet) {
                    Individuals persona = individuals.Find(it => it.name == high.target);
                    InteractableObjects io = interactableObjects.Find(it => it.name == high.target);

                    if (persona == null) {
                        // A target with no exact name match picks a random individual of that
                        // nature.
                        List<Individuals> inds = individuals.FindAll(it => it.nature.ToString() == high.target);
                        if (inds.Count > 0) {
                            persona = inds[Util.RandInt(0, inds.Count)];
                        }
                    }

                    // If both an individual and an object carry the target name, the individual is
                    // used.
                    if (persona != null) {
                        hasHighlights = true;
                        activeIns.Add(persona);
                        this.scDisplay.ActivateSpot(persona, ind, high, null, false);
                        foreach (Consequence con in high.consequences) {
                            consequences.Add(con);
                        }
                    }
                    else if (io != null) {
                        hasHighlights = true;
                        // In the farmhouse, the door stays hidden until the handbook variable is
                        // above 0. Its index and highlight are saved for ActivateDoor. The
                        // deferred door still counts as a highlight, so the method does not end
                        // early.
                        if (curSetting.name == FARMHOUSE_CANVAS_NAME && io.name == "door") {
                            if (VariableAct.diff.GetValue("handbook").AsNumber > 0) {
                                scDisplay.ActivateSpot(io, ind, high, null, false);
                            } else {
                                doorId = ind;
                                this.doorHigh = high;
                                //Door highlight should be activated after the handbook is opened.
                            }
                        } else {
                            scDisplay.ActivateSpot(io, ind, high, null, false);
                        }
                    }
                }
            }
        }

        // With nothing to show, the dialogue is linked to "EndSpyAdvance" and the method ends
        // without waiting for a selection.
        if (!hasHighlights) {
            yield return new WaitForSeconds(.1f);
            scDia.CreateLink("EndSpyAdvance");
            scDisplay.RemoveSpots();
            yield return new WaitForSeconds(.2f);
            yield break;
        }

        // On the day and night canvases, individuals named in the consequences of the shown
        // highlights get an extra spot with index -1, unless they already have one.
        if (curSetting.name == DAY_CANVAS_NAME || curSetting.name == NIGHT_CANVAS_NAME) {
            if (consequences.Count > 0) {
                foreach (Consequence con in consequences) {
                    Individuals c = individuals.Find(it => it.name == con.var);
                    if (c != null) {
                        if (!activeIns.Contains(c)) {
                            scDisplay.ActivateSpot(c, -1, null, null, false);
                        }
                    }
                }
            }
        }

        if (curSetting.name == FARMHOUSE_CANVAS_NAME) {
            // The handbook spot uses index highlights.Count; with 3 highlights it is index 3. It
            // is shown until that index is recorded as selected.
            if (_selectedOptions.Count == 0 || _selectedOptions.Contains(highlights.Count) == false) {
                InteractableObjects handBook = interactableObjects.Find(it => it.name == "handbook");
                scDisplay.ActivateSpot(handBook, highlights.Count, null, null, false);
            }
        }

        yield return new WaitForSeconds(.1f);

        scDisplay.ShowInteraction();

        int found = -1;

        while (found == -1) {
            // Whenever the game is not active during the wait, the handbook index is recorded
            // once. In the farmhouse, the door spot then replaces the handbook spot.
            if (!InGame) {
                yield return 0;
                if (_selectedOptions.Count == 0 || _selectedOptions.Contains(highlights.Count) == false) {
                    _selectedOptions.Add(highlights.Count);
                    if (curSetting.name == FARMHOUSE_CANVAS_NAME) {
                        ActivateDoor();
                    }
                }
                continue;
            }
            if (!scDisplay.interactionActive) {
                scDisplay.ShowInteraction();
            }
            if (InGame && scDisplay.interactionActive) {
                // The override gets the first chance to pick. A result of -1 falls back to the
                // display's own interaction handling.
                if (OnSelectOverride != null) {
                    found = OnSelectOverride(scDisplay.activeSpots);
                }
                if (found == -1) {
                    found = scDisplay.UpdateInteraction();
                }
            }
            yield return 0; // Wait for interaction and selection
        }
        lastwasaction = true;
        scDisplay.ResetHighlightDisplay();
        // found is used as an index into highlights from here on.
        string target = highlights[found].target;
        Individuals isind = individuals.Find(it => it.name == target);
        if (isind != null) {
            target = isind.nature.ToString();
        }
        // Here is the reaction callback
        AudioController.Instance.PlayReaction(isind, "");
        // Recording the pick hides this highlight if the same node is shown again.
        _selectedOptions.Add(found);
        scDia.SetOption(found);
        // Each consequence is added to its variable. Only nonzero ones get feedback, on the
        // matching individual or object, falling back to a random individual of that nature.
        foreach (Consequence con in highlights[found].consequences) {
            VariableAct.diff.AddValue(con.var, con.val);
            if (con.val != 0) {
                Individuals persona = individuals.Find(it => it.name == con.var);
                InteractableObjects io = interactableObjects.Find(it => it.name == con.var);

                if (persona == null) {
                    List<Individuals> inds = individuals.FindAll(it => it.nature.ToString() == con.var);
                    if (inds.Count > 0) {
                        persona = inds[Util.RandInt(0, inds.Count)];
                    }
                }

                if (persona != null) {
                    scDisplay.FeedbackSpot(persona, con.val);
                }
                else if (io != null) {
                    scDisplay.FeedbackSpot(io, con.val);
                }
            }
        }
        // An empty link leaves the dialogue unchanged.
        if (!string.IsNullOrEmpty(highlights[found].link)) {
            scDia.CreateLink(highlights[found].link);
        }
        scDisplay.HideInteraction();
        yield return new WaitForSeconds(.5f);
        if (scDisplay.FeedbackDisplaySpots.Count > 0) {
            foreach (FeedbackLoop spot in scDisplay.FeedbackDisplaySpots) {
                Image img = spot.spot.displayImage;
                // Feedback plays one spot at a time, 0.1 seconds apart, and only on spots that are
                // visible and active.
                if (img != null && img.color.a > 0 && spot.spot.gameObject.activeInHierarchy) {
                    spot.spot.DisplayFeedback(spot.value);
                    yield return new WaitForSeconds(.1f);
                }
            }
        }

        scDisplay.RemoveSpots();
        if (scDisplay.FeedbackDisplaySpots.Count == 0) {
            yield break;
        }
        yield return new WaitForSeconds(.2f);
        // Polls every frame, dropping spots whose feedback has finished, and ends once none are
        // still displaying.
        int count = scDisplay.FeedbackDisplaySpots.Count;
        while (count > 0) {
            List<FeedbackLoop> spotsBeingDisplayed = new List<FeedbackLoop>(scDisplay.FeedbackDisplaySpots);
            for (int f = 0; f < scDisplay.FeedbackDisplaySpots.Count; f++)
                if (!scDisplay.FeedbackDisplaySpots[f].spot.IsDisplayingFeedback)
                    spotsBeingDisplayed.Remove(scDisplay.FeedbackDisplaySpots[f]);
            scDisplay.FeedbackDisplaySpots = spotsBeingDisplayed;
            count = spotsBeingDisplayed.Count;
            yield return 0;
        }

    }
    /// <summary>
    /// Replaces the handbook spot with the door spot, using the index and highlight saved when the
    /// door was deferred.
    /// </summary>
    public void ActivateDoor() {
        scDisplay.RemoveSpot("handbook");
        InteractableObjects io = interactableObjects.Find(it => it.name == "door");
        if(io != null) {
            scDisplay.ActivateSpot(io, doorId, doorHigh, null, false);
        }
        
    }
    public IEnumerator HidePortraits() {
        yield return StartCoroutine(scText.HideText());
    }

    /// <summary>
    /// The active canvas. It stays null until Init finds an active one or the first ChangeCanvases
    /// runs.
    /// </summary>
    GameObject curSetting;
    TextAct scText;

    /// <summary>
    /// Chooses the transition from the pair of current and target canvases and waits for it to
    /// play. Between day and night the crossfade takes 0.3 seconds; from day or night to the barn
    /// or farmhouse the dedicated transitions take 1.25 seconds; leaving the farmhouse uses its
    /// door transition for 1.25 seconds; every other pair uses the classic fade for 0.75 seconds.
    /// </summary>
    IEnumerator ChangeCanvases(GameObject set) {
        print("changing canvas for some reason");
        isTransitionning = true;
        CameffectAct.diff.ChangeEffect(CurrentNode);

        if (curSetting != null) {
            if (OnNewCanvas != null)
                OnNewCanvas(curSetting.name, set.name);
            if (curSetting.name == DAY_CANVAS_NAME) { // if its day canvas
                if (set.name == DAY_CANVAS_NAME) {
                    _transitionsController.CrossFadeTransition();
                    yield return new WaitForSeconds(0.3f);
                } else if (set.name == NIGHT_CANVAS_NAME) {
                    _transitionsController.CrossFadeTransition();
                    yield return new WaitForSeconds(0.3f);
                } else if (set.name == BARN_CANVAS_NAME) {
                    _transitionsController.BarnPointTransition();
                    yield return new WaitForSeconds(1.25f);
                } else if (set.name == FARMHOUSE_CANVAS_NAME) {
                    _transitionsController.FarmhouseTransition();
                    yield return new WaitForSeconds(1.25f);
                } else {
                    _transitionsController.ClassicFade();
                    yield return new WaitForSeconds(0.75f);
                }
            } else if (curSetting.name == NIGHT_CANVAS_NAME) {
                if (set.name == NIGHT_CANVAS_NAME) {
                    _transitionsController.CrossFadeTransition();
                    yield return new WaitForSeconds(0.3f);
                } else if (set.name == DAY_CANVAS_NAME) {
                    _transitionsController.CrossFadeTransition();
                    yield return new WaitForSeconds(0.3f);
                } else if (set.name == BARN_CANVAS_NAME) {
                    _transitionsController.BarnPointTransition();
                    yield return new WaitForSeconds(1.25f);
                } else if (set.name == FARMHOUSE_CANVAS_NAME) {
                    _transitionsController.FarmhouseTransition();
                    yield return new WaitForSeconds(1.25f);
                } else {
                    _transitionsController.ClassicFade();
                    yield return new WaitForSeconds(0.75f);
                }
            } else if (curSetting.name == BARN_CANVAS_NAME) {
                _transitionsController.ClassicFade();
                yield return new WaitForSeconds(0.75f);
            } else if (curSetting.name == ORCHARD_CANVAS_NAME) {
                _transitionsController.ClassicFade();
                yield return new WaitForSeconds(0.75f);
            } else if (curSetting.name == FARMHOUSE_CANVAS_NAME) {
                _transitionsController.FarmhouseDoorTransition();
                yield return new WaitForSeconds(1.25f);
            } else if (curSetting.name == BATTLE_CANVAS_NAME) {
                _transitionsController.ClassicFade();
                yield return new WaitForSeconds(0.75f);
            } else {
                _transitionsController.ClassicFade();
                yield return new WaitForSeconds(0.75f);
            }
        }
        // Reusing the same canvas means a season change. The canvas is disabled for one frame and
        // then re-enabled, so its components go through a disable and an enable.
        if (curSetting && curSetting.name == set.name) { // its the same canvas name therefore
            // we're changing seasons
            curSetting.SetActive(false);
            yield return 0;
            set.SetActive(true);
        }
        else {
            // A different canvas is activated before the old one is turned off.
            set.SetActive(true);
            if (curSetting) {
                curSetting.SetActive(false);
            }
        }
        curSetting = set;
        // Clearing the flag releases the text and highlight coroutines that are waiting on it.
        isTransitionning = false;

        yield return null;
    }

    /// <summary>
    /// Converts the zero-based law index to a one-based localisation key. Iteration 0 gives the
    /// origin text; any other value gives the alternate text. For example, law 2 with iteration 1
    /// gives "law3_alternate".
    /// </summary>
    public string RetrieveLaw(int law, int iteration) {
        if (iteration == 0) {
            return Util.GetLoc("law" + (law + 1).ToString() + "_origin");
        }
        else {
            return Util.GetLoc("law" + (law + 1).ToString() + "_alternate");
        }
    }

    Highlight doorHigh;

    #region CONTROL INTERFACE
    /// <summary>
    /// Both overloads must be called before highlights or text are shown, since the coroutines use
    /// scDisplay and scText directly.
    /// </summary>
    public void SetControl(BackgroundAct display) {
        scDisplay = display;
    }
    public void SetControl(TextAct text) {
        scText = text;
    }

    #endregion

    /// <summary>
    /// A true result from the override counts as input even when the game isn't active. Otherwise,
    /// only Space or a left click in the lower part of the screen counts, and only while InGame.
    /// </summary>
    public bool GetAnyInput() {
        if(OnInputOverride != null && OnInputOverride(true)) {
            return true;
        }
        if ((Input.GetKeyDown(KeyCode.Space) || (Input.GetMouseButtonDown(0) && Input.mousePosition.y <= this._touchYValue))) {
            if(InGame) {
                return true;
            }
        }
        return false;
    }
    #region CALLBACKS
    /// <summary>
    /// Receives true and returns whether it supplies an input.
    /// </summary>
    public Func<bool, bool> OnInputOverride;
    /// <summary>
    /// Receives the old and new canvas names; it is not called on the first canvas change.
    /// </summary>
    public Action<string, string> OnNewCanvas;
    /// <summary>
    /// Receives the active spots and returns a highlight index, or -1 to defer to the display.
    /// </summary>
    public Func<List<SpotAct>, int> OnSelectOverride;
    public Action<Node> OnNewNode;
    /// <summary>
    /// Set by ChangeCanvases and YieldTimeFly, and polled by ShowText, YieldStartNode and
    /// SetAndSelectHighlights.
    /// </summary>
    bool isTransitionning = false;
    bool lastwasaction = false;
    Individuals lastindividual = null;
    /// <summary>
    /// When true, SetAndSelectHighlights also shows highlights that were already chosen.
    /// </summary>
    public bool test = false;
    #endregion
}

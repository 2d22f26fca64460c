using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Yarn;
using System;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the game by itself, logging canvases, nodes, choices and errors, and writes the log to a
/// file at each end or error.
/// </summary>
public class AutoTester : MonoBehaviour {

	public bool autoInput = false;
	bool writing = false;
	public bool continueGame;
	StreamWriter writer = null;
	public GameLoad gameload;
	[Range(0f, 3f)]
	public float maxTimeBetweenInput = 0.8f;
	bool liftFinger = false;
	bool input = false;
	public bool loop = true;
	string contentFile = "";

	string outcome = "";

	public string NodeStart = "";

	int nodenumber = 0;
	int nodeid = -1;
	// Use this for initialization
	void OnEnable () {
		SetUp();
		StartCoroutine(Listen());
	}

	//write to log
	void WriteLine(string line) {
		// The whole log is kept in memory and written only by CloseFile.
		contentFile = contentFile+"\n"+line;
	}

	/// <summary>
	/// Debug keys: N steps forward through the node list and wraps to zero, R repeats the current
	/// node, P or O step back and wrap to the last.
	/// </summary>
	IEnumerator Listen() {
		while (true) {
			yield return null;
			if (Input.GetKeyUp(KeyCode.N)) {
				nodeid ++;
				var nodes = DialogueAct.Instance.nodes;
				if (nodeid == nodes.Count) nodeid = 0;
				DebugNodeTool.Instance.SkipToNode(nodes[nodeid]);
			}
			if (Input.GetKeyUp(KeyCode.R)) {
				var nodes = DialogueAct.Instance.nodes;
				nodeid = Mathf.Clamp(nodeid, 0, nodes.Count);
				DebugNodeTool.Instance.SkipToNode(nodes[nodeid]);
			}

			if (Input.GetKeyUp(KeyCode.P) || Input.GetKeyUp(KeyCode.O)) {
				nodeid --;
				var nodes = DialogueAct.Instance.nodes;
				if (nodeid == -1) nodeid = nodes.Count -1;
				nodeid = Mathf.Clamp(nodeid, 0, nodes.Count);
				DebugNodeTool.Instance.SkipToNode(nodes[nodeid]);
			}
		}
	}
	//Set up text file to write to. To be called every time the game is restarted
	void SetUp() {
		contentFile = "";
		outcome = "";
		//Reset count of nodes visited
		nodenumber = 0;
		//Set it to writing, so it doesn't create another file when canvas changes
		writing = true;
		WriteLine("Animal Farm - Test log ");
		WriteLine("===============================Start of log======================================");
		//Start waiting to set things up
		StartCoroutine("InitLoad");
	}

	//Make sure everything is loaded
	IEnumerator InitLoad() {
		//Make sure start screen is filled in and game has loaded
		yield return new WaitForSeconds(3);
		while (gameload == null) yield return null;
		// Continues a saved game only when both flags are set; without autoInput the game is left
		// at the start screen.
		if (autoInput && continueGame) {
			gameload.LoadGame();
		} else if (autoInput) {
			gameload.LoadNewGame();
		}
		while (ControllerAct.diff == null) yield return null;
		//Listen for the finishing of the other scripts
		Application.logMessageReceived += LogCallback;
		//Change InputOn
		ControllerAct.diff.OnInputOverride += SkipText;
		//Change SelectOn
		ControllerAct.diff.OnSelectOverride += MakeChoice;
		//Listen for new nodes
		DialogueAct.Instance.OnNodePick += NewNode;
		//Listen for new canvases
		ControllerAct.diff.OnNewCanvas += NewCanvas;
		//Listen for Endings
		DialogueAct.Instance.OnEndReach += EndReached;
		ControllerAct.diff.OnNewNode += InitNode;
		VariableAct.diff.OnNewYear += NewYear;
		//Start the skipping text
		if (autoInput)StartCoroutine("ScramblerInput");
	}

	void SetInput () {
		input = false;
		//Stop the skipping
		StopCoroutine("ScramblerInput");
		//Start the skipping again
		StartCoroutine("ScramblerInput");
	}

	/// <summary>
	/// Waits between 30% and 100% of maxTimeBetweenInput, plus 0.01s; at 0.8 that is 0.25 to 0.81
	/// seconds.
	/// </summary>
	IEnumerator ScramblerInput() {
		// WAIT...
		yield return new WaitForSeconds(Util.Rand(0.01f + 0.3f * maxTimeBetweenInput, 0.01f + maxTimeBetweenInput));
		input = true;
	}

	void NewYear(int year) {
		WriteLine("===============================Year "+year+"======================================");
	}

	void EndReached(string t) {
		if (writing) WriteLine("Successfully reached an end!");
		Restart("EndReached");
	}

	void NewCanvas(string oldcanvas, string newcanvas) {
		if (writing) WriteLine("Canvas changed from "+oldcanvas+" to "+newcanvas);
	}

    string NewNode(Node node)
    {
        if (node == null)
        {
            NoNode();
            return "";
        }
        WriteLine("Picked a node");

		// Returning a name replaces the Start node with NodeStart; an empty string keeps the
		// default pick.
		if (node.name == "Start" && !String.IsNullOrEmpty(NodeStart)) return NodeStart;

        return "";
    }

	void InitNode(Node node) {
		if (!writing) return;
		nodenumber ++;
		WriteLine("Opening node "+nodenumber +", "+node.name);
	}

	bool SkipText (bool on) {
		//If autoInput is false, do nothing
		if (!autoInput) return false;
		//If the text has ended, the player can click
		if (input) {
			SetInput();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks one random visible choice with a valid id; returns -1 when nothing is chosen.
	/// </summary>
	int MakeChoice (List<SpotAct> spots) {
		//If autoInput is false, do nothing
		if (!autoInput) return -1;
		List <SpotAct> viable = new List<SpotAct>();

		foreach (SpotAct act in spots) {
			if (!act.showWithoutAction && act.gameObject.activeInHierarchy && act.id > -1) viable.Add(act);
		}
		//If there are no choices available, then no actions are viable
		if (viable.Count == 0) {
			NoAction();
		} else if (input) {
			var act = Util.PickRandom(viable);
			if (writing) WriteLine("Taking action " + act.variable);
			act.SelectedInteractableSpot();
			ControllerAct.diff.scDisplay.scMagnifier.SetUnactive(false, false);
			// Handbook choices open the door and return -1 instead of an id.
			if (act.IsHandbook) {
				ControllerAct.diff.ActivateDoor();
				return -1;
			}
			SetInput();
			return act.id;
		}
		return -1;
	}

	void LogCallback (string condition, string stackTrace, LogType type) {
		if (!writing) return;
		// Only errors and exceptions end a run; warnings and plain logs are ignored.
		if (type == LogType.Exception || type == LogType.Error) {
			WriteLine("===============================BUG!! "+type.ToString()+"======================================");
			WriteLine(condition);	
			WriteLine(stackTrace);	
			Restart("BUG-Exception");
		}
	}
		

	void NoNode() {
		 WriteLine("===============================BUG!! running out of nodes!======================================");
		 Restart("BUG-NoNode");
	}

	void NoAction() {
		 WriteLine("===============================BUG!! no action to perform!======================================");
		 Restart("BUG-NoAction");
	}
		
	void OnApplicationQuit () {
	}

	void CloseFile (string outco) {
		if (!writing) return;
		WriteLine("===============================Closing down - final values======================================");
		foreach (KeyValuePair<string, Value> kvp in VariableAct.diff.Variables) {
			WriteLine(kvp.Key +": "+kvp.Value.AsString);
		}
		WriteLine("===============================End of test - thank you======================================");
		DateTime dateTime = DateTime.Now.ToLocalTime();
         // Slashes and colons are replaced so the date and time can form part of a file name.
         string fileCreationTime = dateTime.ToShortDateString().Replace('/', '-') + "_" + 
                dateTime.ToLongTimeString().Replace(':', '-');
		writer = new StreamWriter(Application.persistentDataPath + "/Test_"+outco+"_"+ fileCreationTime+".txt");
		writer.Write(contentFile);
		writer.Close();
		// Clearing writing makes a second CloseFile call do nothing until SetUp runs again.
		writing = false;
	}

	//Restart the game. 
	void Restart(string outco) {
		// Every handler is removed before the scene reloads, so InitLoad can add them again
		// without doubling them.
		ControllerAct.diff.OnInputOverride -= SkipText;
		ControllerAct.diff.OnSelectOverride -= MakeChoice;
		DialogueAct.Instance.OnNodePick -= NewNode;
		ControllerAct.diff.OnNewCanvas -= NewCanvas;
		DialogueAct.Instance.OnEndReach -= EndReached;
		VariableAct.diff.OnNewYear -= NewYear;
		ControllerAct.diff.OnNewNode -= InitNode;
		Application.logMessageReceived -= LogCallback;
		CloseFile(outco);
		//If the loop is on, load the first scene
		if (loop) {
			SceneManager.LoadScene(0);
			SetUp();
		}
	}
		
}

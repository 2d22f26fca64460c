/*
 * Turns Yarn dialogue source assets into a list of weighted, tag-conditioned nodes and drives a
 * Yarn DialogueRunner through them, drawing each next node at random among those whose conditions
 * hold. InitNodes or RefreshList scan each source text for titles and tags and build one Node per
 * entry. The Node constructor turns those tags into weights, comparisons, a background word and a
 * revisit flag. StartNode picks a node through PickANode, a forced name or the OnNodePick hook,
 * lets ControllerAct prepare the scene, then starts the runner. The runner calls back into
 * RunLine, RunOptions and NodeComplete, and DialogueComplete marks the node visited and calls
 * StartNode again unless unchainNodes is set.
 */
using CsvHelper;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Yarn;
using Yarn.Unity;

/// <summary>
/// Parses one option string of the form 'conditions(consequences): verb', where the verb may be a
/// '[[verb|link]]' pair.
/// </summary>
[Serializable]
public class Highlight
{
    public bool valid;

    public List<Condition> conditions;

    public string target;

    public string mood;

    public string verb;

    public string link;

    public List<Consequence> consequences;

    /// <summary>
    /// Example: 'a,b(c+,d--): [[Go|NodeX]]' gives verb 'Go', link 'NodeX', consequences c +1 and d
    /// -2, and conditions built from 'a' and 'b'. Text after a second colon is ignored, and without
    /// any colon nothing is set, so conditions and consequences stay null.
    /// </summary>
    public Highlight(string raw)
    {
        var parts = raw.Split(':');
        if (parts.Length >= 2)
        {
            verb = parts[1].Trim();
            if (verb.StartsWith("[["))
            {
                var startbrcontent = verb.Substring(2, verb.Length - 2);
                var startbrsplit = startbrcontent.Split('|');
                verb = startbrsplit[0].Trim();
                // Requires a '|' inside the brackets; the last two characters, the closing ']]',
                // are cut from the link.
                link = startbrsplit[1].Substring(0, startbrsplit[1].Length - 2);
            }

            var vals = parts[0].Trim().Split('(');
            consequences = new();
            if (vals.Length == 2)
            {
                // Cuts the last character, the closing ')', then splits the consequence list on
                // commas.
                var parsedctns = vals[1].Trim().Substring(0, vals[1].Length - 1).Split(',');
                foreach (var parsedctn in parsedctns)
                {
                    consequences.Add(new(parsedctn.Trim()));
                }
            }

            var conditions = vals[0].Trim().Split(',');
            this.conditions = new List<Condition>();
            foreach (var cond in conditions)
            {
                this.conditions.Add(new Condition(cond.Trim()));
            }

            // target and mood come from the first condition only; Split always returns at least
            // one entry, so index 0 exists.
            target = this.conditions[0].var;
            mood = this.conditions[0].mood;
        }
    }
}

/// <summary>
/// Reads trailing '+' and '-' marks as a signed count: 'hens++' gives var 'hens' and val 2, 'dogs-'
/// gives val -1.
/// </summary>
[Serializable]
public class Consequence
{
    public string var;

    public float val;

    public Consequence(string raw)
    {
        val = 0;
        // Pluses are stripped before minuses, so 'x-+' ends as var 'x' with val 0, while 'x+-'
        // ends as var 'x+' with val -1.
        while (raw.EndsWith("+")) { val += 1; raw = raw.Substring(0, raw.Length - 1); }
        while (raw.EndsWith("-")) { val -= 1; raw = raw.Substring(0, raw.Length - 1); }
        var = raw;
    }
}

[Serializable]
public class Objective
{
    public string name;

    public ObjectiveType type;

    public string description;

    public Sprite image;

    public Objective()
    {
    }
}

/// <summary>
/// One dialogue node with the tag-derived rules PickANode uses: all its comparison conditions must
/// hold, weight sets its share of the draw, and visited keeps it out of the draw.
/// </summary>
[Serializable]
public class Node
{
    public string name;

    public List<Condition> conditions = new();

    /// <summary>
    /// -1 (from 'max') forces the pick; zero or below never wins a draw against other candidates;
    /// positive values get 10 added in PickANode.
    /// </summary>
    public int weight;

    public int accelerate;

    /// <summary>
    /// Set when the node completes unless toRevisit is set; cleared by ResetNodes.
    /// </summary>
    public bool visited;

    public bool toRevisit;

    /// <summary>
    /// The last plain-word tag that is not the revisit tag; SetBackgroundSetting can replace it.
    /// </summary>
    public string backgroundWithSetting;

    /// <summary>
    /// Name of the source asset; PickANode only draws among nodes from the file of the last
    /// completed node.
    /// </summary>
    public string textFileName;

    public SOAudioSequence audioLink;

    /// <summary>
    /// Tags are space-separated and each one is read by its first character. Example: '+5' sets
    /// weight 5, '-3' weight -3, '!Intro' a not-equal-1 condition on Intro, '$pigs&gt;3' an above-3
    /// condition on $pigs, and 'barn' a plain condition that also becomes the background.
    /// </summary>
    public Node(string textName, string nodeName, string rawTags)
    {
        textFileName = textName;
        name = nodeName;

        if (!string.IsNullOrEmpty(rawTags))
        {
            var tags = rawTags.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Replaces the field's default list; with empty tags the default empty list stays.
            conditions = new List<Condition>();
            foreach (var c in tags)
            {
                var curr = c.Trim();
                // One-character tags are ignored.
                if (curr.Length > 1)
                {
                    if (curr == "max")
                        weight = -1;
                    else if (curr == "min")
                        weight = -10000;
                    else
                    {
                        var type = curr.Substring(0, 1);
                        int start = 0;
                        float val = 0;
                        // A '+' or '-' after the first character sets accelerate and is skipped,
                        // so '++5' still gives weight 5.
                        if (c.Substring(1, 1) == "+")
                        {
                            start = 1;
                            accelerate = 1;
                        }

                        else if (c.Substring(1, 1) == "-")
                        {
                            start = 1;
                            accelerate = -1;
                        }

                        string[] ops;
                        Ope op = Ope.none;
                        string cond = curr.Substring(start + 1);
                        switch (type)
                        {
                            case "+":
                                // A failed parse sets weight to 0, overwriting any earlier weight
                                // tag.
                                int.TryParse(cond, out weight);
                                break;

                            case "-":
                                int.TryParse("-" + cond, out weight);
                                break;

                            case "!":
                                // '!' compares the named variable against 1 with not-equal.
                                this.conditions.Add(new Condition(cond, 1, Ope.notequal));
                                break;

                            default:
                                ops = new string[0];
                                // Operators are tried in this order, so '!=' is found before '='
                                // and '==' before '='. A tag holding '>' is split on '>' even if
                                // it also holds '=', so '$a>=2' yields '$a' and '=2', which fails
                                // to parse and leaves val 0.
                                if (cond.Contains(">")) { ops = new[] { ">" }; op = Ope.above; }
                                else if (cond.Contains("<")) { ops = new[] { "<" }; op = Ope.below; }
                                else if (cond.Contains("!=")) { ops = new[] { "!=" }; op = Ope.notequal; }
                                else if (cond.Contains("==")) { ops = new[] { "==" }; op = Ope.equal; }
                                else if (cond.Contains("=")) { ops = new[] { "=" }; op = Ope.equal; }
                                else
                                {
                                    // With no operator the tag is a setting word: each such tag
                                    // except the revisit tag overwrites backgroundWithSetting, so
                                    // the last one wins; both checks need VariableAct.diff to
                                    // exist.
                                    if (VariableAct.diff != null && curr != VariableAct.diff.RevisitTag)
                                    {
                                        backgroundWithSetting = curr;
                                    }

                                    if (VariableAct.diff != null && curr == VariableAct.diff.RevisitTag)
                                    {
                                        toRevisit = true;
                                    }

                                    // PickANode does not evaluate Ope.none conditions;
                                    // SetBackgroundSetting removes this one by name when the
                                    // background changes.
                                    this.conditions.Add(new Condition(curr, 0, Ope.none));
                                    break;
                                }
                                // The split uses the whole tag, so the variable keeps its first
                                // character; a value must follow the operator, and a failed number
                                // parse leaves val 0.
                                var parsed = curr.Split(ops, StringSplitOptions.RemoveEmptyEntries);
                                float.TryParse(parsed[1], out val);
                                this.conditions.Add(new Condition(parsed[0].Trim(), val, op));
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parameterless form that leaves every field at its default.
    /// </summary>
    public Node()
    {
    }
}

/// <summary>
/// Scene-independent singleton between the Yarn runner and ControllerAct; Init, RefreshList or
/// ClearDisplayList must set runner before StartNode runs.
/// </summary>
public class DialogueAct : DialogueUIBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy their GameObject.
    /// </summary>
    public static DialogueAct Instance;

    [SerializeField] private bool _onStartResetText;

    [SerializeField] private string _defaultCanvas = ControllerAct.DAY_CANVAS_NAME;

    /// <summary>
    /// Every node read from the runner's source texts; rebuilt by InitNodes, extended by
    /// RefreshList.
    /// </summary>
    public List<Node> nodes;

    /// <summary>
    /// When true at DialogueComplete, no next node is started; every node start resets it to false.
    /// </summary>
    public bool unchainNodes;

    private DialogueRunner runner;

    /// <summary>
    /// Chooser from the runner's current option set; SetOption calls it once and then clears it.
    /// </summary>
    private OptionChooser SetSelectedOption;

    /// <summary>
    /// The running node; it stays a draw candidate but gets weight 0.
    /// </summary>
    private Node curNode;

    private List<Highlight> currentOutcomes = new List<Highlight>();

    private ControllerAct _scControl;

    /// <summary>
    /// Optional hook that receives the picked node and may return another node's name to run
    /// instead; an empty result keeps the pick.
    /// </summary>
    public Func<Node, string> OnNodePick;

    private string _lastBackgroundWithSettings = "";

    private bool isLeft;

    private Sprite curSprite;

    /// <summary>
    /// File of the last completed node; PickANode draws only among nodes from this file.
    /// </summary>
    private string _currentTextAssetFile = "";

    private bool _settingTxt = false;

    /// <summary>
    /// Called with the line text when a line ends in '~'.
    /// </summary>
    public Action<string> OnEndReach;

    /// <summary>
    /// One-shot node name from CreateLink, taken by PickANode before any draw.
    /// </summary>
    private string link = "";

    private string _bgTxt = "";

    /// <summary>
    /// Looked up in the scene when missing or destroyed, then cached.
    /// </summary>
    private ControllerAct scControl
    {
        get
        {
            if (_scControl == null)
            {
                _scControl = FindObjectOfType<ControllerAct>();
            }
            return _scControl;
        }
    }

    private void Awake()
    {
        // Runs before the duplicate check, so it also runs in copies that destroy themselves.
        Util.InitLoc();
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            DontDestroyOnLoad(this);
            Instance = this;
        }
    }

    /// <summary>
    /// Runs once: a set runner makes later calls return. RefreshList adds only unlisted nodes, so
    /// serialized nodes keep their state unless _onStartResetText rebuilds the list.
    /// </summary>
    public void Init()
    {
        if (runner != null) return;
        runner = GetComponent<DialogueRunner>();
        RefreshList();
        if (_onStartResetText)
        {
            InitNodes();
        }
    }

    /// <summary>
    /// Rebuilds nodes from scratch, dropping visited flags and background changes, then hands the
    /// list to NodeInformation.
    /// </summary>
    public void InitNodes()
    {
        Debug.Log("[DialogueAct] Initializing Nodes..");
        var sourceText = runner.sourceText;
        nodes = new List<Node>();
        foreach (var tt in sourceText)
        {
            // '.yarn' assets are read as plain text: 'title:' names the node, the words after
            // 'tags:' on that line are collected, and 'colorID:' adds the node, so a header
            // without 'colorID:' is never added.
            if (tt.name.Contains(".yarn"))
            {
                var allLines = tt.text.Split('\n');
                string parsedName = "";
                int nextId = -1;
                string parsedTags = "";
                int nextTagId = -1;
                foreach (string l in allLines)
                {
                    string[] words = l.Trim().Split(' ');
                    for (int i = 0; i < words.Length; i++)
                    {
                        var word = words[i];
                        if (word == "title:")
                            nextId = i + 1;

                        // Titles of two characters or fewer are not taken; the earlier name stays.
                        if (i == nextId && word.Length > 2)
                        {
                            nextId = -1;
                            parsedName = word;
                        }

                        if (word == "tags:")
                            nextTagId = i + 1;

                        if (word == "colorID:")
                        {
                            nextTagId = -1;
                            nodes.Add(new Node(tt.name, parsedName, parsedTags));
                            parsedTags = "";
                        }

                        if (i == nextTagId)
                        {
                            // Advancing the index collects each following word on the line;
                            // one-character words are skipped.
                            nextTagId++;
                            if (word.Length > 1)
                                parsedTags = parsedTags + " " + word;
                        }
                    }
                }
            }
            else
            {
                // Other assets are split on double quotes, where a value sits two pieces after its
                // key: '"title": "Start",' gives title, ': ', Start, ','. The node is added when
                // its tags value is reached, so title must come before tags in each entry.
                var allLines = tt.text.Split('\n');
                string parsedName = "";
                int nextId = -1;
                string parsedTags = "";
                int nextTagId = -1;
                foreach (string l in allLines)
                {
                    string[] words = l.Trim().Split(new[] { "\"" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < words.Length; i++)
                    {
                        var word = words[i];
                        if (word == "title")
                            nextId = i + 2;

                        if (i == nextId && word.Length > 2)
                        {
                            nextId = -1;
                            parsedName = word;
                        }

                        if (word == "tags")
                            nextTagId = i + 2;

                        if (i == nextTagId)
                        {
                            nextTagId = -1;
                            // Empty tags, '"tags": "",', leave the piece ',' at that place, which
                            // this length check skips, so the node gets no tags.
                            if (word.Length > 1)
                                parsedTags = word;
                            nodes.Add(new Node(tt.name, parsedName, parsedTags));
                            parsedTags = "";
                        }
                    }
                }
            }
        }
        NodeInformation.SetUpNewList(nodes);
    }

    public void ClearDisplayList()
    {
        runner = GetComponent<DialogueRunner>();
        InitNodes();
    }

    /// <summary>
    /// Reads every asset in the quoted format, whatever its name, and adds only nodes whose name is
    /// not yet listed, so existing nodes keep visited flags and background changes. The name check
    /// spans all files.
    /// </summary>
    public void RefreshList()
    {
        runner = GetComponent<DialogueRunner>();
        var sourceText = runner.sourceText;
        foreach (var tt in sourceText)
        {
            var allLines = tt.text.Split('\n');
            string parsedName = "";
            int nextId = -1;
            string parsedTags = "";
            int nextTagId = -1;
            foreach (string l in allLines)
            {
                string[] words = l.Trim().Split(new[] { "\"" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < words.Length; i++)
                {
                    var word = words[i];
                    if (word == "title")
                        nextId = i + 2;

                    if (i == nextId && word.Length > 2)
                    {
                        nextId = -1;
                        parsedName = word;
                    }

                    if (word == "tags")
                        nextTagId = i + 2;

                    if (i == nextTagId)
                    {
                        nextTagId = -1;
                        if (word.Length > 1)
                            parsedTags = word;

                        bool found = false;
                        foreach (var n in nodes)
                        {
                            if (n.name == parsedName)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        { nodes.Add(new Node(tt.name, parsedName, parsedTags)); }
                        parsedTags = "";
                    }
                }
            }
        }
        NodeInformation.SetUpNewList(nodes);
    }

    /// <summary>
    /// Selection order: a forced name or PickANode, then the OnNodePick override, then the fallback
    /// 'EndSpyAdvance'. An override naming no node also falls back; if the fallback is missing too,
    /// nothing starts.
    /// </summary>
    public void StartNode(string forceEvent = "")
    {
        if (scControl == null) return;
        if (nodes.Count == 0) InitNodes();
        curNode = string.IsNullOrEmpty(forceEvent) ? PickANode() : nodes.Find(it => it.name == forceEvent);
        if (OnNodePick != null)
        {
            var over = OnNodePick.Invoke(curNode);
            if (!string.IsNullOrEmpty(over))
                curNode = nodes.Find(it => it.name == over);
        }

        if (curNode == null)
            curNode = nodes.Find(it => it.name == "EndSpyAdvance");

        if (curNode != null)
        {
            SaveBackgroundState();
            // When InitNode returns true, the runner starts only after ControllerAct's
            // YieldStartNode coroutine finishes; otherwise the center highlight is shown and the
            // runner starts at once.
            if (scControl.InitNode(curNode))
            {
                StartCoroutine("YieldStartNode");
            }
            else
            {
                scControl.HighlightNodeCenter();
                unchainNodes = false;

                runner.StartDialogue(curNode.name);
            }
        }
    }

    /// <summary>
    /// Marks the finished node visited unless it is a revisit node and stores true under its name
    /// in VariableAct.diff, where '!' tags can test it. Its file becomes the pool for the next
    /// draw. A jump to a listed node makes that node current and runs ControllerAct's start
    /// sequence before the base class continues.
    /// </summary>
    public override IEnumerator NodeComplete(string nextNode)
    {
        //END RUNNING NODE
        if (curNode != null)
        {
            _currentTextAssetFile = curNode.textFileName;
            if (!curNode.toRevisit)
            {
                curNode.visited = true;
                VariableAct.diff.SetValue(curNode.name, new Value(true));
            }
        }

        // A node that ends without a jump names no next node: the node that ran stays current.
        var next = nodes.Find(it => it.name == nextNode);

        if (next != null)
        {
            curNode = next;
            SaveBackgroundState();
            if (scControl.InitNode(curNode))
            {
                yield return StartCoroutine(scControl.YieldStartNode());
            }
        }

        unchainNodes = false;

        yield return base.NodeComplete(nextNode);
    }

    /// <summary>
    /// Needs curNode set. A node with its own background updates the remembered one; a node without
    /// one republishes the node list.
    /// </summary>
    private void SaveBackgroundState()
    {
        if (!string.IsNullOrEmpty(curNode.backgroundWithSetting))
        {
            _lastBackgroundWithSettings = curNode.backgroundWithSetting;
        }
        else
        {
            if (!string.IsNullOrEmpty(_lastBackgroundWithSettings))
            {
                NodeInformation.SetUpNewList(nodes);
            }
            else
            {
                NodeInformation.SetUpNewList(nodes);
            }
        }
    }

    /// <summary>
    /// Only the first node with that name changes: its old background condition is removed, and one
    /// frame later the new background is set, added as a plain condition and the list republished.
    /// Removal stops at the first match, so a second condition with the same word stays.
    /// </summary>
    public void SetBackgroundSetting(string nodeName, string background)
    {
        StartCoroutine(DoSet());
        IEnumerator DoSet()
        {
            foreach (var node in nodes)
            {
                if (nodeName == node.name)
                {
                    var oldBackground = node.backgroundWithSetting;
                    if (!string.IsNullOrEmpty(node.backgroundWithSetting))
                    {
                        foreach (var c in node.conditions)
                        {
                            if (c.var == oldBackground)
                            {
                                node.conditions.Remove(c);
                                break;
                            }
                        }
                    }
                    yield return 0;
                    node.backgroundWithSetting = background;
                    node.conditions.Add(new Condition(background, 0, Ope.none));
                    NodeInformation.SetUpNewList(nodes);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Started by name from StartNode; starts the runner on curNode after ControllerAct's start
    /// sequence finishes.
    /// </summary>
    private IEnumerator YieldStartNode()
    {
        yield return StartCoroutine(scControl.YieldStartNode());
        unchainNodes = false;
        runner.StartDialogue(curNode.name);
    }

    public void CreateLink(string newlink)
    {
        link = newlink;
    }

    private Node PickANode()
    {
        int max = 0;
        List<Node> extracted = new List<Node>();
        List<int> bounds = new List<int>();
        List<int> boundsMin = new List<int>();

        // A link set through CreateLink beats the weighted draw whenever it names an existing
        // node. It is used once.
        if (!string.IsNullOrEmpty(link))
        {
            // If no node has this name, link stays set and is tried again on every later pick.
            var n = nodes.Find(it => it.name == link);
            if (n != null)
            {
                link = null;
                return n;
            }
        }

        ControllerAct.diff.ClearSelected();
        foreach (Node node in nodes)
        {
            // Only nodes from the last completed node's file compete; until a node completes, the
            // file name compared is empty.
            if (_currentTextAssetFile == node.textFileName)
            {
                // Visited nodes start out invalid, and once a condition fails the rest are
                // skipped, so all conditions must hold.
                bool valid = !node.visited;
                if (node.conditions.Count > 0 & valid)
                {
                    foreach (Condition cond in node.conditions)
                    {
                        if (valid && cond.operation != Ope.none)
                        {
                            var key = cond.var;
                            var vart = cond.val;
                            // '$any' and '$all' expand to the five stock variables; any other name
                            // is read as itself.
                            var vars = key == "$any" || key == "$all" ?
                                new List<string>() { "$horses", "$pigs", "$hens", "$sheep", "$dogs" } :
                                new List<string>() { key };
                            bool checkSingle = false;
                            bool isAll = key == "$all";
                            // Example, '$any>3' with $horses 2 and $pigs 5: horses fails, pigs
                            // passes and sets checkSingle, the rest are skipped, and valid ends
                            // true.
                            foreach (var fk in vars)
                            {
                                Value val;
                                val = VariableAct.diff.GetValue(fk);
                                // For "$any", checkSingle stops further checks once one stock
                                // variable passes, so the condition holds if any of the five does;
                                // for "$all" a failed one stops them, so all five must pass.
                                if (isAll ? valid : !checkSingle)
                                {
                                    var val1 = val.AsNumber;
                                    switch (cond.operation)
                                    {
                                        case Ope.above:
                                            valid = val1 > vart;
                                            if (valid) { checkSingle = true; } continue;

                                        case Ope.below:
                                            valid = val1 < vart;
                                            if (valid) { checkSingle = true; } continue;

                                        case Ope.equal:
                                            valid = val1 == vart;
                                            if (valid) { checkSingle = true; } continue;

                                        case Ope.notequal:
                                            valid = val1 != vart;
                                            if (valid) { checkSingle = true; }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (valid)
                {
                    // 'max' nodes win at once; the first valid one in list order is returned.
                    if (node.weight == -1)
                    {
                        return node;
                    }

                    // Positive weights get 10 added, so '+5' gives 15; zero, negative and 'min'
                    // weights become 0.
                    int weight = 0;
                    if (node.weight > 0)
                    {
                        weight = Mathf.Clamp(10 + node.weight, 0, 100000);
                    }
                    else
                    {
                        weight = Mathf.Clamp(node.weight, 0, 100000);
                    }

                    if (node == curNode) { weight = 0; }
                    extracted.Add(node);
                    bounds.Add(weight);
                    boundsMin.Add(max);
                    max += weight;
                }
            }
        }

        // A single candidate is returned even with weight 0, so the running node can repeat when
        // it is alone.
        if (extracted.Count > 0 && extracted.Count == 1)
        {
            return extracted[0];
        }


        // Each candidate owns the range from boundsMin up to boundsMin + weight, end excluded.
        // Example: weights 15, 12, 0 give starts 0, 15, 27 and max 27; a roll of 20 picks the
        // second, and the weight-0 node's empty range is never hit. With max 0 and several
        // candidates, none is picked.
        if (max > 0)
        {
            var rand = Util.RandInt(0, max);
            for (int i = 0; i < bounds.Count; i++)
            {
                var min = boundsMin[i];
                var mx = boundsMin[i] + bounds[i];
                if (rand >= min && rand < mx)
                {
                    return extracted[i];
                }
            }
        }
        Debug.Log("[PICKNODE] Picked no node!");
        return null;
    }

    /// <summary>
    /// Trailing markers are stripped in the order '&amp;', '*', '~'. '&amp;' makes ShowText wait,
    /// '*' also hides characters, and '~' clears visited flags, shows the end screen, passes the
    /// rest to OnEndReach and shows no line. So 'Hi*&amp;' uses both markers, but 'Hi&amp;*' keeps
    /// the '&amp;' in the text.
    /// </summary>
    public override IEnumerator RunLine(Line line)
    {
        yield return 0;
        var text = line.text.Trim();
        var wait = false;
        if (text.EndsWith("&")) { wait = true; text = text.Substring(0, text.Length - 1); }
        var hideCharacters = false;
        if (text.EndsWith("*")) { hideCharacters = true; wait = true; text = text.Substring(0, text.Length - 1); }
        if (text.EndsWith("~")) { ResetNodes(); text = text.Substring(0, text.Length - 1); MenuController.Instance.ShowEndScreen(); Debug.Log("[DIAlOGUE] Resetting!"); if (OnEndReach != null) OnEndReach.Invoke(text); yield break; }
        string name = "narrator";
        // 'Farmer: Hello' shows 'Hello' spoken by 'Farmer'; text after a second colon is dropped,
        // and lines without a colon belong to 'narrator'.
        if (text.Contains(":"))
        {
            var splitted = text.Split(':');
            text = splitted[1].Trim();
            name = splitted[0].Trim();
        }
        yield return StartCoroutine(scControl.ShowText(name, text, wait, hideCharacters));
    }

    /// <summary>
    /// Clears only the visited flags; the values stored under node names in VariableAct.diff stay,
    /// so '!' conditions still see them.
    /// </summary>
    public void ResetNodes()
    {
        foreach (var node in nodes) { node.visited = false; }
    }

    public override IEnumerator RunCommand(Command command)
    {
        var parts = command.text.Split(' ');
        var action = parts[0].Trim();
        yield break;
    }

    /// <summary>
    /// Each option string becomes a Highlight passed to ControllerAct with this object; the chooser
    /// is kept for SetOption.
    /// </summary>
    public override IEnumerator RunOptions(Options optionsCollection, OptionChooser optionChooser)
    {
        currentOutcomes = new List<Highlight>();
        foreach (string txt in optionsCollection.options)
        {
            var clean = txt.Trim();
            currentOutcomes.Add(new Highlight(clean));
        }
        SetSelectedOption = optionChooser;

        yield return StartCoroutine(scControl.SetAndSelectHighlights(currentOutcomes, this));
    }

    /// <summary>
    /// Must be called once per option set: the chooser is cleared after use, and a second call
    /// invokes a null delegate and throws.
    /// </summary>
    public void SetOption(int selectedOption)
    {
        SetSelectedOption(selectedOption);
        SetSelectedOption = null;
    }

    public override IEnumerator DialogueStarted()
    {
        yield break;
    }

    /// <summary>
    /// Marks the last node visited as NodeComplete does and hides portraits. Then, unless
    /// unchainNodes was set during the dialogue, it waits one frame and starts the next node, so
    /// nodes chain until none starts.
    /// </summary>
    public override IEnumerator DialogueComplete()
    {
        if (curNode != null)
        {
            //END RUNNING NODE
            if (!curNode.toRevisit)
            {
                curNode.visited = true;
                VariableAct.diff.SetValue(curNode.name, new Value(true));
            }
            yield return StartCoroutine(scControl.HidePortraits());
        }

        if (unchainNodes) yield break;
        yield return 0;
        StartNode();
    }
}

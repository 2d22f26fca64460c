// Stand-in for Yarn Spinner 0.9's Yarn.Unity.DialogueRunner: reads .yarn story text and runs nodes through a DialogueUIBehaviour.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Yarn.Unity
{
    public class DialogueRunner : MonoBehaviour
    {
        public TextAsset[] sourceText;

        public VariableStorageBehaviour variableStorage;

        public DialogueUIBehaviour dialogueUI;

        private struct BodyLine
        {
            public int indent;
            public string text;
        }

        private class Option
        {
            public string text;
            public string target;
            public int bodyStart, bodyEnd;
        }

        private Dictionary<string, List<BodyLine>> nodes;
        private Coroutine run;
        private string jump;
        private bool ended;

        private static readonly Regex SetCommand = new Regex(@"^set\s+(\$?\w+)\s*(?:to|=)\s*(.+)$");

        /// <summary>Stops a dialogue that is running, then runs the story from startNode.</summary>
        public void StartDialogue(string startNode)
        {
            if (run != null) StopCoroutine(run);
            nodes = ReadNodes();
            run = StartCoroutine(RunDialogue(startNode));
        }

        /// <summary>Nodes of every source text: "key: value" headers, "---", the body, "===".</summary>
        private Dictionary<string, List<BodyLine>> ReadNodes()
        {
            var result = new Dictionary<string, List<BodyLine>>();
            foreach (var asset in sourceText)
            {
                string title = null;
                List<BodyLine> body = null;
                foreach (var raw in asset.text.Split('\n'))
                {
                    var line = raw.TrimEnd('\r');
                    var trimmed = line.Trim();
                    if (body == null)
                    {
                        if (trimmed == "---") body = new List<BodyLine>();
                        else if (trimmed.StartsWith("title:")) title = trimmed.Substring(6).Trim();
                    }
                    else if (trimmed == "===")
                    {
                        result[title] = body;
                        title = null;
                        body = null;
                    }
                    else if (trimmed.Length > 0 && !trimmed.StartsWith("//"))
                    {
                        body.Add(new BodyLine { indent = line.Length - line.TrimStart().Length, text = trimmed });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// NodeComplete(next) follows each jump; a node that ends without one gets NodeComplete(null).
        /// When the UI's RunOptions returns with no option chosen, the dialogue ends without NodeComplete.
        /// DialogueComplete comes last.
        /// </summary>
        private IEnumerator RunDialogue(string node)
        {
            yield return dialogueUI.DialogueStarted();
            while (node != null)
            {
                if (!nodes.TryGetValue(node, out var body))
                {
                    Debug.LogError("[Yarn] No node named " + node);
                    break;
                }
                jump = null;
                ended = false;
                yield return RunBlock(body, 0, body.Count);
                if (ended) break;
                yield return dialogueUI.NodeComplete(jump);
                node = jump;
            }
            // The UI may start the next dialogue from DialogueComplete, so this run no longer counts as running.
            run = null;
            yield return dialogueUI.DialogueComplete();
        }

        private IEnumerator RunBlock(List<BodyLine> lines, int start, int end)
        {
            int i = start;
            while (i < end && jump == null && !ended)
            {
                var text = lines[i].text;
                // Options show where they stand in the node; in Yarn Spinner, [[text|node]]
                // options are gathered and shown when the node ends.
                if (IsOption(text))
                {
                    // Consecutive options at one indent form a group; a "->" option owns the deeper lines below it.
                    var group = new List<Option>();
                    int indent = lines[i].indent;
                    while (i < end && lines[i].indent == indent && IsOption(lines[i].text))
                    {
                        var t = lines[i].text;
                        var option = new Option();
                        i++;
                        if (t.StartsWith("->"))
                        {
                            option.text = t.Substring(2).Trim();
                            option.bodyStart = i;
                            while (i < end && lines[i].indent > indent) i++;
                            option.bodyEnd = i;
                        }
                        else
                        {
                            var inner = t.Substring(2, t.Length - 4);
                            var bar = inner.IndexOf('|');
                            option.text = inner.Substring(0, bar).Trim();
                            option.target = inner.Substring(bar + 1).Trim();
                        }
                        group.Add(option);
                    }
                    var texts = new List<string>();
                    foreach (var o in group) texts.Add(o.text);
                    int chosen = -1;
                    yield return dialogueUI.RunOptions(new Options { options = texts }, index => chosen = index);
                    if (chosen < 0)
                    {
                        ended = true;
                        yield break;
                    }
                    var pick = group[chosen];
                    if (pick.target != null) jump = pick.target;
                    else yield return RunBlock(lines, pick.bodyStart, pick.bodyEnd);
                    continue;
                }
                i++;
                if (text.StartsWith("[[") && text.EndsWith("]]"))
                {
                    jump = text.Substring(2, text.Length - 4).Trim();
                }
                else if (text.StartsWith("<<") && text.EndsWith(">>"))
                {
                    var inner = text.Substring(2, text.Length - 4).Trim();
                    // Only a literal may follow set here; Yarn Spinner evaluates an expression
                    // such as $a + 1, which ParseValue's float.Parse rejects with an exception.
                    var set = SetCommand.Match(inner);
                    if (set.Success)
                    {
                        var name = set.Groups[1].Value;
                        variableStorage.SetValue(name.StartsWith("$") ? name : "$" + name, ParseValue(set.Groups[2].Value.Trim()));
                    }
                    else
                    {
                        // Any other command, <<if>>, <<else>> and <<endif>> included, goes to the
                        // UI here, while Yarn Spinner runs those conditions itself.
                        yield return dialogueUI.RunCommand(new Command { text = inner });
                    }
                }
                else
                {
                    yield return dialogueUI.RunLine(new Line { text = text });
                }
            }
        }

        private static bool IsOption(string text)
        {
            return text.StartsWith("->") || (text.StartsWith("[[") && text.EndsWith("]]") && text.Contains("|"));
        }

        /// <summary>"quoted text", true/false or a number.</summary>
        private static Value ParseValue(string literal)
        {
            if (literal.Length >= 2 && literal.StartsWith("\"") && literal.EndsWith("\""))
                return new Value(literal.Substring(1, literal.Length - 2));
            if (literal == "true" || literal == "false") return new Value(literal == "true");
            return new Value(float.Parse(literal, CultureInfo.InvariantCulture));
        }
    }
}

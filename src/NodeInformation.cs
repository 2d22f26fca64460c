/*
 * Holds static lists of node names, backgrounds and audio that share indexes with NodesList.
 * SetUpNewList rebuilds them from a node list. UniqueBackground is never cleared, so it keeps
 * collecting distinct backgrounds across calls.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NodeInformation
{
    public static List<string>    NodeName       = new List<string>();
    public static List<string>    NodeBackground = new List<string>();
    public static List<SOAudioSequence> NodesAudio     = new List<SOAudioSequence>();
    public static List<Node>      NodesList      = new List<Node>();

    public static List<string> UniqueBackground = new List<string>();

    public static void SetUpNewList(List<Node> nodes)
    {
        NodesList.Clear();
        NodeName.Clear();
        NodeBackground.Clear();
        NodesAudio.Clear();
        foreach (var node in nodes)
        {
            NodesAudio.Add(node.audioLink);
            NodeName.Add(node.name);
            NodeBackground.Add(node.backgroundWithSetting);
            // Contains keeps each background string in UniqueBackground only once, even across
            // separate loads.
            if (!UniqueBackground.Contains(node.backgroundWithSetting))
            {
                UniqueBackground.Add(node.backgroundWithSetting);
            }
        }

        // Stores a copy, so NodesList is not the caller's list object.
        NodesList = new List<Node>(nodes);
    }
}

/*
 * Forces stored variables to meet each branch condition of a node, then starts that node by name
 * through DialogueAct, so a node can be reached directly. A lazily cached lookup exposes the
 * scene's single instance.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DebugNodeTool : MonoBehaviour
{
    private static DebugNodeTool _instance;

    public static DebugNodeTool Instance
    {
        get
        {
            // Finds the scene object on first use and caches it; while none exists, the search
            // repeats on each access.
            if (_instance == null) _instance = FindObjectOfType<DebugNodeTool>();
            return _instance;
        }
    }

    public void SkipToNode(Node node)
    {
        // A null node changes nothing and starts nothing.
        if (node == null) return;

        // Apply necessary variable changes given node branching
        // Assumes necessary variables have already been committed to
        var branchConds = new List<Condition>(node.conditions);

        if (branchConds.Count > 0)
        {
            foreach (Condition c in branchConds)
            {
                // Each condition's variable is read as a number and moved just enough to pass; for
                // example, above 5 with value 3 becomes 6.
                float currVal = VariableAct.diff.GetValue(c.var).AsNumber;
                float passThreshold = c.val;
                switch (c.operation)
                {
                    case Ope.above:
                        if (currVal <= passThreshold) currVal = passThreshold + 1;
                        break;

                    case Ope.below:
                        if (currVal >= passThreshold) currVal = passThreshold - 1;
                        break;

                    case Ope.equal:
                        if (currVal != passThreshold) currVal = passThreshold;
                        break;

                    case Ope.notequal:
                        // Equal to threshold 2 becomes 3.
                        if (currVal == passThreshold) currVal = passThreshold + 1;
                        break;

                    case Ope.between:
                        // Treats the range as threshold inclusive to secondval exclusive, and
                        // moves any value outside it to threshold.
                        if (currVal < passThreshold || currVal >= c.secondval) currVal = passThreshold;
                        break;
                }
                // The value is written back even when it already passed.
                VariableAct.diff.SetValue(c.var, new Yarn.Value(currVal));
            }
        }

        // Do node stuff
        DialogueAct.Instance.StartNode(node.name);
    }
}

/*
 * Builds a debug menu of chapter buttons, one per configured section, where each button starts
 * dialogue at the first node of its section. ShowDebugOptions hides the other menu objects, shows
 * the chapter holder and calls SelectChapter. SelectChapter creates the buttons only on its first
 * call and reuses them afterwards. HideDebug reverses the visibility changes, so the two are meant
 * to be called as a pair.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct SectionNodes
{
    public string name;
    public List<string> nodes;     
    
    public SectionNodes(string s, List<string> n)
    {
        name = s;
        // Copies the incoming list, so later changes to the caller's list do not reach this
        // section.
        nodes = new List<string>(n);
    }
}

public class DebugNodesJump : MonoBehaviour
{
    [SerializeField]
    private GameObject _buttonPrefab;
    [SerializeField]
    RectTransform _buttonChapterParent;
    [SerializeField]
    private GameObject[] _otherMenuObjects;
    [SerializeField]
    private GameObject _chaptersHolder;
    
    [SerializeField]
    private List<SectionNodes> _sections;

    private List<GameObject> _spawnChapterButtons = new List<GameObject>();
    private List<GameObject> _spawnNodesButtons = new List<GameObject>();
    
    public void SelectChapter()
    {
        _chaptersHolder.SetActive(true);
        
        // Buttons are spawned only while the list is empty, so opening the menu again does not
        // create duplicate buttons.
        if (_spawnChapterButtons.Count == 0)
        {
            foreach (var sn in _sections)
            {
                var r = Instantiate(_buttonPrefab);

                r.GetComponent<RectTransform>().parent = _buttonChapterParent;
                r.GetComponentInChildren<TextMeshProUGUI>().text = sn.name;
                r.GetComponent<RectTransform>().localScale = Vector3.one;
                
                // The listener captures the section's node list and jumps to its first entry, so
                // each section needs at least one node.
                r.GetComponent<Button>().onClick.AddListener(delegate { GoToNode(sn.nodes[0]); });
                _spawnChapterButtons.Add(r);   
            }
        }
    }

    public void ShowDebugOptions()
    {
        foreach (GameObject o in _otherMenuObjects)
        {
            o.SetActive(false);
        }

        _chaptersHolder.SetActive(true);
        SelectChapter();
    }

    public void HideDebug()
    {
        _chaptersHolder.SetActive(false);
        
        foreach (GameObject o in _otherMenuObjects)
        {
            o.SetActive(true);
        }
    }
    public void GoToNode(string name)
    {
        // The null-conditional call does nothing when no DialogueAct instance exists.
        DialogueAct.Instance?.StartNode(name);
    }

}

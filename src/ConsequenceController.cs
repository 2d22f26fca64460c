/*
 * Shows up and down consequence entries: each ShowPositive or ShowNegative call matches a name
 * against the portrait list and fills the next free slot on its side, so slots fill in call order.
 * The counters keep that position between calls until HideConsequences, which also runs on enable,
 * resets them and hides every slot and both arrows.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsequenceController : MonoBehaviour
{
    private static ConsequenceController _instance;
    public static ConsequenceController Instance
    {
        get
        {
            // The lookup is lazy and happens on first access; if no instance exists in the loaded
            // scenes, the field stays null and the search is retried on every access.
            if (_instance == null)
            {
                _instance = FindObjectOfType<ConsequenceController>();
            }

            return _instance;
        }
    }

    [SerializeField] private SOPortraits _portraits;

    [SerializeField] private Image _upArrow;
    [SerializeField] private GameObject[] _positiveGameObjects;
    
    [SerializeField] private Image _downArrow;
    [SerializeField] private GameObject[] _negativeGameObjects;

    public bool StaticConsequenceDisplay;
    public bool HideStaticConsequences;

    /// <summary>
    /// Index of the next free positive slot, which equals the number of positive entries shown
    /// since the last reset.
    /// </summary>
    private int _posCounter = 0;
    private int _negCounter = 0;

    void OnEnable()
    {
        HideConsequences();
    }

    public void ShowPositive(string name, float value)
    {
        foreach (var portrait in _portraits.Portraits)
        {
            if (portrait.Name == name)
            {
                // With three slots, a fourth matching call arrives with the counter at 3 and is
                // dropped.
                if (_posCounter < _positiveGameObjects.Length)
                {
                    _positiveGameObjects[_posCounter].GetComponent<ConsequenceDisplay>().ShowPortrait(portrait.Name, value);
                    _posCounter++;
                    break;
                }
                else
                {
                    break; //avoids too many entries breaking the code, but also hides entries after more than [Length] have been added
                }
            }
        }
        
        // The arrow is enabled even when no portrait matched the name or all slots were full.
        _upArrow.enabled = true; 
    }

    public void ShowNegative(string name, float value)
    {
        foreach (var portrait in _portraits.Portraits)
        {
            if (portrait.Name == name)
            {
                if (_negCounter < _negativeGameObjects.Length)
                {
                    _negativeGameObjects[_negCounter].GetComponent<ConsequenceDisplay>().ShowPortrait(portrait.Name, value);
                    _negCounter++;
                    break;
                }
                else
                {
                    break; //same as ShowPositive
                }
            }
        }
        
        _downArrow.enabled = true; 
    }

    public void HideConsequences()
    {
        // Zeroing the counters makes the next Show calls fill slots again from index 0.
        _posCounter = 0;
        _negCounter = 0;
        _upArrow.enabled = false;
        _downArrow.enabled = false;

        for (int i = 0; i < _negativeGameObjects.Length; i++)
        {
            _negativeGameObjects[i].GetComponent<ConsequenceDisplay>().HidePortrait();
        }

        for (int i = 0; i < _positiveGameObjects.Length; i++)
        {
            _positiveGameObjects[i].GetComponent<ConsequenceDisplay>().HidePortrait();
        }
    }
}

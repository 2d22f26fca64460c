/*
 * Yarn variable storage that also applies game rules. Every name is normalised to a "$" prefix,
 * and SetValue runs side effects for the year, risk and battle-count variables. It clamps
 * character health and configured ranges, pushes the stored number to any SpotAct observers and
 * raises a visual update event. Observers register through SetObserver and are wiped along with
 * the variables by Clear and ResetToDefaults; diff finds the scene instance on first use and
 * caches it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Yarn;
using Yarn.Unity;
using Random = UnityEngine.Random;

using Value = Yarn.Value;
using UnityEngine.UI;

/// <summary>
/// Range rule for every variable whose name contains variableName. SetValue clamps to [minValue,
/// maxValue], and with checkNegative it also stores values at or below zero as 0 after the first
/// matching write.
/// </summary>
[System.Serializable]
public struct MaxValues
{
    public string variableName;
    public int maxValue;
    public int minValue;
    public bool checkNegative;
    [HideInInspector] public bool variableChecked;

    public MaxValues(string name, int maxValue, int minValue, bool negative, bool varChecked)
    {
        variableName = name;
        this.maxValue = maxValue;
        this.minValue = minValue;
        checkNegative = negative;
        variableChecked = varChecked;
    }
}


public class VariableAct : VariableStorageBehaviour
{
    /// <summary>
    /// Cache behind diff.
    /// </summary>
    private static VariableAct _diff;
    /// <summary>
    /// Cap for variables named after an individual; see SetValue.
    /// </summary>
    [SerializeField] private float _maxHealth = 5f;

    [SerializeField] private SOTrackVariable[] _defaultVariables;
    /// <summary>
    /// SpotAct lists keyed by the "$"-prefixed variable name; each stored change is pushed to them
    /// as a number.
    /// </summary>
    private Dictionary<string, List<SpotAct>> observers = new Dictionary<string, List<SpotAct>>();
    //Custom values (based on a link thing)

    private Dictionary<string, Value> variables = new Dictionary<string, Value>(); 

    [SerializeField] private MaxValues[] _variableMaxValues;
    [SerializeField] private SOEvent _visualUpdateEvent;
    [SerializeField] private SOEvent _atRiskEvent;
    [SerializeField] private string _riskVariableName;
    /// <summary>
    /// Rounded copy of "$year", kept in step by SetValue.
    /// </summary>
    public int Year; //For Level checker, no need for save
    
    [Header("Battle Tags")]
    [SerializeField] private string _counterTag;
    [SerializeField] private string _humanCountTag;
    
    
    //New vars
    public bool NewGame;
    public string _revisitTag;

    /// <summary>
    /// Copy of the last value written to the _counterTag variable; the Set flags only ever become
    /// true in this class.
    /// </summary>
    [HideInInspector] public float BattleCounter;
    [HideInInspector] public bool BattleCounterSet;
    [HideInInspector] public bool BattleHumanCountSet;
    
    
    
    // Hide this, as it's only for debugging
    [Header("Optional debugging tools")]
    public Text debugTextView;

    /// <summary>
    /// Raised with the rounded year on every write to "$year", even when the value is unchanged.
    /// </summary>
    public System.Action<int> OnNewYear;

    /// <summary>
    /// This is the accessor for the variables.
    /// </summary>
    /// <value>The variables.</value>
    public Dictionary<string, Value> Variables => variables;

    /// <summary>
    /// Finds the first VariableAct in the scene on first use and caches it.
    /// </summary>
    public static VariableAct diff
    {
        get
        {
            if (_diff == null)
            {
                _diff = FindObjectOfType<VariableAct>();
            }

            return _diff;
        }
    }

    public string RevisitTag => _revisitTag;

    public void Init()
    {
        ResetToDefaults();
    }
    
    /// <summary>
    /// Reset all variables to the default values.
    /// </summary>
    public override void ResetToDefaults()
    {
        // Clear also drops observers, so SpotActs have to register again after a reset.
        Clear();

        foreach (SOTrackVariable defaultVariable in _defaultVariables)
        {
            // Defaults are stored under "$"-prefixed names and pass through SetValue's clamping
            // and observer rules.
            SetValue("$"+defaultVariable.name, new Value(defaultVariable.value));
        }
    }

    /// <summary>
    /// Accepts names with or without "$".
    /// </summary>
    public bool HasValue(string variableName)
    {
        if (!variableName.StartsWith("$"))
        {
            variableName = "$" + variableName;
        }
        
        return variables.ContainsKey(variableName);
    }

    /// <summary>
    /// Sets the value of the variable.
    /// </summary>
    /// <param name="variableName">A string that names the variable to set.</param>
    /// <param name="value">A Value object that represents the variable's value.</param>
    public override void SetValue(string variableName, Value value)
    {
        //starting symbol
        if (!variableName.StartsWith("$"))
        {
            variableName = "$" + variableName;
        }
        
        // Read before any write so an unchanged value can be told apart below.
        Value prevVal = GetValue(variableName);
        // Year side effects run on every write, before the change check and clamping.
        if (variableName.Equals("$year"))
        {
            Year = Mathf.RoundToInt(value.AsNumber);
            OnNewYear?.Invoke(Year);
        }

        // Any name containing _riskVariableName raises the risk event, whether or not the value
        // changed.
        if (variableName.Contains(_riskVariableName))
        {
            _atRiskEvent?.Invoke();
        }

        string nameNoDollar = variableName.Substring(1);
        if (nameNoDollar == _counterTag)
        {
            BattleCounter = value.AsNumber;
            BattleCounterSet = true;
        }

        // The human-count variable is stored right away, before the change check, and the battle
        // background, if present, receives the round number.
        if (nameNoDollar == _humanCountTag)
        {
            BattleHumanCountSet = true;
            variables[variableName] = new Value(value);
            SpiderwebBattleBackground.Instance?.HumanRoundNumber(value.AsNumber);
        }
        
        // Only a changed value reaches the clamping rules; branches that write a clamped value
        // return early, which skips _visualUpdateEvent.
        if (!prevVal.Equals(value))
        {
            if (value.AsNumber > _maxHealth)
            {
                string targetCharacter = nameNoDollar;
                // Health cap: with _maxHealth 5, writing 8 to a variable named after an
                // individual's name or nature stores 5 and passes 5 to its observers.
                if (ControllerAct.diff?.individuals.Find(it => it.name == targetCharacter || it.nature.ToString() == targetCharacter) != null)
                {
                    variables[variableName] = new Value(_maxHealth);
                    if (observers.ContainsKey(variableName))
                    {
                        SetObserverValue(variableName, _maxHealth);
                    }

                    return;
                }
            }
            
            // Entries are checked in array order by substring; the first one that clamps returns,
            // otherwise the raw value is stored after the loop.
            for (int i = 0; i < _variableMaxValues.Length; i++)
            {
                if (variableName.Contains(_variableMaxValues[i].variableName))
                {
                    //Levels are all checked to make sure there's no massive negative value that would cause problem
                    if (_variableMaxValues[i].checkNegative && _variableMaxValues[i].variableChecked)
                    {
                        if (value.AsNumber <= 0)
                        {
                            variables[variableName] = new Value(0);
                            if (observers.ContainsKey(variableName))
                            {
                                SetObserverValue(variableName, 0);
                            }

                            return;
                        }
                    }
                    else if (_variableMaxValues[i].checkNegative && !_variableMaxValues[i].variableChecked)
                    {
                        // The first matching write with checkNegative only marks the entry, and
                        // from then on values at or below zero are stored as 0. The flag is
                        // written into the array element itself, so it lasts for this instance.
                        _variableMaxValues[i].variableChecked = true;
                    }
                    
                    //Levels are all checked, because the max value is based on the player's max health
                    if (value.AsNumber > _variableMaxValues[i].maxValue)
                    {
                        // Example: maxValue 10 and a write of 12 stores 10; minValue 0 and a write
                        // of -3 stores 0.
                        variables[variableName] = new Value(_variableMaxValues[i].maxValue);
                        if (observers.ContainsKey(variableName))
                        {
                            SetObserverValue(variableName, _variableMaxValues[i].maxValue);
                        }
                        return;
                    }
                    if (value.AsNumber < _variableMaxValues[i].minValue)
                    {
                        variables[variableName] = new Value(_variableMaxValues[i].minValue);
                        if (observers.ContainsKey(variableName))
                        {
                            SetObserverValue(variableName, _variableMaxValues[i].minValue);
                        }
                        return;
                    }
                }
            }
           
           //if its not a default variable, just change it
            variables[variableName] = new Value(value);
            if (observers.ContainsKey(variableName))
            {
                SetObserverValue(variableName, value.AsNumber);
            }
        }
        //The blackboard uses this; was breaking my text
        else if (!variables.ContainsKey(variableName) 
         && !string.IsNullOrEmpty(variableName) 
         && !variableName.Contains("Yarn"))
        {
            // An unchanged value is stored only when the variable is new and its name lacks
            // "Yarn"; rewriting an existing value leaves it and its observers untouched.
            variables[variableName] = new Value(value);
            if (observers.ContainsKey(variableName))
            {
                SetObserverValue(variableName, value.AsNumber);
            }
        }
        
        // Fires for unclamped writes, unchanged values included.
        _visualUpdateEvent?.Invoke();
    }

    /// <summary>
    /// Each observer receives its own new Value built from the number.
    /// </summary>
    private void SetObserverValue(string variable, float value)
    {
        List<SpotAct> observerList = observers[variable];
        for (int i = 0; i < observerList.Count; i++)
        {
            observerList[i].SetValue(new Value(value));
        }
    }

    /// <summary>
    /// Reads, adds, then calls SetValue, so the sum passes through the same clamping: 3 plus 4
    /// under maxValue 5 stores 5.
    /// </summary>
    public void AddValue(string variableName, float value)
    {
        float val = GetValue(variableName).AsNumber;
        val += value;
        SetValue(variableName, new Value(val));
    }

    /// <summary>
    /// Observers are kept under the "$"-prefixed name that SetValue looks them up by. Only the
    /// first registration pushes the initial value. Later ones replace the list with a copy, so a
    /// list returned earlier by GetObserver does not see the new spot.
    /// </summary>
    public void SetObserver(SpotAct spot, string variable, Value value)
    {
        // Prefixing before the lookup matches the keys SetValue uses.
        if (!variable.StartsWith("$")) variable = "$" + variable;
        if (!observers.ContainsKey(variable))
        {
            List<SpotAct> newList = new List<SpotAct> { spot };
            observers.Add(variable, newList);
            if (!string.IsNullOrEmpty(variable)) SetValue(variable, value);
        }
        else
        {
            List<SpotAct> actionlist = new List<SpotAct>(observers[variable]);
            actionlist.Add(spot);
            observers[variable] = actionlist;
        }
    }

    /// <summary>
    /// Returns the live list for the name, or null if none is registered.
    /// </summary>
    public List<SpotAct> GetObserver(string var)
    {
        if (!var.StartsWith("$")) var = "$" + var;
        return observers.ContainsKey(var) ? observers[var] : null;
    }
    
    /// <summary>
    /// Gets the value of a variable.
    /// </summary>
    /// <returns>The value of the variable.</returns>
    /// <param name="variableName">Name of the variable to get the value of.</param>
    public override Value GetValue(string variableName)
    {
        // A missing variable gives Value.NULL instead of throwing.
        if (!variableName.StartsWith("$"))
        {
            variableName = "$" + variableName;
        }

        if (!variables.ContainsKey(variableName))
        {
            return Value.NULL;
        }

        return variables[variableName];
    }

    /// <summary>
    /// Compares the stored value with value according to operation; "between" is inclusive at both
    /// ends, so 3 and 5 both pass between 1 and 5.
    /// </summary>
    public bool TestValue(string variableName, object value, Ope operation, object secondvalue = null)
    {
        Value val = GetValue(variableName);
        Value compval = new Value(value);

        switch (operation)
        {
            case Ope.equal:
                return compval.Equals(val);
            case Ope.notequal:
                return !compval.Equals(val);
            case Ope.above:
                return val.AsNumber > compval.AsNumber;
            case Ope.below:
                return val.AsNumber < compval.AsNumber;
            case Ope.active:
                // -1 marks a killed variable, as set by Kill, so "active" means anything above -1.
                return val.AsNumber > -1;
            case Ope.between:
                Value upperVal = new Value(secondvalue);
                return (val.AsNumber >= compval.AsNumber && val.AsNumber <= upperVal.AsNumber);
        }

        // Operations not handled above return false.
        return false;
    }

    /// <summary>
    /// Writes -1 through SetValue, so a range rule with a higher minimum, or an already-marked
    /// checkNegative rule, stores the clamped value instead.
    /// </summary>
    public void Kill(string variablename)
    {
        SetValue(variablename, new Value(-1));
    }

    public override void Clear()
    {
        observers.Clear();
        variables.Clear();
    }
    
    /// <summary>
    /// Rebuilds the whole variable list into the debug text every frame while debugTextView is set.
    /// </summary>
    private void Update()
    {
        if (debugTextView != null)
        {
            var text = new StringBuilder();
            foreach (var pair in variables)
            {
                text.AppendLine($"{pair.Key} = {pair.Value}");
            }
            debugTextView.text = text.ToString();
        }
    }
}

/*
 * Holds one battlefield slot: its id from a ScriptableObject asset, its row, its fixed state, and
 * the animal parented under it. It also has a damage tint and optional debug labels. SetAnimal
 * keeps the slot and the animal's SpotID back-reference in step, which the drag-and-drop swap in
 * the battle setup relies on.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Yarn.Unity;

public class BattleSpot : MonoBehaviour
{
    [SerializeField] private SOBattleSpot _battleSpotID;

    [SerializeField] private RectTransform _animalHolder;

    [SerializeField] private BattleSpotState _spotState;

    [SerializeField] private BattleSpotRow _spotRow;

    [SerializeField] private Color _damageColor = Color.red;

    [SerializeField] private Image _damageImage;

    [Header("DEBUG!")]
    [SerializeField] private bool _debugMode = true;

    [SerializeField] private TextMeshProUGUI _stateText;

    [SerializeField] private TextMeshProUGUI _animalNameText;

    [SerializeField] private TextMeshProUGUI _animalHealthText;

    /// <summary>
    /// Null when the slot is empty; SetAnimal keeps it paired with the animal's SpotID.
    /// </summary>
    [HideInInspector] public GameObject _spawnAnimal = null;

    private Color _initialSpotColor;

    public int ID { 
        get { return _battleSpotID.ID; } 
    }
    public int Row { get => (int)_spotRow; }
    public BattleSpotState SpotState { get => _spotState; }

    /// <summary>
    /// Passing null, the default, empties the slot. Otherwise the animal is reparented under the
    /// holder, centred at local zero with scale one, and its SpotID is pointed here. It does not
    /// clear the animal's previous spot; callers handle that.
    /// </summary>
    public void SetAnimal(GameObject animal = null)
    {
        _spawnAnimal = animal;
        if (_spawnAnimal != null)
        {
            _spawnAnimal.transform.parent = _animalHolder;
            _spawnAnimal.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
            _spawnAnimal.GetComponent<RectTransform>().localScale = Vector3.one;
            _spawnAnimal.GetComponent<BattleAnimal>().SpotID = this;
        }
    }

    public void ShowDamageIndicator()
    {
        _damageImage.color = _damageColor;
    }

    public void HideDamageIndicator()
    {
        // Restores the image colour captured in Start.
        _damageImage.color = _initialSpotColor;
    }

    private void Start()
    {
        // With debug off, the labels are disabled once and Update writes nothing to them.
        if(!_debugMode)
        {
            _stateText.enabled = false;
            _animalNameText.enabled = false;
            _animalHealthText.enabled = false;
        }
        _initialSpotColor = _damageImage.color;
    }

    private void Update()
    {
        if(_debugMode)
        {
            if (_spawnAnimal != null)
            {
                _stateText.text = "State: " + _spotState.ToString();
                _animalNameText.text = "Name: " + _spawnAnimal.GetComponent<BattleAnimal>().Name;
                // The health label shows the value stored under the animal's name, read as a
                // string.
                _animalHealthText.text = "Health: " + VariableAct.diff.GetValue(_spawnAnimal.GetComponent<BattleAnimal>().Name).AsString;
            }
            else
            {
                _stateText.text = "State: " + _spotState.ToString();
                _animalNameText.text = "Name: NO ANIMAL";
                _animalHealthText.text = "Health: NULL";
            }
        }
    }
}

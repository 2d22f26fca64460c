/*
 * Runs one battle round between the placed animals and the humans, using values in the shared
 * VariableAct.diff store and flags on ControllerAct.diff. On enable it puts the animal prefabs on
 * random spots. When a counter value arrives, the player may drag animals between spots; each swap
 * costs one count, until the count runs out or the ready button is pressed. ApplyDamage then
 * queues dead and living animals. Update calls ExecuteNextState once each time
 * ControllerAct.diff.BattleNextStateReady is cleared, and each call publishes one stage, until the
 * humans take the summed attack and the round halts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yarn.Unity;
using TMPro;
using Random = UnityEngine.Random;

public class BattleBackgroundSetup : BackgroundAct
{
    [Header("BATTLE SECTION REFERENCES - Background References NULL for Prototype")]

    [SerializeField] private BattleSpot[] _battleSpots;

    /// <summary>
    /// Prefabs; BackgroundSetup spawns one instance of each onto a free spot.
    /// </summary>
    [SerializeField] private GameObject[] _animals;

    /// <summary>
    /// Health each human is worth: human health is the human count times this, and survivors are
    /// health divided by it.
    /// </summary>
    [SerializeField] private float _healthPerHuman;

    [SerializeField] private TextMeshProUGUI _humanHealthText;

    [SerializeField] private GameObject _readyButton;

    [Header("Counter Settings")]
    [SerializeField] private int _startCounter;

    [SerializeField] private GameObject _counterObject;

    [SerializeField] private TextMeshProUGUI _counterText;

    private GameObject _animalObject;

    /// <summary>
    /// Spots still free during BackgroundSetup; each chosen spot is removed so no two animals share
    /// one.
    /// </summary>
    private List<BattleSpot> _availableSpots;

    private List<GameObject> _spawnedAnimals;

    private float _allAttackPower;

    private bool _enableRepositioning;

    /// <summary>
    /// Parallel to _animalStateList: the name at index i goes with the state code at index i, and
    /// ExecuteNextState removes index 0 from both together.
    /// </summary>
    private List<string> _animalOrderExecutionList;

    /// <summary>
    /// State codes are 0 idle, 1 attack, 2 healer and 3 strategist.
    /// </summary>
    private List<int> _animalStateList;

    /// <summary>
    /// Names of animals whose stored value fell to zero or below in ApplyDamage; ExecuteNextState
    /// plays all of these before any living animal.
    /// </summary>
    private List<string> _deadAnimalOrderExecutionList;

    private float _humanHealth;

    /// <summary>
    /// Set when the human stage is published; it blocks ExecuteNextState until a positive
    /// SetUpCounter starts the next rearrangement.
    /// </summary>
    private bool _restart;

    [Header("Variables")]
    [SerializeField] private string _battleStage;

    [SerializeField] private string _humanCount;

    [SerializeField] private string _animalsAttack;

    private float _counter;

    /// <summary>
    /// Remaining swaps; the class only changes it in steps of one.
    /// </summary>
    public float Counter { get => _counter; set => _counter = value; }

    private void OnEnable()
    {
        _availableSpots = _battleSpots.ToList<BattleSpot>();
        // Dropping the last array entry means the last spot in _battleSpots never receives an
        // animal at setup.
        _availableSpots.RemoveAt(_availableSpots.Count - 1);
        _spawnedAnimals = new List<GameObject>();
        _animalOrderExecutionList = new List<string>();
        _deadAnimalOrderExecutionList = new List<string>();
        _animalStateList = new List<int>();
        // Must run after the lists are created, because it adds each spawned animal to
        // _spawnedAnimals.
        BackgroundSetup();
        _readyButton.SetActive(false);
        _allAttackPower = 0;
    }

    protected override void BackgroundSetup()
    {
        for (int i = 0; i < _animals.Length; i++)
        {
            GameObject animalObj = Instantiate(_animals[i]);
            animalObj.GetComponent<Collider2D>().enabled = true;
            // The integer Random.Range excludes its upper bound, so with 4 free spots the index is
            // 0 to 3, and after removal 3 spots remain.
            int randomSpot = Random.Range(0, _availableSpots.Count);
            _availableSpots[randomSpot].SetAnimal( animalObj);
            // The animal's collider is on so it can be clicked, while the occupied spot's collider
            // is off.
            _availableSpots[randomSpot].GetComponent<Collider2D>().enabled = false;
            _availableSpots.Remove(_availableSpots[randomSpot]);
            _spawnedAnimals.Add(animalObj);
        }
    }

    /// <summary>
    /// A positive count opens the rearrangement phase and clears _restart so the stage sequence can
    /// run again afterwards. A zero or negative count only hides the counter and leaves
    /// _enableRepositioning unchanged.
    /// </summary>
    public void SetUpCounter(float countNumber)
    {
        Counter = countNumber;

        if (Counter > 0)
        {
            _restart = false;
            _enableRepositioning = true;
            _counterObject.SetActive(true);
            _counterText.text = _counter.ToString();
            _readyButton.SetActive(true);
        }
        else
        {
            _counterObject.SetActive(false);
        }

        ResetAttackPower();
    }

    /// <summary>
    /// Raises the count without reopening repositioning or showing the ready button.
    /// </summary>
    public void IncrementCounter()
    {
        Counter ++;
        if (Counter > 0)
        {
            _counterObject.SetActive(true);
            _counterText.text = _counter.ToString();
        }
        else
        {
            _counterObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called after each successful swap. Example: after SetUpCounter(2), the first swap shows 1
    /// and the second reaches 0, which closes the phase and applies damage.
    /// </summary>
    public void DecrementCounter()
    {
        Counter--;
        if (Counter > 0)
        {
            _counterObject.SetActive(true);
            _counterText.text = _counter.ToString();
        }
        else
        {
            Debug.Log("Counter is 0 and going to apply damage");
            RearrangeReady();
        }
    }

    public void ReadyButtonPressed()
    {
        RearrangeReady();
    }

    /// <summary>
    /// Walks the spots in array order and sorts each occupied one into the queues that
    /// ExecuteNextState drains. The animal's stored value is read under its name and written back.
    /// At zero or below, the name joins the dead queue and the animal is destroyed and its spot
    /// emptied. Strategists go to the front of the living queue, and all others are appended with
    /// the code of their spot's state.
    /// </summary>
    public void ApplyDamage()
    {
        Debug.Log("Applying Damage!");

        foreach (var spot in _battleSpots)
        {
            float damage = 0;
            if (spot._spawnAnimal != null)
            {
                float attackPower = VariableAct.diff.GetValue(spot._spawnAnimal.GetComponent<BattleAnimal>().Name).AsNumber;
                attackPower -= damage;
                if (attackPower <= 0)
                {
                    Debug.Log("Animal: " + spot._spawnAnimal.GetComponent<BattleAnimal>().Name + " has died!");
                    attackPower = 0;
                    _deadAnimalOrderExecutionList.Add(spot._spawnAnimal.GetComponent<BattleAnimal>().Name);
                }
                else if (spot.SpotState == BattleSpotState.Strategist)
                {
                    // Inserting at index 0 puts strategists ahead of all others; with two
                    // strategists, the one in the later spot runs first.
                    _animalOrderExecutionList.Insert(0, spot._spawnAnimal.GetComponent<BattleAnimal>().Name);
                    switch (spot.SpotState)
                    {
                        case BattleSpotState.Attack:
                            _animalStateList.Insert(0, 1);
                            break;
                        case BattleSpotState.Healer:
                            _animalStateList.Insert(0, 2);
                            break;
                        case BattleSpotState.Strategist:
                            _animalStateList.Insert(0, 3);
                            break;
                        case BattleSpotState.Idle:
                            _animalStateList.Insert(0, 0);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    _animalOrderExecutionList.Add(spot._spawnAnimal.GetComponent<BattleAnimal>().Name);
                    switch (spot.SpotState)
                    {
                        case BattleSpotState.Attack:
                            _animalStateList.Add(1);
                            break;
                        case BattleSpotState.Healer:
                            _animalStateList.Add(2);
                            break;
                        case BattleSpotState.Strategist:
                            _animalStateList.Add(3);
                            break;
                        case BattleSpotState.Idle:
                            _animalStateList.Add(0);
                            break;
                        default:
                            break;
                    }
                }
                VariableAct.diff.SetValue(spot._spawnAnimal.GetComponent<BattleAnimal>().Name, new Yarn.Value(attackPower));
                // The animal's State key is reset to 0 here; ExecuteNextState later sets it when
                // the animal's turn comes.
                VariableAct.diff.SetValue(spot._spawnAnimal.GetComponent<BattleAnimal>().Name + "State", new Yarn.Value(0));

                if (attackPower <= 0)
                {
                    _spawnedAnimals.Remove(spot._spawnAnimal);
                    Destroy(spot._spawnAnimal);
                    // Called with no argument, so the spot's reference is cleared after its animal
                    // is destroyed.
                    spot.SetAnimal();
                }
            }
        }
    }

    /// <summary>
    /// Example: 3 humans at 20 per human gives 60 health, and the label shows 3.
    /// </summary>
    private void SetHumanHealth()
    {
        _humanHealth = (VariableAct.diff.GetValue(_humanCount).AsNumber * _healthPerHuman);
        _humanHealthText.text = "Humans Alive: " + VariableAct.diff.GetValue(_humanCount).AsNumber.ToString();
    }

    private void Update()
    {
        // Store flags are cleared as they are handled, so each new value is applied once.
        if(VariableAct.diff.BattleCounterSet)
        {
            VariableAct.diff.BattleCounterSet = false;
            SetUpCounter(VariableAct.diff.BattleCounter);
        }

        if(VariableAct.diff.BattleHumanCountSet)
        {
            SetHumanHealth();
            VariableAct.diff.BattleHumanCountSet = false;
        }

        // ExecuteNextState sets the ready flag itself, so it runs once each time the controller
        // clears that flag. It is held back while the player is rearranging or after the human
        // stage has ended the round.
        if (!ControllerAct.diff.BattleNextStateReady && !_restart && !_enableRepositioning)
        {
            ExecuteNextState();
        }

        if (_enableRepositioning)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A ray with zero direction tests only the point under the cursor in world space.
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, 
                                                                    Camera.main.ScreenToWorldPoint(Input.mousePosition).y), 
                                                     Vector2.zero);
                if (hit.collider != null && hit.collider.GetComponent<BattleAnimal>() != null)
                {
                    _animalObject = hit.collider.gameObject;

                    // Switching the clickable colliders to the spots lets the release ray hit a
                    // spot rather than the dragged animal.
                    SpotToSelect();
                }
            }
            else if (Input.GetMouseButton(0) && _animalObject != null)
            {
                Vector3 mouseDrag = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // Keeps the animal's own z so its depth does not change while dragging.
                _animalObject.transform.position = new Vector3(mouseDrag.x, mouseDrag.y, _animalObject.transform.position.z);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (_animalObject != null)
                {
                    RaycastHit2D hit = Physics2D.Raycast(new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x,
                                                                    Camera.main.ScreenToWorldPoint(Input.mousePosition).y),
                                                     Vector2.zero);
                    if (hit.collider != null && hit.collider.GetComponent<BattleSpot>() != null)
                    {
                        if (_animalObject.GetComponent<BattleAnimal>().SpotID.ID != hit.collider.GetComponent<BattleSpot>().ID)
                        {
                            // Swap: the dragged animal's old spot takes the target's animal (or
                            // null if the target was empty), then the target takes the dragged
                            // animal and SetAnimal updates its SpotID.
                            _animalObject.GetComponent<BattleAnimal>().SpotID.SetAnimal(hit.collider.GetComponent<BattleSpot>()._spawnAnimal);
                            hit.collider.GetComponent<BattleSpot>().SetAnimal(_animalObject);
                            DecrementCounter();
                        }
                        else
                        {
                            // Dropping on its own spot snaps the animal back to the holder's
                            // centre and spends no count.
                            _animalObject.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                        }
                    }
                    else
                    {
                        _animalObject.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                    }
                    _animalObject = null;
                }
                // Restores animal-only clicking on every release, even when nothing was dragged.
                AnimalsToSelect();
            }
        }
    }

    /// <summary>
    /// Publishes one stage per call. Stage 2 sets the next dead animal's State key to -1. Otherwise
    /// stage 3 gives the next living animal its state code. When both queues are empty, stage 4
    /// applies the animals' attack to the humans.
    /// </summary>
    private void ExecuteNextState()
    {
        //Animals Dead, Start Animal Death Delay
        Debug.Log("DEAD ANIMAL COUNT: " + _deadAnimalOrderExecutionList.Count + " HEALTHY ANIMALS COUNT: " + _animalOrderExecutionList.Count);
        if (_deadAnimalOrderExecutionList.Count >0)
        {
            VariableAct.diff.SetValue(_battleStage, new Yarn.Value(2));
            VariableAct.diff.SetValue(_deadAnimalOrderExecutionList[0] + "State", new Yarn.Value(-1));
            _deadAnimalOrderExecutionList.RemoveAt(0);
        }
        //Animals Still Alive, Start Animal Attack
        else if (_animalOrderExecutionList.Count > 0)
        {
            VariableAct.diff.SetValue(_battleStage, new Yarn.Value(3));
            VariableAct.diff.SetValue(_animalOrderExecutionList[0] + "State", new Yarn.Value( _animalStateList[0]));
            _animalOrderExecutionList.RemoveAt(0);
            _animalStateList.RemoveAt(0);
        }
        //All Animals Did Their Thing, Start Human Attack
        else
        {
            // The summed attack is read from the store under _animalsAttack.
            _allAttackPower = VariableAct.diff.GetValue(_animalsAttack).AsNumber;
            // Clamped so health never goes below zero.
            _humanHealth = Mathf.Max(0f, _humanHealth - _allAttackPower);
            // Surviving humans are health divided by health per human, rounded. Example: 5 humans
            // at 10 each is 50; an attack of 14 leaves 36, so 4 humans; one of 60 leaves none.
            int humansAlive = Mathf.RoundToInt(_humanHealth / _healthPerHuman);
            VariableAct.diff.SetValue(_humanCount, new Yarn.Value(humansAlive));
            Debug.Log( "ANIMALS ATTACK FOR: " + _allAttackPower + " DROPPING HUMAN HEALTH TO: " + _humanHealth);
            _humanHealthText.text = "Humans Alive: " + humansAlive.ToString();
            VariableAct.diff.SetValue(_battleStage, new Yarn.Value(4));
            _restart = true;
        }

        // Set on every path, so Update waits until the controller clears it again.
        ControllerAct.diff.BattleNextStateReady = true;
    }

    /// <summary>
    /// Enables only the animal colliders so the next click picks an animal; SpotToSelect does the
    /// reverse for dropping.
    /// </summary>
    private void AnimalsToSelect()
    {
        for (int i = 0; i < _battleSpots.Length; i++)
        {
            _battleSpots[i].GetComponent<Collider2D>().enabled = false;
        }

        for (int i = 0; i < _spawnedAnimals.Count; i++)
        {
            _spawnedAnimals[i].GetComponent<Collider2D>().enabled = true;
        }
    }

    private void SpotToSelect()
    {
        for (int i = 0; i < _battleSpots.Length; i++)
        {
            _battleSpots[i].GetComponent<Collider2D>().enabled = true;
        }

        for (int i = 0; i < _spawnedAnimals.Count; i++)
        {
            _spawnedAnimals[i].GetComponent<Collider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Closes the phase before ApplyDamage fills the queues, so Update's stage check can start on
    /// the next frame.
    /// </summary>
    private void RearrangeReady()
    {
        _readyButton.SetActive(false);
        _counterObject.SetActive(false);
        _enableRepositioning = false;
        ApplyDamage();
    }

    private void ResetAttackPower()
    {
        _allAttackPower = 0;
    }
}

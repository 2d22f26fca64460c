/*
 * Runs a battle board where animals on spots face a human force, keeping progress in story
 * variables through VariableAct.diff. OnEnable places animals on non-defence spots and works out
 * which spots the human attack spot reaches. When dialogue sets BattleCounterSet, SetUpCounter
 * opens a phase where the player drags animals between spots, each move costing one count. At
 * zero, or when the ready button is pressed, ApplyDamage queues the animals. Update then calls
 * ExecuteNextState once each time the controller clears BattleNextStateReady, handling one queued
 * animal per call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System.Linq;


public class SpiderwebBattleBackground : BackgroundAct
{
	private static SpiderwebBattleBackground _instance;

	/// <summary>
	/// Looked up with FindObjectOfType on first access and cached; while none is found, every
	/// access searches again.
	/// </summary>
	public static SpiderwebBattleBackground Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<SpiderwebBattleBackground>();
			}
			return _instance;
		}
	}

	[Header("HIDDEN IMPLEMENTATION")]
	[SerializeField] private bool _hiddenFunctionality = false;
	[SerializeField] private bool _hiddenFunctionality_v02 = false;
	public bool HiddenFunctionality => _hiddenFunctionality;
	public bool HiddenFunctionalityV02 => _hiddenFunctionality_v02;

	[SpaceAttribute]
	[SerializeField] private float _minimumHealthValue = 2f;

	[Header("BATTLE SECTION REFERENCES - Background References NULL for Prototype")]
	[SerializeField] private SpiderBattleSpot _attackHumanSpot;
	/// <summary>
	/// The last entry is removed from the placement pool in OnEnable, and defence spots are
	/// filtered out of the pool as well.
	/// </summary>
	[SerializeField] private SpiderBattleSpot[] _battleSpots;
	[SerializeField] private GameObject[] _animals;
	[SerializeField] private GameObject _readyButton;

	// COUNTER LOGIC
	[Header("Counter Settings")]
	[SerializeField] private int _startCounter;
	[SerializeField] private GameObject _counterObject;
	[SerializeField] private TextMeshProUGUI _counterText;

	[Header("String Variable Names")]
	[SerializeField] private string _battleStage;
	[SerializeField] private string _animalsAttack;

	[Header("Humans Variables")]
	[SerializeField] private string _humanCount;
	/// <summary>
	/// One indicator object per point of human health, shown up to the array length by
	/// HumanRoundNumber.
	/// </summary>
	[SerializeField] private GameObject[] _humanBattleCounter;

	[SerializeField] private GameObject _tutorial;

	/// <summary>
	/// A value of 0 in this variable makes the next OnEnable run the tutorial layout;
	/// BackgroundSetup then sets it to 1.
	/// </summary>
	[SerializeField] private string _tutorialVariable = "tutorialBattle";
	[SerializeField] private bool _tutorialPlay = true;

	[HideInInspector] public int NumberOfAnimalsAttack = 0;

	/// <summary>
	/// Animal currently being dragged, or null when nothing is held.
	/// </summary>
	private GameObject _animalObject;

	/// <summary>
	/// Empty non-defence spots still free for placement; entries are removed as animals are
	/// assigned.
	/// </summary>
	private List<SpiderBattleSpot> _availableSpots;
	private List<GameObject> _spawnedAnimals;

	private float _allAttackPower = 0;
	private bool _enableRepositioning;

	/// <summary>
	/// Names of animals queued by ApplyDamage that survived the hit or were not under attack.
	/// </summary>
	private List<string> _animalOrderExecutionList;
	/// <summary>
	/// Names of animals whose health reached zero in ApplyDamage; this queue is handled before the
	/// living one.
	/// </summary>
	private List<string> _deadAnimalOrderExecutionList;

	/// <summary>
	/// Pending health results from ApplyDamage, read by DamageBySpot for damage and by
	/// GroundVisualUpdate to set animal states.
	/// </summary>
	private List<AnimalsVisualUpdate> _animalsVisualUpdate = new List<AnimalsVisualUpdate>();

	private float _humanHealth = 0;
	private bool _restart = false;
	private float _counter = 0f;
	/// <summary>
	/// Set to false when DisplayDamageIndicator starts a check and to true when CheckIfCompleted
	/// sees every spot visited; DoneReArranging waits on it.
	/// </summary>
	private bool _damageCheckComplete;

	/// <summary>
	/// True while the player may reposition animals.
	/// </summary>
	public bool StrategyState => _enableRepositioning;
	public float Counter
	{
		get { return _counter; }
		set { _counter = value; }
	}

	private void OnEnable()
	{
		// The tutorial flag keeps its serialized value when no VariableAct instance exists yet.
		if (VariableAct.diff)
		{
			if (VariableAct.diff.GetValue(_tutorialVariable).AsNumber == 0)
			{
				_tutorialPlay = true;
			}
			else
			{
				_tutorialPlay = false;
			}
		}
		
		// Clearing spots and destroying old animals first means placement in BackgroundSetup
		// starts from empty spots.
		ResetBackground();

		Cursor.visible = true;
		_counterObject.SetActive (false);
		_availableSpots = _battleSpots.ToList();
		// The last serialized spot is dropped before the defence filter, so it never receives an
		// animal during setup.
		_availableSpots.RemoveAt(_availableSpots.Count - 1);
		_spawnedAnimals = new List<GameObject>();
		_animalOrderExecutionList = new List<string>();
		_deadAnimalOrderExecutionList = new List<string>();

		List<SpiderBattleSpot> temporyList = new List<SpiderBattleSpot>();
		for (int i = 0; i < _availableSpots.Count; i++)
		{
			if (_availableSpots[i].DefenceSpot == false) {
				temporyList.Add (_availableSpots [i]);
			}
		}

		_availableSpots.Clear();
		_availableSpots = temporyList;

		BackgroundSetup();

		_readyButton.SetActive(false);
		ResetHumanRound();
		_allAttackPower = 0;

		ControllerAct.diff.InGame = true;
	}

	/// <summary>
	/// Raises the health variable of every animal still in the spawned list to the floor if it is
	/// lower; with the default 2, a health of 0 or 1 becomes 2.
	/// </summary>
	private void OnDisable()
	{
		foreach (var item in _spawnedAnimals)
		{
			SpiderBattleAnimal _spiderBattleAnimal = item.GetComponent<SpiderBattleAnimal>();
			if (_spiderBattleAnimal != null)
			{
				if (VariableAct.diff.GetValue(_spiderBattleAnimal.Name).AsNumber < _minimumHealthValue)
				{
					VariableAct.diff.SetValue(_spiderBattleAnimal.Name, new Yarn.Value(_minimumHealthValue));
				}
			}
		}
	}

	/// <summary>
	/// In the tutorial, each spot's TutorialSetup supplies its animal. Otherwise each prefab is
	/// instantiated and kept only if its health variable is above zero, then placed on a random
	/// free spot. Either way the occupied spot's collider is disabled so raycasts hit the animal,
	/// and damage indicators are recomputed.
	/// </summary>
	protected override void BackgroundSetup()
	{
		if (_tutorialPlay)
		{
			_tutorialPlay = false;
			VariableAct.diff.SetValue(_tutorialVariable, new Yarn.Value(1));

			Debug.Log("Count of available spots: " + _availableSpots.Count);
			// A separate list takes the removals so the index loop over _availableSpots does not
			// skip entries.
			List<SpiderBattleSpot> remainingSpots = new List<SpiderBattleSpot>(_availableSpots);
			for (int i = 0; i < _availableSpots.Count; i++)
			{
				Debug.Log("AVAILABLE SPOT: " + _availableSpots[i].gameObject.name);
				GameObject animalForSpot = _availableSpots[i].TutorialSetup();
				if (animalForSpot != null)
				{
					// activate spot
					animalForSpot.GetComponent<Collider2D>().enabled = true;
					// deactivate collider because of tutorial implementation
					_availableSpots[i].GetComponent<Collider2D>().enabled = false;

					remainingSpots.Remove(_availableSpots[i]);
					// place on spot
					_spawnedAnimals.Add(animalForSpot);
				}
			}
			_availableSpots.Clear();
			_availableSpots = new List<SpiderBattleSpot>(remainingSpots);

		}
		else
		{
			for (int i = 0; i < _animals.Length; i++)
			{
				GameObject _tempAnimal = Instantiate(_animals[i]);
				if (VariableAct.diff.GetValue(_tempAnimal.GetComponent<SpiderBattleAnimal>().Name).AsNumber > 0)
				{
					_tempAnimal.GetComponent<Collider2D>().enabled = true;
					// Get Spot
					int decideOnIndex = Random.Range(0, _availableSpots.Count);
					_availableSpots[decideOnIndex].SetAnimal(_tempAnimal);
					_availableSpots[decideOnIndex].GetComponent<Collider2D>().enabled = false;
					_availableSpots.Remove(_availableSpots[decideOnIndex]);
					_spawnedAnimals.Add(_tempAnimal);
				}
				else
				{
					Destroy(_tempAnimal);
				}
			}
		}
		DisplayDamageIndicator();
	}

	// Override ability to regenerate
	public override void ResetBackground()
	{
		foreach (SpiderBattleSpot _spot in _battleSpots)
		{
			_spot.SetAnimal(null);
		}
		if (_spawnedAnimals!=null)
		{
			if (_spawnedAnimals.Count > 0)
			{
				List<GameObject> _spawnedAnimalsCopy = new List<GameObject>(_spawnedAnimals);
				foreach (GameObject _animal in _spawnedAnimalsCopy)
				{
					_spawnedAnimals.Remove(_animal);
					Destroy(_animal);
				}
				_spawnedAnimals.Clear();
	
			}
		}
	
		base.ResetBackground();
	}

	/// <summary>
	/// A positive count recomputes indicators and opens the repositioning phase, whose UI appears
	/// in WaitForButtonPress; zero or below only hides the counter. Total attack power is reset in
	/// both cases.
	/// </summary>
	public void SetUpCounter(float countNumber)
	{
		Counter = countNumber;
		if (Counter > 0)
		{
			DisplayDamageIndicator();
	
			_restart = false;
			_enableRepositioning = true;
			StartCoroutine(WaitForButtonPress());
		}
		else
		{
			_counterObject.SetActive(false);
		}
		ResetAttackPower();
	}

	/// <summary>
	/// Mirrors DecrementCounter, except that dropping to zero or below only hides the counter and
	/// does not end the phase.
	/// </summary>
	public void IncrementCounter()
	{
		Counter++;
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

	public void DecrementCounter()
	{
		// Each completed move costs one; at zero the arrangement is done, as with the ready button.
		Counter--;
		if (Counter > 0)
		{
			_counterObject.SetActive(true);
			_counterText.text = _counter.ToString();
		}
		else
		{
			RearrangeReady();
		}
	}

	void Update()
	{
		// Any key dismisses the tutorial overlay.
		if (Input.anyKeyDown)
		{
			if (_tutorial.activeSelf)
			{
				_tutorial.SetActive(false);
			}
		}

		// Automatically Adjust Counter
		if (VariableAct.diff.BattleCounterSet)
		{
			VariableAct.diff.BattleCounterSet = false;
			SetUpCounter(VariableAct.diff.BattleCounter);
		}

		// ExecuteNextState sets BattleNextStateReady back to true, so it runs once each time the
		// controller clears the flag, and never during repositioning.
		if (!ControllerAct.diff.BattleNextStateReady && !_restart && _enableRepositioning == false)
		{
			ExecuteNextState();
		}
		
		// Pressing on an animal not yet replaced picks it up, and SpotToSelect lets spots rather
		// than animals take raycasts. Holding moves the animal under the cursor, keeping its z. On
		// release over a different interactable spot that accepts it, the occupants swap,
		// indicators are recomputed and one count is spent; otherwise the animal snaps back to
		// local zero. AnimalsToSelect then restores the selection mode.
		if (_enableRepositioning) {
			if (ControllerAct.diff.BattleNextStateReady == false)
			{
				if (Input.GetMouseButtonDown(0))
				{
					// A ray with zero direction tests only the point under the cursor.
					var touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					RaycastHit2D _check = Physics2D.Raycast(new Vector2(touchPosition.x, touchPosition.y), Vector2.zero);

					if (_check.collider != null && _check.collider.GetComponent<SpiderBattleAnimal>() != null)
					{
						SpiderBattleAnimal mob = _check.collider.GetComponent<SpiderBattleAnimal>();
						if (mob == null)
						{
							return;
						}
						if (mob.alreadyreplaced == true)
						{
							return;
						}
						this._animalObject = _check.collider.gameObject;				
						SpotToSelect();
					}
				} else {
					if (Input.GetMouseButton(0) && _animalObject != null) {
						var touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
						_animalObject.transform.position =
							new Vector3(touchPosition.x, touchPosition.y, _animalObject.transform.position.z);
					} else {
						if (Input.GetMouseButtonUp(0))
						{
							if (_animalObject != null)
							{
								var touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
								RaycastHit2D _check = Physics2D.Raycast(new Vector2(touchPosition.x, touchPosition.y), Vector2.zero);

								if (_check.collider != null && _check.collider.GetComponent<SpiderBattleSpot>() != null)
								{

									SpiderBattleSpot _spot = _check.collider.GetComponent<SpiderBattleSpot>();
									if (_spot.IsInteractable)
									{
										// Dropping on the animal's own spot is rejected, so it
										// costs no move.
										if (_animalObject.GetComponent<SpiderBattleAnimal>().SpotID.ID != _spot.ID && CheckReplaceable(_spot))
										{
											_animalObject.GetComponent<SpiderBattleAnimal>().SpotID.SetAnimal(_spot.SpawnAnimal);
											_spot.SetAnimal(_animalObject);

											DisplayDamageIndicator();
											DecrementCounter();
										}
										else
										{
											_animalObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
										}
									}
									else
									{
										_animalObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
									}


								}
								else
								{
									_animalObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
								}
								_animalObject = null;								
							}
							AnimalsToSelect();							
						}
					}						
				}
			}
		}		
	}

	/// <summary>
	/// An empty spot always accepts, and so does one whose occupant has no SpiderBattleAnimal;
	/// otherwise the occupant's own CheckReplaceable decides.
	/// </summary>
	private bool CheckReplaceable(SpiderBattleSpot spot)
	{
		if (spot.SpawnAnimal != null)
		{
			SpiderBattleAnimal _animal = spot.SpawnAnimal.GetComponent<SpiderBattleAnimal>();
			if (_animal)
			{
				return _animal.CheckReplaceable();
			}
		}

		return true;
	}

	/// <summary>
	/// Drops dead entries whose "Retired" variable is 1 and living entries whose "State" is 0, then
	/// handles the head of the dead queue first. Human health drops by that animal's spot damage,
	/// capped at the current health; health 3 with damage 5 gives 0.
	/// </summary>
	private void ExecuteNextState()
	{
		List<string> temporyList = new List<string>(_deadAnimalOrderExecutionList);
		foreach (string _animal in _deadAnimalOrderExecutionList)
		{
			if (VariableAct.diff.GetValue(_animal + "Retired").AsNumber == 1)
			{
				temporyList.Remove(_animal);
			}
		}

		_deadAnimalOrderExecutionList.Clear();
		_deadAnimalOrderExecutionList = new List<string>(temporyList);
		temporyList.Clear();

		temporyList = new List<string>(_animalOrderExecutionList);
		foreach (string _animal in _animalOrderExecutionList)
		{
			if (VariableAct.diff.GetValue(_animal + "State").AsNumber == 0)
			{
				temporyList.Remove(_animal);
			}
		}

		_animalOrderExecutionList.Clear();
		_animalOrderExecutionList = new List<string>(temporyList);
		temporyList.Clear();
		Debug.Log("DEAD ANIMALS: " + _deadAnimalOrderExecutionList.Count + " ALIVE: " + _animalOrderExecutionList.Count);
		if (_deadAnimalOrderExecutionList.Count > 0) {
			VariableAct.diff.SetValue(_battleStage, new Yarn.Value(2));
			VariableAct.diff.SetValue(_deadAnimalOrderExecutionList[0] + "State", new Yarn.Value(-1));

			float _humanHealth = VariableAct.diff.GetValue(_humanCount).AsNumber;
			float _damageToHum = DamageBySpot(_deadAnimalOrderExecutionList[0]);
			if (_damageToHum > _humanHealth)
			{
				_damageToHum = _humanHealth;
			}
			_humanHealth -= _damageToHum;
			VariableAct.diff.SetValue(_humanCount, new Yarn.Value(_humanHealth));
			HumanRoundNumber(_humanHealth);

			GroundVisualUpdate(_deadAnimalOrderExecutionList[0]);
			_deadAnimalOrderExecutionList.RemoveAt(0);
		} else if (_animalOrderExecutionList.Count > 0) {
			VariableAct.diff.SetValue(_battleStage, new Yarn.Value(3));
			// if animals is overpowered
			// then just update for him directly 
			if (VariableAct.diff.GetValue(_animalOrderExecutionList[0] + "State").AsNumber != 2)
			{
				VariableAct.diff.SetValue(_animalOrderExecutionList[0] + "State", new Yarn.Value(1));

				float _humanHealth = VariableAct.diff.GetValue(_humanCount).AsNumber;
				float _damageToHum = DamageBySpot(_animalOrderExecutionList[0]);
				if (_damageToHum > _humanHealth)
				{
					_damageToHum = _humanHealth;
				}
				_humanHealth -= _damageToHum;
				VariableAct.diff.SetValue(_humanCount, new Yarn.Value(_humanHealth));
				HumanRoundNumber(_humanHealth);
			}

			GroundVisualUpdate(_animalOrderExecutionList[0]);
			_animalOrderExecutionList.RemoveAt(0);
		} else {
			// With both queues empty, every remaining pending visual update is applied.
			GroundVisualUpdate();
			VariableAct.diff.SetValue(_battleStage, new Yarn.Value(4));
		}
		ControllerAct.diff.BattleNextStateReady = true;
	}

	/// <summary>
	/// Disables all spot colliders and makes animals selectable, the inverse of SpotToSelect.
	/// </summary>
	private void AnimalsToSelect()
	{
		for (int i = 0; i < _battleSpots.Length; i++)
		{
			_battleSpots[i].GetComponent<Collider2D>().enabled = false;
		}

		for (int i = 0; i < _spawnedAnimals.Count; i++)
		{
			_spawnedAnimals[i].GetComponent<SpiderBattleAnimal>().Selectable();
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
			_spawnedAnimals[i].GetComponent<SpiderBattleAnimal>().Unselectable();
		}
	}

	/// <summary>
	/// Waits until the controller clears BattleNextStateReady before showing the counter and ready
	/// button and activating the animals.
	/// </summary>
	private IEnumerator WaitForButtonPress()
	{
		while (ControllerAct.diff.BattleNextStateReady) { yield return 0; }

		_counterObject.SetActive (true);
		_counterText.text = _counter.ToString ();
		_readyButton.SetActive(true);
		foreach (GameObject _animal in _spawnedAnimals)
		{
			_animal.GetComponent<SpiderBattleAnimal>().Activate();
		}
	}

	private void RearrangeReady()
	{
		StartCoroutine(DoneReArranging());
	}

	/// <summary>
	/// Waits for the reachability check to finish, because ApplyDamage reads each spot's
	/// UnderAttack and SpotDamage.
	/// </summary>
	private IEnumerator DoneReArranging()
	{
		while(!_damageCheckComplete) { yield return 0; }

		foreach (GameObject _animal in _spawnedAnimals)
		{
			_animal.GetComponent<SpiderBattleAnimal>().Deactivate();
		}

		_readyButton.SetActive(false);
		_counterObject.SetActive(false);
		_enableRepositioning = false;
		ApplyDamage();
	}

	private void ResetAttackPower()
	{
		_allAttackPower = 0;
	}

	/// <summary>
	/// For each spot under attack, the occupant's health or the defence value loses a row-based
	/// amount. An animal with health 5 on row 1 drops to 3 and is queued alive. Health 2 on row 0
	/// drops to -1, is clamped to 0, goes to the dead queue, and its variable is set to the floor.
	/// Animals not under attack are queued with state 2.
	/// </summary>
	public void ApplyDamage()
	{
		Debug.Log("Applying Damage!");
		foreach (SpiderBattleSpot _spot in _battleSpots)
		{
			_allAttackPower += _spot.SpotDamage;
			// Check if Battle Spot is callout and not connected to anywhere, then damage, else, nothing
			if (_spot.UnderAttack)
			{
				float _spotDamage = 0;
				if (_spot.DefenceSpot)
				{
					_spotDamage = VariableAct.diff.GetValue(_spot.DefenceVariableString).AsNumber;
				}
				else
				{
					_spotDamage = VariableAct.diff.GetValue(_spot.SpawnAnimal.GetComponent<SpiderBattleAnimal>().Name).AsNumber;
				}
				
				float _generalDMGReduction = 0;
				// Row 0 loses 3, row 1 loses 2, rows 2 and 3 lose 1, and any other row loses
				// nothing.
				if (_spot.SpotRowNumber == 0)
				{
					_generalDMGReduction = 3;
				}
				else if (_spot.SpotRowNumber == 1)
				{
					_generalDMGReduction = 2;
				}
				else if (_spot.SpotRowNumber == 2 || _spot.SpotRowNumber == 3)
				{
					_generalDMGReduction = 1;
				}

				_spotDamage -= _generalDMGReduction;

				if (!_spot.DefenceSpot)
				{
					string AnimalName = _spot.SpawnAnimal.GetComponent<SpiderBattleAnimal>().Name;
					if (_spotDamage > 3)
					{
						_animalOrderExecutionList.Add(AnimalName);
						// Short break [delay] for remaining animals if their state is 0
						VariableAct.diff.SetValue(AnimalName + "State", new Yarn.Value(4));
						_animalsVisualUpdate.Add(new AnimalsVisualUpdate(AnimalName, _spot, _spotDamage));
					}
					else if (_spotDamage == 3 || _spotDamage == 2)
					{
						_animalOrderExecutionList.Add(AnimalName);
						// Short break [delay] for remaining animals if their state is 0
						VariableAct.diff.SetValue(AnimalName + "State", new Yarn.Value(4));
						_animalsVisualUpdate.Add(new AnimalsVisualUpdate(AnimalName, _spot, _spotDamage));
					}
					else if (_spotDamage == 1)
					{
						_animalOrderExecutionList.Add(AnimalName);
						// Short break [delay] for remaining animals if their state is 0
						VariableAct.diff.SetValue(AnimalName + "State", new Yarn.Value(4));
						_animalsVisualUpdate.Add(new AnimalsVisualUpdate(AnimalName, _spot, _spotDamage));
					}
					else if (_spotDamage <= 0)
					{
						_deadAnimalOrderExecutionList.Add(AnimalName);
						// Short break [delay] for remaining animals if their state is 0
						VariableAct.diff.SetValue(AnimalName + "State", new Yarn.Value(4));
						_spotDamage = 0;
					}
					VariableAct.diff.SetValue(AnimalName, new Yarn.Value(_spotDamage));
					if (_spotDamage == 0)
					{
						VariableAct.diff.SetValue(AnimalName, new Yarn.Value(_minimumHealthValue));
						_animalsVisualUpdate.Add(new AnimalsVisualUpdate(AnimalName, _spot, _spotDamage));
					}
				}
				else
				{
					// A defence spot reduced to zero becomes interactable; otherwise its health
					// indicator shows the remaining value.
					if (_spotDamage <= 0)
					{
						_spotDamage = 0;
					}
					VariableAct.diff.SetValue(_spot.DefenceVariableString, new Yarn.Value(_spotDamage));
					if (_spotDamage == 0)
					{
						Debug.Log("DEFENCE IS BROKEN!");
						// ReArrangement is only allowed for undamaged spots - implementation issues.
						_spot.DefenceBrokenChangeToInteractable();
					}
					else
					{
						_spot.SetDefenceHealthIndicator(_spotDamage);
					}
				}
			}
			else
			{
				if (_spot.SpawnAnimal != null)
				{
					// Short break [delay] for remaining animals if their state is 0
					_animalOrderExecutionList.Add(_spot.SpawnAnimal.GetComponent<SpiderBattleAnimal>().Name);
					VariableAct.diff.SetValue(_spot.SpawnAnimal.GetComponent<SpiderBattleAnimal>().Name + "State", new Yarn.Value(2));
				}
			}
		}
		ExecuteNextState();
	}


	/// <summary>
	/// With a null name, every pending entry is applied; otherwise only the entries with that name.
	/// Health above 3 gives Healthy, 2 to 3 Injured, 1 Critical, and zero or less removes the
	/// animal from the board. Entries are removed while iterating a copy.
	/// </summary>
	private void GroundVisualUpdate(string name = null)
	{
		List<AnimalsVisualUpdate> temporyList = new List<AnimalsVisualUpdate> (_animalsVisualUpdate);
		foreach (AnimalsVisualUpdate _spot in temporyList)
		{
			if (_spot.animalName == name || name == null)
			{
				if (_spot.health > 3)
				{
					_spot.spot.SpawnAnimal.GetComponent<SpiderBattleAnimal>().SetState(SpiderAnimalState.Healthy);
				}
				else if (_spot.health == 2 || _spot.health == 3)
				{
					_spot.spot.SpawnAnimal.GetComponent<SpiderBattleAnimal>().SetState(SpiderAnimalState.Injured);
				}
				else if (_spot.health == 1)
				{
					_spot.spot.SpawnAnimal.GetComponent<SpiderBattleAnimal>().SetState(SpiderAnimalState.Critical);
				}
				else if (_spot.health <= 0)
				{
					_spawnedAnimals.Remove(_spot.spot.SpawnAnimal);
					_spot.spot.GetRidOfAnimal();
				}
				_animalsVisualUpdate.Remove(_spot);
			}
		}

		if (_animalsVisualUpdate.Count == 0)
		{
			_animalsVisualUpdate.Clear();
		}
	}

	/// <summary>
	/// Returns the SpotDamage of the first pending entry with that name, or 0 when none matches.
	/// </summary>
	private int DamageBySpot(string name)
	{
		foreach (AnimalsVisualUpdate _spot in _animalsVisualUpdate)
		{
			if (_spot.animalName == name)
			{
				return _spot.spot.SpotDamage;
			}
		}
		return 0;
	}

	public void ReadyButtonPressed()
	{
		RearrangeReady();
	}

	/// <summary>
	/// Marks occupied spots Healer and empty ones Idle, runs CheckBattleArea from each spot
	/// connected to the human attack spot, and then polls for completion.
	/// </summary>
	private void DisplayDamageIndicator()
	{
		_damageCheckComplete = false;
		foreach (SpiderBattleSpot _spot in _battleSpots) {
			if (_spot.SpawnAnimal != null) {
				_spot.SpotState = SpiderBattleSpotState.Healer;
			} else {
				_spot.SpotState = SpiderBattleSpotState.Idle;
			}
		}
		foreach (SpiderBattleSpot _spot in _attackHumanSpot.ConnectedSpots){
			Debug.Log("Checking spots to connected human!");
			_spot.CheckBattleArea();
		}

		StartCoroutine(CheckIfCompleted());
	}

	/// <summary>
	/// Checks once per frame until every spot reports Visited, then clears the flags so the next
	/// check starts fresh.
	/// </summary>
	private IEnumerator CheckIfCompleted()
	{
		bool completed = false;
		while (!completed)
		{
			bool allVisited = true;
			foreach (SpiderBattleSpot _spot in _battleSpots)
			{
				if (!_spot.Visited)
				{
					allVisited = false;
					break;
				}
			}

			if (allVisited)
			{
				completed = true;
			}
			yield return null;
		}

		foreach (SpiderBattleSpot _spot in _battleSpots)
		{
			_spot.Visited = false;
		}

		_damageCheckComplete = true;
	}

	/// <summary>
	/// Shows the first value indicators, rounding fractions up; 2.5 makes i take 0, 1 and 2, so
	/// three are shown. A value above the array length shows all of them.
	/// </summary>
	public void HumanRoundNumber(float value)
	{
		ResetHumanRound();
		if (_humanBattleCounter.Length >= value)
		{
			for (int i = 0; i < value; i++)
			{
				_humanBattleCounter[i].SetActive(true);
			}
		}
		else
		{
			for (int i = 0; i < _humanBattleCounter.Length; i++)
			{
				_humanBattleCounter[i].SetActive(true);
			}
		}
	}

	public void ResetHumanRound()
	{
		for (int i = 0; i < _humanBattleCounter.Length; i++)
		{
			_humanBattleCounter[i].SetActive(false);
		}
	}

	/// <summary>
	/// Counts the spots whose state is Attack.
	/// </summary>
	public int NumberOfAnimalAttackers()
	{
		int counterAnimals = 0;
		for (int i = 0; i < _battleSpots.Length; i++)
		{
			if (_battleSpots[i].SpotState == SpiderBattleSpotState.Attack)
			{
				counterAnimals++;
			}
		}
		return counterAnimals;
	}

	/// <summary>
	/// Name, spot and health remaining after ApplyDamage, kept until GroundVisualUpdate applies
	/// them.
	/// </summary>
	private struct AnimalsVisualUpdate
	{
		public string animalName;
		public SpiderBattleSpot spot;
		public float health;
		public AnimalsVisualUpdate(string name, SpiderBattleSpot s, float h)
		{
			animalName = name;
			spot = s;
			health = h;
		}
	}
}

/*
 * Manages one node of a spider-web battle board. It holds a UI animal, the damage that animal
 * deals in this spot's row, and an optional defence building. CheckBattleArea walks the graph of
 * connected spots. It sets each spot's state from whether a neighbour is Human and whether the
 * spot holds an animal, and shows or hides the spot's highlight to match. Start turns defence
 * spots with no health in VariableAct.diff into ordinary spots. Removing an animal fades its
 * images, then destroys it and clears the damage through SetAnimal.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.GraphicsBuffer;

public class SpiderBattleSpot : MonoBehaviour
{
    [Header("Spot Settings")]
    [SerializeField] private SpiderBattleSpotState _spotState;
    [SerializeField] private List<SpiderBattleSpot> _connectedSpots;
    [SerializeField] private SOBattleSpot _battleSpotID;
    [SerializeField] private RectTransform _animalHolder;
    [SerializeField] private Image _placeImage;
    /// <summary>
    /// Row index used to pick this spot's entry from the animal's AnimalDmg array, so it has to lie
    /// within that array's bounds.
    /// </summary>
    [SerializeField] private int _spotRowNumber;

    [Space]
    [SerializeField] private GameObject _tutorialAnimal;

    [Header("Defence building settings")]
    [SerializeField] private bool _isDefenceBuldingSpot;
    /// <summary>
    /// Start sets this to false for spots that begin as defence buildings, and it turns true again
    /// when the building has no health or is broken.
    /// </summary>
    public bool IsInteractable = true;
    [SerializeField] private Image _defenceBuildingImage;
    [SerializeField] private Sprite[] _defenceSprites;
    public string DefenceVariableString;
    

    [HideInInspector] public GameObject SpawnAnimal;

    [HideInInspector] public bool UnderAttack;

    /// <summary>
    /// Damage of the current animal for this row; it is reset to zero whenever the animal is
    /// cleared.
    /// </summary>
    private int _spotDamage;
    

    private Color _initialSpotColor;
    /// <summary>
    /// Marks a spot already reached by CheckBattleArea, so the recursive walk over connected spots
    /// cannot loop forever around cycles in the graph.
    /// </summary>
    public bool Visited;

    private IEnumerator _spotFadeRoutine;

    public int ID => _battleSpotID.ID;

    public SpiderBattleSpotState SpotState { get => _spotState; set => _spotState = value; }
    public List<SpiderBattleSpot> ConnectedSpots => _connectedSpots;
    public bool DefenceSpot => _isDefenceBuldingSpot;
    public int SpotRowNumber => _spotRowNumber;
    public int SpotDamage { get => _spotDamage; set => _spotDamage = value; }

    /// <summary>
    /// Passing null (the default) clears the animal and zeroes the damage. Otherwise the animal is
    /// parented under the holder, centred at scale one and linked back to this spot, and its damage
    /// is read for this row; for example, row 2 reads AnimalDmg[2].
    /// </summary>
    public void SetAnimal(GameObject animal = null)
    {
        SpawnAnimal = animal;
        if (SpawnAnimal == null)
        {
            _spotDamage = 0;
            return;
        }

        SpawnAnimal.transform.parent = _animalHolder;
        SpawnAnimal.GetComponent<RectTransform>().localPosition = Vector3.zero;
        SpawnAnimal.GetComponent<RectTransform>().localScale = Vector3.one;

        SpawnAnimal.GetComponent<SpiderBattleAnimal>().SpotID = this;
        _spotDamage = SpawnAnimal.GetComponent<SpiderBattleAnimal>().AnimalDmg[_spotRowNumber];
    }

    public GameObject TutorialSetup()
    {
        Debug.Log("SETTING UP ANIMAL: " + _tutorialAnimal);
        if (_tutorialAnimal == null){
            SpawnAnimal = null;
            return null;

        }

        var spawnAnimal = Instantiate(_tutorialAnimal);
        // The tutorial animal is kept only when the number stored under its Name is above zero;
        // otherwise the new copy is destroyed and the spot stays empty.
        if (VariableAct.diff.GetValue(spawnAnimal.GetComponent<SpiderBattleAnimal>().Name).AsNumber <= 0){
            Destroy(spawnAnimal);
            SpawnAnimal = null;

            return null;
        }

        SpawnAnimal = spawnAnimal;

        SpawnAnimal.transform.parent = _animalHolder;
        SpawnAnimal.GetComponent<RectTransform>().localPosition = Vector3.zero;
        SpawnAnimal.GetComponent<RectTransform>().localScale = Vector3.one;

        SpawnAnimal.GetComponent<SpiderBattleAnimal>().SpotID = this;

        if (SpawnAnimal != null)
        {
            _spotDamage = SpawnAnimal.GetComponent<SpiderBattleAnimal>().AnimalDmg[_spotRowNumber];
        }

        

        return SpawnAnimal;
    }

    public void ShowDamageIndicator()
    {
        

        if (_placeImage != null)
        {
            // Completing running tweens first keeps a pending fade from overwriting the alpha set
            // below.
            _placeImage.DOComplete();
            var col = _placeImage.color;
            col.a = 1;
            _placeImage.color = col;
        }
            
        

        // Only a spot holding an animal or a defence building is marked under attack; an empty
        // spot gets the highlight but not the flag.
        if (SpawnAnimal != null || DefenceSpot)
        {
            UnderAttack = true;
        }
        else
        {
            UnderAttack = false;
        }
    }

    public void HideDamageIndicator()
    {
        if (_placeImage != null)
        {
            _placeImage.DOComplete();
            var col = _placeImage.color;
            col.a = 0;
            _placeImage.color = col;
        }

        UnderAttack = false;
    }

    /// <summary>
    /// Loops until the coroutine is stopped, alternating a fade to opaque and a fade to transparent
    /// every 0.8 seconds.
    /// </summary>
    private IEnumerator SpotFade()
    {
        float fadeTime = .8f;
        bool inverse = false;
        while (true)
        {
            if (!inverse)
            {
                inverse = true;
                _placeImage.DOFade(1, fadeTime);
            }
            else
            {
                inverse = false;
                _placeImage.DOFade(0, fadeTime);
            }
            yield return new WaitForSeconds(fadeTime);
        }
    }

    /// <summary>
    /// States are written during the walk, so a spot that turns Human here can make empty
    /// neighbours visited later turn Human too. For example, in a chain where A is Human and B and
    /// C are empty, B becomes Human before recursing, and then C does.
    /// </summary>
    public void CheckBattleArea()
    {
        if (IsInteractable)
        {
            // True when at least one neighbour is Human; with no connected spots it stays false
            // and the spot falls back to Healer or Idle.
            bool check = false;
            foreach (var spot in _connectedSpots)
            {
                if (spot.SpotState == SpiderBattleSpotState.Human)
                {
                    check = true;
                    break;
                }
            }

            if (check)
            {                
                ShowDamageIndicator();

                if (SpawnAnimal != null)
                {
                    _spotState = SpiderBattleSpotState.Attack;
                }
                else
                {
                    _spotState = SpiderBattleSpotState.Human;
                }
            }
            else
            {
                HideDamageIndicator();

                if (SpawnAnimal != null)
                {
                    _spotState = SpiderBattleSpotState.Healer;
                }
                else
                {
                    _spotState = SpiderBattleSpotState.Idle;
                }
            }


            // Only the first visit spreads the walk to neighbours; later visits still update this
            // spot's own state and highlight.
            if (!Visited)
            {
                Visited = true;
            
                foreach (var spot in _connectedSpots)
                {
                    spot.CheckBattleArea();
                }
            }
        }
        else if (DefenceSpot)
        {
            bool check = false;
            foreach (var spot in _connectedSpots)
            {
                if (spot.SpotState == SpiderBattleSpotState.Human)
                {
                    check = true;                    
                    break;
                }
            }

            if (check)
            {
                ShowDamageIndicator();
                _spotState = SpiderBattleSpotState.Attack;
                
                
            }
            else
            {
                HideDamageIndicator();
                _spotState = SpiderBattleSpotState.Defence;
            }


            if (!Visited)
            {
                Visited = true;
            }
        }
    }



    /// <summary>
    /// Turns a defence spot into a plain interactable spot, so later walks take the first branch of
    /// CheckBattleArea.
    /// </summary>
    public void DefenceBrokenChangeToInteractable()
    {
        IsInteractable = true;        
        _defenceBuildingImage.enabled = false;
        _isDefenceBuldingSpot = false;
    }

    /// <summary>
    /// Requires SpawnAnimal to be set. The animal's own coroutines are stopped so nothing else
    /// changes its images during the half-second fade.
    /// </summary>
    public void GetRidOfAnimal()
    {
        Image[] images = SpawnAnimal.GetComponentsInChildren<Image>();
        SpawnAnimal.GetComponent<SpiderBattleAnimal>().StopAllCoroutines();

        foreach (var image in images)
        {
            image.DOComplete();
            image.DOFade(0, .5f);
        }

        StartCoroutine(SetToNullAnimalRoutine());
    }

    private IEnumerator SetToNullAnimalRoutine()
    {
        // Waits as long as the fade started in GetRidOfAnimal before destroying. SetAnimal with no
        // argument then clears the reference and the damage.
        yield return new WaitForSeconds(.5f);
        Destroy(SpawnAnimal);
        SetAnimal();
    }

    /// <summary>
    /// Maps health to a sprite: 5 uses index 2, 3 or 4 use index 1, and 1 or 2 use index 0. Any
    /// other value, including fractions such as 4.5, leaves the sprite unchanged.
    /// </summary>
    public void SetDefenceHealthIndicator(float h)
    {
        if (h == 5)
        {
            _defenceBuildingImage.sprite = _defenceSprites[2];
            return;
        }

        if (h == 3 || h == 4)
        {
            _defenceBuildingImage.sprite = _defenceSprites[1];
            return;
        }

        if (h == 1 || h == 2)
        {
            _defenceBuildingImage.sprite = _defenceSprites[0];
            return;
        }

    }

    private void Start()
    {
        if (_isDefenceBuldingSpot)
        {
            IsInteractable = false;

            // Health is read from VariableAct.diff under the name in DefenceVariableString; a
            // value of zero or less removes the building and leaves a normal spot.
            var defenceMaxHealth = VariableAct.diff.GetValue(DefenceVariableString).AsNumber;

            if (defenceMaxHealth > 0)
            {
                SetDefenceHealthIndicator(defenceMaxHealth);
                _defenceBuildingImage.enabled = true;
            }
            else
            {
                IsInteractable = true;
                _defenceBuildingImage.enabled = false;
                _isDefenceBuldingSpot = false;
            }
        }
    }
}

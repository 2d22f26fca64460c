/*
 * Drives the look of one animal in the spiderweb battle: its health sprite, grey or white tint,
 * damage flash, and a preview of the sprite it would show after an attack while its spot is under
 * attack. Health comes from VariableAct.diff under the animal's name. During
 * SpiderwebBattleBackground's strategy state, Update runs either UpdateAttackState or
 * UpdateAnimalState each frame. The attack preview loops in FadeDeath, which is held in
 * _fadeRoutine and stopped by UpdateAnimalState, ShowDamage and OnDestroy. Activate, Deactivate
 * and alreadyreplaced decide whether the animal may still be repositioned.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpiderBattleAnimal : MonoBehaviour
{
    [SerializeField] private SOBattleAnimals _animalSpec;

    [SerializeField] private Image _animalImg;

    [SerializeField] private Image _dmgAnimalImg;

    [SerializeField] private Image _bgImg;

    [HideInInspector] public SpiderBattleSpot SpotID;

    [HideInInspector] public string Name;

    public int[] AnimalDmg { get => _animalSpec.RowAnimalDamage; }

    /// <summary>
    /// Holds only the FadeDeath loop. PlayDamageFlash is not stored here, so stopping this does not
    /// end a flash.
    /// </summary>
    private IEnumerator _fadeRoutine = null;

    /// <summary>
    /// True between Activate and Deactivate; it selects half background alpha and allows
    /// FadeDeath's crossfade.
    /// </summary>
    private bool enableRepositionning = false;

    private int _animalsAttackNumber;

    /// <summary>
    /// Once true, Activate greys the animal at once and CheckReplaceable returns false.
    /// </summary>
    public bool alreadyreplaced = false;

    public SpiderAnimalState currentState;

    /// <summary>
    /// Health of 3 or more is healthy, 2 injured and 1 critical, all set without a flash. Other
    /// values such as 0 or 1.5 leave currentState as it was and keep the healthy sprite.
    /// </summary>
    public void Awake()
    {
        _animalImg.sprite = _animalSpec.HealthySprite;
        float health = VariableAct.diff.GetValue(_animalSpec.AnimalName).AsNumber;
        if (health >= 3)
            SetState(SpiderAnimalState.Healthy, false);
        else if (health == 2)
            SetState(SpiderAnimalState.Injured, false);
        else if (health == 1)
            SetState(SpiderAnimalState.Critical, false);
        // Awake greys the animal; an animal that starts injured or critical is also marked
        // replaced here.
        Deactivate();
        Name = _animalSpec.AnimalName;
        Color tempColor = _dmgAnimalImg.color;
        // The damage image stays invisible until a preview or crossfade shows it.
        tempColor.a = 0f;
        _dmgAnimalImg.color = tempColor;
        UpdateAnimalState();
    }

    public void SetState(SpiderAnimalState state, bool showDamage = true)
    {
        currentState = state;

        if (state == SpiderAnimalState.Healthy)
        {
            _animalImg.sprite = _animalSpec.HealthySprite;
        }
        else if (state == SpiderAnimalState.Injured)
        {
            _animalImg.sprite = _animalSpec.InjuredSprite;
        }
        else if (state == SpiderAnimalState.Critical)
        {
            _animalImg.sprite = _animalSpec.CritialHealthSprite;
        }
        if (showDamage)
            ShowDamage();
    }

    /// <summary>
    /// Clearing _fadeRoutine here lets the next UpdateAttackState start a fresh loop. The alpha
    /// resets apply only with HiddenFunctionality.
    /// </summary>
    private void ShowDamage()
    {
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
            _fadeRoutine = null;
            if (SpiderwebBattleBackground.Instance.HiddenFunctionality)
            {

                _bgImg.DOComplete();
                Color tempColor = _bgImg.color;
                tempColor.a = 0f;
                _bgImg.color = tempColor;

                _animalImg.DOComplete();
                tempColor = _animalImg.color;
                tempColor.a = enableRepositionning ? 0.5f : 1f;
                _animalImg.color = tempColor;

                _dmgAnimalImg.DOComplete();
                tempColor = _dmgAnimalImg.color;
                tempColor.a = 0f;
                _dmgAnimalImg.color = tempColor;
            }
        }
        StartCoroutine(PlayDamageFlash());
    }

    private void Update()
    {
        if (SpiderwebBattleBackground.Instance.StrategyState)
        {
            // The attacker count is cached each frame for UpdateAttackState.
            _animalsAttackNumber = SpiderwebBattleBackground.Instance.NumberOfAnimalAttackers();
            if (SpotID.UnderAttack)
                UpdateAttackState();
            else
                UpdateAnimalState();
        }
    }

    /// <summary>
    /// Runs every frame the spot is not under attack. It stops the preview and sets background
    /// alpha to 0.5 while repositioning, otherwise 1. With HiddenFunctionality, it also re-applies
    /// the state sprite, shows the animal image and hides the damage image.
    /// </summary>
    private void UpdateAnimalState()
    {
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
            _fadeRoutine = null;
        }

        _bgImg.DOComplete();
        Color tempColor = _bgImg.color;
        tempColor.a = enableRepositionning ? 0.5f : 1f;
        _bgImg.color = tempColor;

        if (SpiderwebBattleBackground.Instance.HiddenFunctionality)
        {
            if (currentState == SpiderAnimalState.Healthy)
            {
                _animalImg.sprite = _animalSpec.HealthySprite;
            }
            else if (currentState == SpiderAnimalState.Injured)
            {
                _animalImg.sprite = _animalSpec.InjuredSprite;
            }
            else if (currentState == SpiderAnimalState.Critical)
            {
                _animalImg.sprite = _animalSpec.CritialHealthSprite;
            }

            _animalImg.DOComplete();
            tempColor = _animalImg.color;
            tempColor.a = 1f;
            _animalImg.color = tempColor;

            _dmgAnimalImg.DOComplete();
            tempColor = _dmgAnimalImg.color;
            tempColor.a = 0f;
            _dmgAnimalImg.color = tempColor;
        }
    }

    public void Selectable()
    {
        GetComponent<Collider2D>().enabled = true;
    }

    /// <summary>
    /// An already replaced animal passes straight to Deactivate, which sets enableRepositionning
    /// back to false.
    /// </summary>
    public void Activate()
    {
        enableRepositionning = true;
        if (alreadyreplaced)
        {
            Deactivate();
        }
        else
        {
            _animalImg.DOColor(Color.white, 0.5f);
            _dmgAnimalImg.DOColor(Color.white, 0.5f);
        }
    }

    public void Unselectable()
    {
        GetComponent<Collider2D>().enabled = false;
    }

    public void Deactivate()
    {
        _animalImg.DOColor(Color.grey, 0.5f).SetDelay(0.5f);
        _dmgAnimalImg.DOColor(Color.grey, 0.5f).SetDelay(0.5f);
        enableRepositionning = false;
        // Any non-healthy animal is marked replaced the first time it is deactivated.
        if ((currentState != SpiderAnimalState.Healthy) && !alreadyreplaced)
        {
            alreadyreplaced = true;

        }
    }

    public bool CheckReplaceable()
    {
        if (alreadyreplaced)
            return false;
        return true;
    }

    /// <summary>
    /// Picks a damaged sprite from the stored value minus an amount set by the attacker count.
    /// </summary>
    private void UpdateAttackState()
    {
        float _tempAnimalAttackPoint = VariableAct.diff.GetValue(_animalSpec.AnimalName).AsNumber;

        if (_fadeRoutine == null)
        {
            // Started only once; later frames reuse the running loop.
            _fadeRoutine = FadeDeath();
            StartCoroutine(_fadeRoutine);
        }

        _bgImg.DOFade(0f, 0.4f);

        // Subtracts 1 for three or more attackers, 2 for two and 3 for one. Example: value 5 with
        // two attackers gives 3, which is not above 3 but is above 0, so the injured-injured
        // sprite is used. With no attackers, the sprite stays as it was.
        if (_animalsAttackNumber >= 3)
        {
            if ((_tempAnimalAttackPoint - 1) > 3)
                _dmgAnimalImg.sprite = _animalSpec.HealthyInjuredSprite;
            else if ((_tempAnimalAttackPoint - 1) > 0)
            {
                _dmgAnimalImg.sprite = _animalSpec.InjuredInjuredSprite;
            }
            else
            {
                _dmgAnimalImg.sprite = _animalSpec.CriticalInjuredSprite;
            }
        }
        else if (_animalsAttackNumber == 2)
        {
            if ((_tempAnimalAttackPoint - 2) > 3)
                _dmgAnimalImg.sprite = _animalSpec.HealthyInjuredSprite;
            else if ((_tempAnimalAttackPoint - 2) > 0)
            {
                _dmgAnimalImg.sprite = _animalSpec.InjuredInjuredSprite;
            }
            else
            {
                _dmgAnimalImg.sprite = _animalSpec.CriticalInjuredSprite;
            }
        }
        else if (_animalsAttackNumber == 1)
        {
            if ((_tempAnimalAttackPoint - 3) > 3)
                _dmgAnimalImg.sprite = _animalSpec.HealthyInjuredSprite;
            else if ((_tempAnimalAttackPoint - 3) > 0)
            {
                _dmgAnimalImg.sprite = _animalSpec.InjuredInjuredSprite;
            }
            else
            {
                _dmgAnimalImg.sprite = _animalSpec.CriticalInjuredSprite;
            }
        }  
    }

    /// <summary>
    /// Never ends by itself. Each pass waits one frame, then, while repositioning, swaps which
    /// image fades in over 0.8 seconds, only with HiddenFunctionality. It then waits 1.5 seconds
    /// with HiddenFunctionalityV02, otherwise 0.8.
    /// </summary>
    private IEnumerator FadeDeath()
    {
        bool iterate = true;
        float fadeTime = 0.8f;
        while (true)
        {
            yield return 0;
            if (enableRepositionning)
            {
                if (iterate)
                {
                    if (SpiderwebBattleBackground.Instance.HiddenFunctionality)
                    {
                        _animalImg.DOFade(0f, fadeTime);
                        _dmgAnimalImg.DOFade(1f, fadeTime);
                    }
                    iterate = false;
                }
                else
                {
                    if (SpiderwebBattleBackground.Instance.HiddenFunctionality)
                    {
                        _animalImg.DOFade(1f, fadeTime);
                        _dmgAnimalImg.DOFade(0f, fadeTime);
                    }

                    iterate = true;
                }
            }
            if (SpiderwebBattleBackground.Instance.HiddenFunctionalityV02)
                yield return new WaitForSeconds(1.5f);
            else
                yield return new WaitForSeconds(fadeTime);
        }
    }

    private void OnDestroy()
    {
        // Stops the preview loop when the object is destroyed.
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
        }
    }

    /// <summary>
    /// startSprite is taken after SetState has already changed the sprite, so the flash returns to
    /// the new state's sprite.
    /// </summary>
    private IEnumerator PlayDamageFlash()
    {
        var startSprite = _animalImg.sprite;
        if (currentState == SpiderAnimalState.Healthy)
        {
            _animalImg.sprite = _animalSpec.HealthyInjuredSprite;
        }
        else if (currentState == SpiderAnimalState.Injured)
        {
            _animalImg.sprite = _animalSpec.InjuredInjuredSprite;
        }
        else if (currentState == SpiderAnimalState.Critical)
        {
            _animalImg.sprite = _animalSpec.CriticalInjuredSprite;
        }

        _bgImg.DOComplete();
        Color tempColor = _bgImg.color;
        tempColor.a = 0f;
        _bgImg.color = tempColor;

        RectTransform[] allTransforms = GetComponentsInChildren<RectTransform>();
        foreach (var item in allTransforms)
        {
            // Punch-scales every RectTransform in the children, including this object's own.
            item.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.75f, 6, 1);
        }


        yield return new WaitForSeconds(1.5f);

        _animalImg.sprite = startSprite;
        // After 1.5 seconds the background gets alpha 0.5 while repositioning, otherwise 1, with
        // its colour otherwise as it was when the flash began.
        tempColor.a = enableRepositionning ? 0.5f : 1f;
        _bgImg.color = tempColor;
    }
}

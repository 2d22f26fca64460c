/*
 * Drives a magnifier glass that follows the pointer and shows a label, a character portrait and
 * consequence feedback for whichever spot it hovers. Awake caches components, collapses the glass
 * and sets the horizontal screen margin and the vertical touch threshold. Each frame, Update
 * clamps the pointer, moves the glass toward it and, during play, hides or restores the glass as
 * the pointer crosses that threshold. SetActive grows the glass, and ActivateGlass marks it live.
 * SetUnactive shrinks it and calls DeActivate. Activate fills the label, portrait, arrow and
 * bubbles from a spot, and DeActivate clears them again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// This class controls the behaviour of the magnifier glass according to present
/// interactable elements.
/// </summary>
public class MagnifierAct : MonoBehaviour
{
#region INSPECTOR_DECLARATIONS
    /// <summary>
    /// Optional backdrop behind the portrait; every use checks its Image for null, and its alpha
    /// starts at 0 and is faded by ShowPortrait and HidePortrait.
    /// </summary>
    [SerializeField]
    private RectTransform _portraitBackground;

    /// <summary>
    /// Sprite given to the label's Image when ShowText is called with isAction true; the sprite
    /// below is used otherwise.
    /// </summary>
    [Header("Magnifier References")]
    [SerializeField]
    private Sprite _interactableTextSprite;

    [SerializeField]
    private Sprite _nonInteractableTextSprite;

    [Header("Player Feedback References")]
    [Space]

    public Color informationColor;
    /// <summary>
    /// ShowText colours the label with actionColor when isAction is true, otherwise with
    /// informationColor.
    /// </summary>
    public Color actionColor;

    /// <summary>
    /// Activate tweens the magnifier up to this scale on hover, and SetActive and DeActivate shrink
    /// it back to _minScale.
    /// </summary>
    [SerializeField]
    private Vector3 _maxScale = Vector3.one;

    [SerializeField]
    private Vector3 _minScale = new Vector3(0.8f, 0.8f, 0.8f);

    /// <summary>
    /// Pulse alternates the ring's colour between this and _originalColor every half second.
    /// </summary>
    [SerializeField]
    private Color _validateColor = Color.green;
#endregion

#region SUBCLASS_AND_ENUMERATIONS
#endregion

#region OWN_VARIABLES_AND_COMPONENTS

    /// <summary> The Y position of the prtrait when visible. </summary>
    public float portraitYshown = 100;

    /// <summary> The Y position of the portrait when hidden. </summary>
    public float portraitYhidden = -100;

    /// <summary> The canvas size. </summary>
    private Vector2 canvasize = Vector2.zero;

    /// <summary> The size of the magnifier glass. </summary>
    public float glassSize = 200;

    /// <summary> The size of the dot indicator. </summary>
    public float dotSize = 30;

    /// <summary> The position of the glass. </summary>
    public Vector2 glassPosition = Vector2.zero;

    /// <summary> The input position of the glass. </summary>
    private Vector2 inputPosition = new Vector2(0, 320); // Center position for draw

    /// <summary> The input decal for a proper position. </summary>
    private Vector3 decalInput = new Vector3(0.5f, -0.17f, 0);

    /// <summary> The height of the arrows. </summary>
    private float arrowPos = -20;
#endregion

#region REFERENCES

    /// <summary>
    /// Slides between portraitYhidden and portraitYshown at a fixed x of -25.
    /// </summary>
    public RectTransform portrait;
    public RectTransform arrowTrans;
    /// <summary>
    /// Stays null when arrowTrans is unassigned, so the consequence methods check it before use.
    /// </summary>
    private Image arrow;
    public Sprite greenArrow;
    public Sprite redArrow;
    private Image portraitIm;
    private Image _portraitBackgroundIm;

    /// <summary>
    /// True only from ActivateGlass until the next SetUnactive. Update uses it, together with
    /// MagnifierActive, to decide whether to re-show the glass.
    /// </summary>
    private bool isActive = false;
    public bool IsActive => isActive;

    private RectTransform magnifier;

    public RectTransform action;
    public TMP_Text actionText;

    public RectTransform glass;
    public RectTransform aroundGlass;
    public Image insideFill;
    public RectTransform detail;
    public RectTransform background;
    /// <summary>
    /// Rebuilt from the children of the parent's "bubbles" object in SetActive; ShowConsequences
    /// looks up bubbles here by name.
    /// </summary>
    private List<BubbleAct> scBubbles;

    /// <summary>
    /// The detail's starting x scale, read in Awake; Update uses it to move the magnified content
    /// opposite to the glass.
    /// </summary>
    private float multiplier;

    public List<Transform> dots;
    public List<Transform> images;

    /// <summary>
    /// Cleared by SetUnactive unless tempDisable is set; while true during play, Update may switch
    /// the glass on or off by pointer height.
    /// </summary>
    [HideInInspector]
    public bool MagnifierActive = false;
    /// <summary>
    /// Looked up again in Activate if it is still null.
    /// </summary>
    private PortraitsController _portraitsRef;

    private RectTransform _magnifierRectTransform;
    /// <summary>
    /// The ring's Image colour at Awake, which Pulse returns to.
    /// </summary>
    private Color _originalColor;
    private IEnumerator _pulseRoutine;
    private IEnumerator _feedbackRoutine;

    /** Check this Y value. If the devices y touch is greater than this,
     *  the magnifier won't be displayed.
     */
    private float _maxYTouchValue;

    /// <summary>
    /// Reset to 0 on each Activate.
    /// </summary>
    private float fillTarget;
#endregion

    /// <summary>
    /// Reads multiplier before anything else changes the detail's scale, then collapses the glass
    /// at once with SetUnactive(true).
    /// </summary>
    private void Awake()
    {
        if (arrowTrans != null)
            arrow = arrowTrans.GetComponent<Image>();
        multiplier = detail.localScale.x;
        canvasize = base.transform.parent.GetComponent<RectTransform>().sizeDelta;
        magnifier = GetComponent<RectTransform>();
        _magnifierRectTransform = GetComponent<RectTransform>();
        SetUnactive(true);
        portraitIm = portrait.GetComponent<Image>();
        if (_portraitBackground != null)
        {
            _portraitBackgroundIm = _portraitBackground.GetComponent<Image>();
        }
        _originalColor = aroundGlass.GetComponent<Image>().color;

        // Starts the portrait backdrop fully transparent, so the fade to alpha 1 in ShowPortrait
        // is what reveals it.
        if (_portraitBackgroundIm != null)
        {
            Color c = _portraitBackgroundIm.color;
            c.a = 0;
            _portraitBackgroundIm.color = c;
        }

        aroundGlass.GetComponent<Image>().enabled = false;

        _portraitsRef = FindObjectOfType<PortraitsController>();

        // Set max Y value. We allow Y positions below 60% of the screen height.
        _maxYTouchValue = Screen.height * 0.6f;

        // limitX is the margin kept from each screen edge: 10% of the width in portrait and 4% in
        // landscape. A 1080-wide portrait screen gives 108.
        if (!ScreenOrientation.Instance.isLandscape)
        {
            limitX = Screen.width * 10f / 100f;
        }
        else
        {
            limitX = Screen.width * 4f / 100f;
        }
    }

    /// <summary>
    /// With direct, the sizes are set at once and ActivateGlass runs immediately. Otherwise the
    /// sizes are tweened, and ActivateGlass runs when the 0.4 s glass tween completes. The ring is
    /// 16 wider than the glass: with glassSize 200, the glass is 200×200 and the ring 216×216.
    /// </summary>
    public void SetActive(bool direct = false)
    {
        Cursor.visible = false;
        aroundGlass.GetComponent<Image>().enabled = true;
        Vector2 glassPosition = inputPosition;
        Vector2 textPosition = new Vector2(0, glassSize + 60);
        Vector2 FinGlass = new Vector2(glassSize, glassSize);
        Vector3 FinAround = new Vector2(glassSize + 16, glassSize + 16);

        if (direct)
        {
            magnifier.position = glassPosition;
            glass.sizeDelta = FinGlass;
            aroundGlass.sizeDelta = FinAround;
            ActivateGlass();
            return;
        }
        else
        {
            magnifier.DOMove(glassPosition, 0.15f).SetEase(Ease.OutCirc);
            glass.DOSizeDelta(FinGlass, 0.4f).OnComplete(ActivateGlass);
            aroundGlass.DOSizeDelta(FinAround, 0.3f).SetEase(Ease.InBack);
            _magnifierRectTransform.DOScale(_minScale, 0.2f).SetEase(Ease.OutSine);
        }

        // Only reached on the animated path, because the direct branch returns above.
        scBubbles = new List<BubbleAct>();
        Transform bubbles = base.transform.parent.Find("bubbles");
        if (bubbles != null)
        {
            foreach (Transform bubble in bubbles)
            {
                scBubbles.Add(bubble.GetComponent<BubbleAct>());
            }
        }
    }

    /// <summary>
    /// Outside play it returns early, so the glass may be grown while isActive stays false. The
    /// fill is sized glassSize + 16, which is 216 for 200.
    /// </summary>
    private void ActivateGlass()
    {
        // Check if we are on menu and don't allow animation
        if (!ControllerAct.diff.InGame)
        {
            return;
        }

        Cursor.visible = false;
        MagnifierActive = true;
        isActive = true;
        insideFill.fillAmount = 0;
        insideFill.enabled = true;
        insideFill.rectTransform.sizeDelta = new Vector2(glassSize + 20 - 4, glassSize + 20 - 4);
    }

    /// <summary>
    /// With tempDisable, MagnifierActive stays true, so Update can call SetActive again once the
    /// pointer drops back below the threshold. The ring shrinks to dotSize, 30×30 by default. The
    /// animated move back waits 0.8 s before starting.
    /// </summary>
    public void SetUnactive(bool direct = false, bool tempDisable = false)
    {
        Cursor.visible = true;
        // Temporary disable magnifier when user inputs Y value above a threshold
        if (!tempDisable)
        {
            MagnifierActive = false;
        }

        Vector2 originalPosition = inputPosition;
        Vector2 zero = Vector2.zero;
        Vector2 aroFin = new Vector2(dotSize, dotSize);
        insideFill.fillAmount = 0;
        isActive = false;
        insideFill.enabled = false;
        DeActivate(direct);
        if (direct)
        {
            if (magnifier != null)
            {
                magnifier.anchoredPosition = originalPosition;
            }
            if (glass != null)
            {
                // Stops an unfinished activation, whose end would turn the glass back on.
                glass.DOKill();
                glass.sizeDelta = zero;
            }
            if (aroundGlass != null)
            {
                aroundGlass.sizeDelta = aroFin;
                aroundGlass.GetComponent<Image>().enabled = false;
            }
        }
        else
        {
            magnifier.DOAnchorPos(originalPosition, 0.3f).SetDelay(0.8f).SetEase(Ease.OutCirc);
            // Kills the running size tween first, so a pending OnComplete from SetActive cannot
            // re-activate the glass while it shrinks.
            glass.DOKill();
            glass.DOSizeDelta(zero, 0.5f);
            aroundGlass.DOSizeDelta(aroFin, 0.6f).SetEase(Ease.OutBack);
            aroundGlass.GetComponent<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Collapses the label to scale 0 at half the glass height. Any
    /// MagnifierTextVisibilityController on it is switched off in both branches.
    /// </summary>
    private void HideText(bool direct = false)
    {
        Vector2 finOri = new Vector2(0, glassSize * 0.5f);
        Vector3 finScale = new Vector3(0, 0, 1);

        actionText.enabled = false;
        if (direct)
        {
            action.anchoredPosition = finOri;
            action.transform.localScale = finScale;
            if (action.GetComponent<MagnifierTextVisibilityController>()) {
                action.GetComponent<MagnifierTextVisibilityController>().Active = false;
            }
        }
        else
        {
            action.DOAnchorPos(finOri, 0.4f);
            action.transform.DOScale(finScale, 0.4f);
            if (action.GetComponent<MagnifierTextVisibilityController>()) {
                action.GetComponent<MagnifierTextVisibilityController>().Active = false;
            }
        }
    }

    /// <summary>
    /// Places the label just above the glass, at y = glassSize - 8 (192 for 200), and picks its
    /// colour and sprite from isAction.
    /// </summary>
    private void ShowText(string text, bool isAction, bool direct = false)
    {
        Vector2 finalPosition = new Vector2(0, glassSize - 8);
        Vector3 finalScale = new Vector3(1, 1, 1);

        actionText.enabled = true;

        actionText.text = text;
        actionText.color = isAction ? actionColor : informationColor;

        action.GetComponent<Image>().sprite = isAction ? _interactableTextSprite : _nonInteractableTextSprite;

        if (direct)
        {
            action.anchoredPosition = finalPosition;
            action.transform.localScale = finalScale;
            if (action.GetComponent<MagnifierTextVisibilityController>()) {
                action.GetComponent<MagnifierTextVisibilityController>().Active = true;
            }
        }
        else
        {
            action.DOAnchorPos(finalPosition, 0.4f);
            action.transform.DOScale(finalScale, 0.4f);
            if (action.GetComponent<MagnifierTextVisibilityController>()) {
                action.GetComponent<MagnifierTextVisibilityController>().Active = true;
            }
        }
    }

    /// <summary>
    /// DOComplete jumps any running portrait tween to its end, so a new slide does not fight a
    /// half-finished one.
    /// </summary>
    private void ShowPortrait(Sprite sprite, Sprite bg, bool direct = false)
    {
        Vector2 finalPosition = new Vector2(-25, portraitYshown);
        portraitIm.sprite = sprite;
        if (_portraitBackgroundIm != null)
        {
            _portraitBackgroundIm.sprite = bg;
        }
        if (direct)
        {
            portrait.anchoredPosition = finalPosition;
            if (_portraitBackgroundIm != null)
            {
                var c = _portraitBackgroundIm.color;
                c.a = 1;
                _portraitBackgroundIm.color = c;
            }
        }
        else
        {
            portrait.DOComplete();
            portrait.DOAnchorPos(finalPosition, 0.5f);
            if (_portraitBackgroundIm != null)
            {
                _portraitBackgroundIm.DOComplete();
                _portraitBackgroundIm.DOFade(1, 0.25f);
            }
        }
    }

    /// <summary>
    /// Mirrors ShowPortrait, slides the portrait down to portraitYhidden and fades the backdrop to
    /// 0.
    /// </summary>
    private void HidePortrait(bool direct = false)
    {
        Vector2 finalPosition = new Vector2(-25, portraitYhidden);
        if (direct)
        {
            portrait.anchoredPosition = finalPosition;
            if (_portraitBackgroundIm != null)
            {
                var c = _portraitBackgroundIm.color;
                c.a = 0;
                _portraitBackgroundIm.color = c;
            }
        }
        else
        {
            portrait.DOComplete();
            portrait.DOAnchorPos(finalPosition, 0.4f);
            if (_portraitBackgroundIm != null)
            {
                _portraitBackgroundIm.DOComplete();
                _portraitBackgroundIm.DOFade(0, 0.25f);
            }
        }
    }

    /// <summary>
    /// Clamps x into [limitX, width - limitX]. On a 1000-wide landscape screen, limitX is 40, so a
    /// pointer at 10 becomes 40 and one at 990 becomes 960.
    /// </summary>
    private void Update()
    {
        float constrainedX;
        if (Input.mousePosition.x < limitX)
        {
            constrainedX = limitX;
        }
        else if (Input.mousePosition.x > Screen.width - limitX)
        {
            constrainedX = (Screen.width - limitX);
        }
        else
        {
            constrainedX = Input.mousePosition.x;
        }

        inputPosition = Camera.main.ScreenToWorldPoint(new Vector3(constrainedX, Input.mousePosition.y, 0));

        // When the pointer is above the threshold and the glass is already hidden, the method
        // returns before moving anything. Outside play, or with MagnifierActive false, the glass
        // always follows.
        if (MagnifierActive && ControllerAct.diff.InGame)
        {
            /** If the position of the input is too high and magnifier is active, 
             *  deactivate the magnifier.
             */
            if (Input.mousePosition.y >= _maxYTouchValue && isActive)
            {
                SetUnactive(direct: true, tempDisable: true);
            }
            // If the position is lower than the threshold, activate the magnifier.
            else if (Input.mousePosition.y < _maxYTouchValue && !isActive)
            {
                SetActive(direct: true);
            }
            // Otherwise, if the magnifier is not active, skip.
            else if (!isActive)
            {
                return;
            }
        }

        // A factor of deltaTime*10 at 60 fps is about 0.17, so each frame closes roughly a sixth
        // of the remaining gap.
        magnifier.position = Vector2.Lerp(magnifier.position, inputPosition, Time.deltaTime * 10);
        // Aims the sampling point 20% of glassSize above the magnifier, 40 units for 200.
        glassPosition = magnifier.anchoredPosition + glassSize * 0.2f * Vector2.up;
        // Moves the detail content opposite to the glass, so it stays aligned under the lens. With
        // multiplier 2 and glassPosition (100, 50), the target is (-198, -90).
        detail.anchoredPosition = Vector2.Lerp(detail.anchoredPosition, new Vector2(-glassPosition.x * multiplier + glassPosition.x * 0.02f, -glassPosition.y * (multiplier * 0.9f)), Time.deltaTime * 8);
    }

    /// <summary>
    /// Handbook spots always use action styling, and other spots count as actions when id &gt; -1.
    /// Empty text hides the label. If the spot's individual has an empty name, the method returns
    /// before ShowConsequences and before fillTarget is reset.
    /// </summary>
    public void Activate(SpotAct spot)
    {
        AudioController.Instance.PlaySound("hover");

        Cursor.visible = false;
        _magnifierRectTransform.DOScale(_maxScale, 0.25f).SetEase(Ease.OutBack);
        string Text = spot.GetSpot();
        bool isAction = spot.id > -1;
        string mood = "white";
        if (spot.highlight != null)
        {
            mood = spot.highlight.mood;
        }

        Individuals individual = spot.individual;
        if (!string.IsNullOrEmpty(Text))
        {
            if (spot.IsHandbook)
            {
                ShowText(Text, true);
                if (spot.spriteScriptable != null && spot.ShowHandbookWhenDiscovered)
                {
                    // Handbook portraits use the first healthy sprite as the portrait and the
                    // first injured sprite as the backdrop.
                    Sprite healthy = spot.spriteScriptable.healthySprites[0];
                    Sprite critical = spot.spriteScriptable.injuredSprites[0];
                    ShowPortrait(healthy, critical);
                }
            }
            else
            {
                ShowText(Text, isAction);
            }
        }
        else
        {
            HideText();
        }

        if (_portraitsRef == null)
            _portraitsRef = FindObjectOfType<PortraitsController>();

        if (individual != null && _portraitsRef != null)
        {
            if (string.IsNullOrEmpty(individual.name))
            {
                return;
            }

            // Picks sprites by the variable's value: 1 or below is critical, 2 or 3 is injured,
            // and 4 or above is healthy. A value such as 3.5 matches none of these, so both
            // sprites are passed as null. If several entries match, each calls ShowPortrait.
            for (int i = 0; i < _portraitsRef.portraitsPopulationImages.Count; ++i)
            {
                /** If in portrait index list there is a variable with the value of 
                 *  the observer in the spot, we have an index to get the appropriate
                 *  portrait for it.
                 */
                if (_portraitsRef.portraitsPopulationImages[i].variableName == individual.name)
                {
                    float getValue = VariableAct.diff.GetValue(_portraitsRef.portraitsPopulationImages[i].variableName).AsNumber;
                    Sprite portraitSprite = null;
                    Sprite bgSprite = null;

                    if (getValue <= 1)
                    {
                        portraitSprite = _portraitsRef.portraitsPopulationImages[i].aliveCriticalCharacterSprite;
                        bgSprite = _portraitsRef.portraitsPopulationImages[i].magnifierBgCritical;
                    }
                    else if (getValue == 2 || getValue == 3)
                    {
                        portraitSprite = _portraitsRef.portraitsPopulationImages[i].aliveInjuredCharacterSprite;
                        bgSprite = _portraitsRef.portraitsPopulationImages[i].magnifierBgInjured;
                    }
                    else if (getValue >= 4)
                    {
                        portraitSprite = _portraitsRef.portraitsPopulationImages[i].aliveHealthyCharacterSprite;
                        bgSprite = _portraitsRef.portraitsPopulationImages[i].magnifierBgHealthy;
                    }

                    /** Setting up the portrait */
                    ShowPortrait(portraitSprite, bgSprite);
                }
            }
        }

        ShowConsequences(spot);

        fillTarget = 0;
    }

    /// <summary>
    /// The portrait always hides with animation, whatever direct is.
    /// </summary>
    public void DeActivate(bool direct = false)
    {
        _magnifierRectTransform.DOScale(_minScale, 0.2f).SetEase(Ease.OutSine);
        HideText(direct);
        HidePortrait(direct: false);
        HideConsequences();
    }

    /// <summary>
    /// Loops until the coroutine is stopped, in a 1 s cycle of two colour tweens.
    /// </summary>
    IEnumerator Pulse()
    {
        while (true)
        {
            aroundGlass.GetComponent<Image>().DOColor(_validateColor, 0.5f);
            yield return new WaitForSeconds(0.5f);
            aroundGlass.GetComponent<Image>().DOColor(_originalColor, 0.5f);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// A consequence on the spot's own variable drives the arrow, if one is assigned. A positive
    /// value bobs a green arrow from arrowPos-18 up to +18 (-38 to -2), and any other value bobs a
    /// red arrow downward. Other consequences go to the bubble whose name matches the consequence's
    /// variable.
    /// </summary>
    private void ShowConsequences(SpotAct spot)
    {
        if (spot.highlight == null)
        {
            return;
        }

        bool hasArrow = false;

        if (spot.highlight.consequences.Count > 0)
        {
            foreach (Consequence consequence in spot.highlight.consequences)
            {
                if (consequence.var == spot.variable && arrowTrans != null)
                {
                    // Kills the previous looping tween, so the infinite loops do not stack on
                    // repeated hovers.
                    arrowTrans.DOKill();
                    hasArrow = true;
                    arrow.enabled = true;
                    if (consequence.val > 0)
                    {
                        arrow.sprite = greenArrow;
                        arrowTrans.anchoredPosition = new Vector2(0, arrowPos - 18);
                        arrowTrans.DOAnchorPosY(arrowPos + 18, 1).SetEase(Ease.OutSine).SetLoops(-1);
                    }
                    else
                    {
                        arrow.sprite = redArrow;
                        arrowTrans.anchoredPosition = new Vector2(0, arrowPos + 18);
                        arrowTrans.DOAnchorPosY(arrowPos - 18, 1).SetEase(Ease.OutSine).SetLoops(-1);
                    }
                }
                else
                {
                    BubbleAct bubble = scBubbles.Find(it => it.name == consequence.var);
                    if (bubble != null)
                    {
                        bubble.ShowBubble(consequence.val, this);
                    }
                }
            }
        }

        // Hides any arrow left from an earlier spot when no consequence matched this time.
        if (!hasArrow && arrow != null)
        {
            arrow.enabled = false;
        }
    }

    /// <summary>
    /// Stops the arrow's looping tween and then notifies OnHideConsequence listeners.
    /// </summary>
    private void HideConsequences()
    {
        if (arrow != null)
        {
            arrow.enabled = false;
            arrowTrans.DOKill();
        }
        if (OnHideConsequence != null)
        {
            OnHideConsequence();
        }
    }

    private float limitX;
    /// <summary>
    /// Invoked from HideConsequences, so it fires on every DeActivate.
    /// </summary>
    public Action OnHideConsequence;

    /// <summary>
    /// Clears the label, portrait and consequences whenever the component is disabled.
    /// </summary>
    void OnDisable()
    {
        DeActivate();
    }
}

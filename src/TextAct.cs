/*
 * Drives the dialogue box through ShowText, a coroutine that slides the box in and picks the
 * speaker's portrait slot from the current state and whether the speaker repeats. It then animates
 * portraits, sets the name label and alignment, fades text in per character and starts a
 * mouth-flap loop. Only at its end does it record state, last speaker, person and side for the
 * next call. HideText slides everything away and resets state after 0.4 s unless a new ShowText
 * arrived meanwhile, while HideDirect snaps to the hidden layout at once. Awake and OnEnable cache
 * the RectTransforms and register this component with ControllerAct.diff.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TextAct : MonoBehaviour
{
    [Header("DEBUG")]
    [SerializeField] protected bool _debugMode = false;
    [Header("Validation Checks")]
    [SerializeField] private bool _portraitOrientation = false;
    [SerializeField] private GameObject _validationScript; //Look for bugs in Editor before runtime
    
    [Space]
    [Header("References")] 
    [SerializeField] protected Image _leftNameBg;
    [SerializeField] private Image _rightNameBg;
    [SerializeField] private Image _centreNameBg;
    
    [SerializeField] protected TMP_Text _leftNameText;
    [SerializeField] private TMP_Text _rightNameText;
    [SerializeField] private TMP_Text _centreNameText;
    
    [Header("Narrator Settings")] 
    [SerializeField] private Image _narratorIndicator;
    [SerializeField] private Color _narratorFontColor;
    [SerializeField] private string _emptyString = "Empty Text";
    
    public float firstX = 100f;
    public float secondX = 300f;

    public float hiddenX = 700f;
    public float showCentreY = 300f;
    public float hideCentreY = 50f;
    
    public float showPortY = 300f;
    public float hidePortY = 50f;
    public float shownY = -450f;
    public float hiddenY = -900f;

    private Color _originalTextColor = Color.black;
    
    /// <summary>
    /// Layout the box is in; ShowText reads it to choose the next layout and writes the new one at
    /// its end.
    /// </summary>
    public enum States{ //go clockwise from hidden
        hidden,
        shownNoImage,
        shownLeftOnly,
        shownRightOnly,
        shownBoth,
        showCentre
    }

    public States state;
    public TMP_Text mainText; //This is the main textbox.
    protected RectTransform mainTrans;

    public Image leftImage;
    private RectTransform leftTrans;

    public Image rightImage;
    private RectTransform rightTrans;
    
    public Image centreImage;
    private RectTransform centreTrans;
    private float portraitX;
    protected float mainX;
    
    /// <summary>
    /// Key of the previous speaker, compared with the next key to keep the same side or swap;
    /// HideText and HideDirect reset it to "narrator".
    /// </summary>
    private string lastSpeaker;
    private bool lastSide; //true == left; false == right
    public Individuals lastPerson;

    /// <summary>
    /// True while the centre portrait is up, so the next sided speaker knows to lower it.
    /// </summary>
    private bool _centrePicActive = false;
    /// <summary>
    /// Tint used by ChangeColor; ShowText sets it to the original text colour or the narrator
    /// colour before fading in.
    /// </summary>
    private Color32 _currentColor;
    /// <summary>
    /// Fades the four vertex colours of every character between transparent and _currentColor over
    /// about 0.2 s, since timeTween grows by five times the frame time. up fades in and false fades
    /// out; blank text exits at once.
    /// </summary>
    private IEnumerator ChangeColor (bool up = true) {
        if(String.IsNullOrEmpty(mainText.text)) yield break;
        // Rebuilds the mesh so textInfo matches the current string before vertex colours are
        // edited.
        mainText.ForceMeshUpdate();
        
        var textInfo = mainText.textInfo;
        float timeTween = 0f;
        Color32 c0 = _currentColor;

        Color targ = _currentColor;
        if (up) {
            targ.a = 1;
            c0.a = 0;
        }
        else {
            c0.a = 255;
            targ.a = 0;
        }

        while (timeTween < 1f) {
            for (int i = 0; i < textInfo.characterCount; i++) {
                int index = textInfo.characterInfo[i].materialReferenceIndex;
                Color32[] colors = textInfo.meshInfo[index].colors32;
                
                int characterVertexIndex = textInfo.characterInfo[i].vertexIndex;
                // Each character eases with a higher power so later characters lag: at timeTween
                // 0.5 the first character is halfway, while the eleventh, with exponent 2, is a
                // quarter of the way.
                float timeTweenPowered = Mathf.Pow(timeTween, (i + 10) * .1f);
                Color32 col = Color32.Lerp(c0, targ, timeTweenPowered);
                colors[characterVertexIndex] = col;
                colors[characterVertexIndex + 1] = col;
                colors[characterVertexIndex + 2] = col;
                colors[characterVertexIndex + 3] = col;
            }
            mainText.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);

            timeTween += Time.deltaTime * 5;
            yield return 0;
        }
        // Just so the max value is the target value
        for(int i = 0; i < textInfo.characterCount; i++) {
            int index = textInfo.characterInfo[i].materialReferenceIndex;
            Color32[] colors = textInfo.meshInfo[index].colors32;
                
            int characterVertexIndex = textInfo.characterInfo[i].vertexIndex;
            colors[characterVertexIndex] = targ;
            colors[characterVertexIndex + 1] = targ;
            colors[characterVertexIndex + 2] = targ;
            colors[characterVertexIndex + 3] = targ;
        }
        mainText.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }
    
    /// <summary>
    /// Order of steps: blank text goes to HideText, otherwise the box slides up and the old text
    /// fades out. Next it picks the side and state, applies the narrator or "major" override and
    /// records first visits. It then moves portraits, starts mouth flaps, sets labels, fades the
    /// new text in, places the narrator indicator and saves state last.
    /// </summary>
    public virtual IEnumerator ShowText(string key, string mood, Individuals person, string text){ //change if same 
        StopCoroutine(nameof(HideText));
        
        leftTrans.DOKill();
        rightTrans.DOKill();
        centreTrans.DOKill();
        mainTrans.DOKill();


        States nextstate = States.hidden;
        // Computed before HideDirect may reset lastSpeaker, so it still reflects the previous
        // line.
        bool samecharacter = lastSpeaker == key;
        
        StopCoroutine(nameof(TalkAnimation));
        
        // For empty text, hide the boxes
        if(String.IsNullOrEmpty(text) || String.IsNullOrWhiteSpace(text) || text == _emptyString)
        {
            // Blank text, whitespace or the placeholder string hides the box instead of showing
            // it.
            _showText = false;
            StartCoroutine(HideText());
            yield break;
        }
        
        AudioController.Instance.PlaySound("dialogboxup");
        
        /*
         * CHECK WHICH SIDE THE IMAGE SHOULD BE ON 
         */
        bool left = false;
        mainTrans.DOKill();
        // Unless the box sits exactly at shownY, everything is snapped hidden first, which also
        // sets state to hidden, so the switch below treats the speaker as the first one on screen.
        if (!mainTrans.anchoredPosition.y.Equals(shownY)) {
            HideDirect();
            mainTrans.DOAnchorPosY(shownY, 0.5f);    
        }

        // Gives the box 0.2 s of its slide before the old text starts fading out.
        yield return new WaitForSeconds(0.2f);

        _showText = true;
        
        // StartCoroutine fails on an inactive GameObject, so the coroutine stops here if the box
        // was disabled during the wait.
        if (!gameObject.activeInHierarchy) yield break;
        StopCoroutine(nameof(ChangeColor));
        StartCoroutine(nameof(ChangeColor), false);
        
        // From hidden or text-only, a random side is picked. From one side, a repeat speaker keeps
        // it and a new speaker takes the other, making both. With both shown, a repeat keeps
        // lastSide and a new speaker takes the opposite. Centre stays for a repeat speaker.
        switch (state)
        {
            case States.hidden:
            case States.shownNoImage:
                left = Util.Rand(0f, 1f) > 0.5f;
                nextstate = left ? States.shownLeftOnly : States.shownRightOnly;
                
                break;
            case States.shownBoth:
                left = samecharacter ? lastSide : !lastSide;
                nextstate = States.shownBoth;
                //No need to change anything because they were already together
                break;
            case States.shownLeftOnly:
                left = samecharacter;
                nextstate = left ? States.shownLeftOnly : States.shownBoth;
                break;
            case States.shownRightOnly:
                left = !samecharacter;
                nextstate = !left ? States.shownRightOnly : States.shownBoth;
                break;
            // A new speaker after a centred one gets the same random-side choice as from hidden.
            case States.showCentre:
                if (!samecharacter)
                {
                    goto case States.hidden;
                }
                nextstate = States.showCentre;
                _centrePicActive = true;
                break;
        }

        // A null person always displays as the narrator, whatever the key, so the portrait
        // branches below only run with a person.
        if (key == "narrator" || person == null)
        {
            key = "narrator";    
            nextstate = States.shownNoImage;
            _narratorIndicator.enabled = true;
            AudioController.Instance.PlaySound("narrator_text");
        }
        else if (key == "major")
        {
            _narratorIndicator.enabled = false;
            // "major" always takes the centre portrait.
            nextstate = States.showCentre;
        }
        else
            _narratorIndicator.enabled = false;

        // A key's first appearance stores "<key>Visited" = 1. When every individual the controller
        // lists has such a value, "af_characters" is reported, so the report comes when the last
        // unseen character first speaks.
        string keyvisit = key + "Visited";
        if (!VariableAct.diff.HasValue(keyvisit))
        {
            VariableAct.diff.SetValue(keyvisit, new Yarn.Value(1));
            List<Individuals> ncha = ControllerAct.diff.individuals;
            bool allHaveVisited = true;
            foreach (Individuals nc in ncha)
            {
                if (!VariableAct.diff.HasValue(nc.name + "Visited"))
                {
                    allHaveVisited = false;
                }
            }

            if (allHaveVisited)
            {
                SocialAct.diff.ReportAchievement("af_characters");
            }
        }

        // Display name comes from the localisation entry "character_<key>".
        string keyName = Util.GetLoc("character_" + key);
        
        // Forces the left slot, also in the state recorded at the end. It also clears samecharacter
        // so the portrait branch below swaps the sprite and slides it in.
        if (mood == "box") //in case using the box without character
        {
            left = true;
            if (nextstate == States.shownRightOnly) nextstate = States.shownLeftOnly;
            mood = "neutral";
            samecharacter = false;
        }
        
        //tween in the image 
        float t = 0;
        // A different speaker is joining a one-sided layout. The portrait already shown switches
        // to a closed-mouth sprite and slides outward on its side over 0.2 s before the new one
        // enters.
        if (!samecharacter && nextstate == States.shownBoth) //positions have to change
        {
            //need to find the other picture
            Image previous = left ? rightImage : leftImage;
            if (lastPerson.side.Count > 0)
            {
                // Sprite names are split on underscores, and the second part is matched as the
                // mood. The closed sprite of that mood is preferred, then any sprite of that mood,
                // then the person's first sprite.
                string[] previousName = previous.sprite.name.Split('_');
                List<Sprite> s = lastPerson.side.FindAll(x => x.name.Contains(previousName[1]));
                Sprite closed = s == null ? lastPerson.side[0] : s.Find(x => x.name.Contains("closed"));
                previous.sprite = closed != null ? closed : (s.Count > 0 ? s[0] : lastPerson.side[0]);
            }
            
            
            // If the new speaker goes left, the previous portrait is on the right and moves to
            // +secondX; otherwise it moves to -secondX.
            float targetX = left ? secondX : -secondX;
            Vector2 startPos = previous.rectTransform.anchoredPosition;
            Vector2 endPos = new Vector2(targetX, startPos.y);
            while (t < 1f)
            {
                // Manual lerp rather than a tween, so the coroutine waits for it; t reaches 1
                // after 0.2 s.
                t += Time.deltaTime / 0.2f;
                Vector2 pos = Vector2.Lerp(startPos, endPos, t);
                previous.rectTransform.anchoredPosition = pos;
                yield return null;
            }

            t = 0;
        }
        // Text-only lines send all three portraits off-screen.
        if (nextstate == States.shownNoImage) //hideboth
        {
            //null image
            leftTrans.DOAnchorPos(new Vector2(-hiddenX, hidePortY), 0.2f);
            rightTrans.DOAnchorPos(new Vector2(hiddenX, hidePortY), 0.2f);
            centreTrans.DOAnchorPosY(hideCentreY, 0.2f);
            
        } 
        else if (nextstate == States.showCentre)
        {
            target = centreImage;
            
            //looking mad
            talkSprite = person.side[1]; //mouth open 
            // Centre portraits take the second sprite as talking and the first as closed, with no
            // mood filtering, so the person needs at least two sprites.
            closedSprite = person.side[0]; //mouth closed
            _centrePicActive = true;
            
            //make sure that both pics are off
            leftTrans.DOAnchorPos(new Vector2(-hiddenX, hidePortY), 0.2f);
            rightTrans.DOAnchorPos(new Vector2(hiddenX, hidePortY), 0.2f);
            
            centreTrans.DOAnchorPosY(showCentreY, 0.2f); //go up!
        }
        else if (!samecharacter) //new character in the same place
        {
            if (_centrePicActive) //make sure that we're no longer doing centre picture
            {                
                centreTrans.DOAnchorPosY(hideCentreY, 0.2f);
                _centrePicActive = false;
            }
            
            // A new speaker defaults to the neutral mood. The open-mouth sprite of that mood is
            // preferred, then any sprite of that mood, then the first sprite.
            if (string.IsNullOrEmpty(mood)) mood = "neutral";
            target = left ? leftImage : rightImage;
            float x = left ? -firstX : firstX;

            bool wasShowing = false;
                
            // With no sprites the old sprite stays, and the slide still runs; the last speaker's
            // talk sprites are dropped so no talk animation plays.
            if (person.side.Count == 0)
            {
                Debug.Log($"[TextAct] Not enough sprites for: {person.name}");
                talkSprite = closedSprite = null;
            }
            else
            {
                List<Sprite> s = person.side;
                List<Sprite> filter = s.FindAll(it => it.name.Contains(mood));
                Sprite open = filter == null ? s[1] : filter.Find(it => it.name.Contains("open"));
                closedSprite = filter == null ? s[0] : filter.Find(it => it.name.Contains("closed"));
                talkSprite = open != null ? open : (filter.Count > 0 ? filter[0] : s[0]);
                
                string[] previousName = target.sprite.name.Split('_');
                string[] newName = talkSprite.name.Split('_');

                // A matching first name part, such as "x_sad_open" after "x_neutral_closed", means
                // this slot already shows the character, so the slide starts from its current
                // position. Otherwise it rises from (x, hidePortY).
                wasShowing = previousName[0] == newName[0];
                
                target.sprite = talkSprite;
            }

            
            Vector2 startPos = target.rectTransform.anchoredPosition;
            Vector2 endPos = new Vector2(x, showPortY);

            if (!wasShowing)
            {
                startPos.x = x;
                startPos.y = hidePortY;
            }
            
            // The portrait ends at (x, showPortY).
            while (t < 1f)
            {
                t += Time.deltaTime / 0.2f;
                Vector2 pos = Vector2.Lerp(startPos, endPos, t);
                target.rectTransform.anchoredPosition = pos;
                yield return null;
            }
            
        }

        // Mouth flaps start with the text and use whatever target, talkSprite and closedSprite
        // hold at this point.
        if(gameObject.activeInHierarchy) StartCoroutine(nameof(TalkAnimation), text.Length);
        
        // Reset before the branches so only narrator lines get _narratorFontColor.
        _currentColor = _originalTextColor;
        if (States.shownNoImage != nextstate && nextstate != States.showCentre)
        {
            // In portrait orientation the year label gives way to character lines and comes back
            // for narrator lines and on hide.
            if(ScreenOrientation.Instance.PortraitMode) YearLabel.diff.HideYear();
            _centreNameBg.enabled = false;
            _centreNameText.enabled = false;
            if (left)
            {
                mainText.alignment = TextAlignmentOptions.TopLeft;
                _rightNameBg.enabled = false;
                _rightNameText.enabled = false;
                _leftNameBg.enabled = true;
                _leftNameText.enabled = true;
                _leftNameText.text = keyName;
            }
            else
            {
                mainText.alignment = TextAlignmentOptions.TopRight;
                _leftNameBg.enabled = false;
                _leftNameText.enabled = false;
                _rightNameBg.enabled = true;
                _rightNameText.enabled = true;
                _rightNameText.text = keyName;
            }
        }
        else if (nextstate == States.showCentre)
        {
            if(ScreenOrientation.Instance.PortraitMode) YearLabel.diff.HideYear();
            mainText.alignment = TextAlignmentOptions.Center;
            mainText.alignment = TextAlignmentOptions.Top;
             _centreNameBg.enabled = true;
             _centreNameText.enabled = true;
            _centreNameText.text = keyName;
            _leftNameBg.enabled = false;
            _leftNameText.enabled = false;
            _rightNameBg.enabled = false;
            _rightNameText.enabled = false;
        }
        else
        {
            if(ScreenOrientation.Instance.PortraitMode) YearLabel.diff.ShowYear();
            mainText.alignment = TextAlignmentOptions.Center;
            mainText.alignment = TextAlignmentOptions.Top;

            _currentColor = _narratorFontColor;
            _leftNameBg.enabled = false;
            _leftNameText.enabled = false;
            _rightNameBg.enabled = false;
            _rightNameText.enabled = false;
            _centreNameBg.enabled = false;
            _centreNameText.enabled = false;
        }
        // The text is swapped in only after the fade-out and portrait moves.
        mainText.text = text;
        
        if (!gameObject.activeInHierarchy) yield break;
        StopCoroutine(nameof(ChangeColor));
        StartCoroutine(nameof(ChangeColor), true);
        
        
        // Waits a frame so textInfo.lineCount reflects the new text.
        yield return 0; //process the size first
        
        // Moves the indicator 48 units down from -368 for each line beyond arabesqueDecal;
        // lineCount 3 with arabesqueDecal 1 gives -464.
        if (_narratorIndicator.enabled)
        {
            float lineCount = mainText.textInfo.lineCount;
            //I don't know how universal this is, but it looked weird with more than 1 lines
            _narratorIndicator.rectTransform.DOAnchorPosY(-368 - (48 * (lineCount - arabesqueDecal)), 0.2f)
                .SetEase(Ease.InOutSine);
        }
        

        yield return new WaitForSeconds(0.2f);
        
        //update state
        state = nextstate;
        // State is saved last, so a run that stops early at an inactive-object check leaves the
        // previous speaker and side in place.
        lastSpeaker = key;
        lastPerson = person;
        lastSide = left;

        yield return 0;
    }
    //Start the animation for the current mouth
    
    public float arabesqueDecal;
    /// <summary>
    /// Alternates talk and closed sprites on target once per four characters, rounded, so 40
    /// characters give 10 cycles. Each half lasts Util.Rand(0.1f, 0.6f) seconds, and nothing
    /// happens unless all three references are set.
    /// </summary>
    private IEnumerator TalkAnimation(int textlength){
        if (target && closedSprite && talkSprite)
        {
            int max = Mathf.RoundToInt(textlength/4f);
            for (int i = 0; i < max; i++)
            {
                target.sprite = talkSprite;
                yield return new WaitForSeconds(Util.Rand(0.1f, 0.6f));
                target.sprite = closedSprite;
                yield return new WaitForSeconds(Util.Rand(0.1f, 0.6f));
            }
        }
        yield return 0;
    }
    
    
    public void UpdateText(string text)
    {
        mainText.text = text;
    }

    /// <summary>
    /// Portrait and sprites the mouth animation uses, set by ShowText.
    /// </summary>
    private Image target;
    private Sprite talkSprite;
    private Sprite closedSprite;

    /// <summary>
    /// HideText sets it false and ShowText sets it true after its first wait; HideText resets state
    /// only if it is still false after the slide-out.
    /// </summary>
    private bool _showText = false;
    
    //Only call after first dialogue, after text is revealed
    public virtual IEnumerator HideText()
    {
        // The year label returns in portrait orientation as soon as hiding starts.
        if(ScreenOrientation.Instance.PortraitMode) YearLabel.diff.ShowYear();
        
        StopCoroutine(nameof(TalkAnimation));
        
        _showText = false;
        
        // Running tweens are cancelled first so the hide moves do not compete with a half-finished
        // show.
        leftTrans.DOKill();
        rightTrans.DOKill();
        centreTrans.DOKill();
        mainTrans.DOKill();

        leftTrans.DOAnchorPos(new Vector2(-hiddenX, hidePortY), 0.3f);
        rightTrans.DOAnchorPos(new Vector2(hiddenX, hidePortY), 0.3f);
        centreTrans.DOAnchorPosY(hideCentreY, 0.3f);
        
        mainTrans.DOAnchorPosY(hiddenY, 0.4f);
        
        yield return new WaitForSeconds(0.4f);
        
        // A ShowText that started during the 0.4 s wait sets _showText, and then its layout is
        // kept.
        if (!_showText)
        {
            state = States.hidden;
            lastSpeaker = "narrator";
            mainText.text = "";
        }
    }
    
    /// <summary>
    /// Runs before OnEnable and is the only place the original text colour is captured.
    /// </summary>
    void Awake()
    {
        //get Rect Transforms
        leftTrans = leftImage.rectTransform;
        rightTrans = rightImage.rectTransform;
        centreTrans = centreImage.rectTransform;
        mainTrans = GetComponent<RectTransform>();
        portraitX = centreTrans.anchoredPosition.x;
        mainX = mainTrans.anchoredPosition.x;

        _originalTextColor = mainText.color;
        
        ControllerAct.diff.SetControl(this);
        HideDirect();
    }

    /// <summary>
    /// Repeats the caching and registration on each enable, so re-enabling the box also snaps it
    /// hidden and registers it with the controller again.
    /// </summary>
    protected virtual void OnEnable()
    {
        //get Rect Transforms
        leftTrans = leftImage.rectTransform;
        rightTrans = rightImage.rectTransform;
        centreTrans = centreImage.rectTransform;
        mainTrans = GetComponent<RectTransform>();
        portraitX = centreTrans.anchoredPosition.x;
        mainX = mainTrans.anchoredPosition.x;
        
        ControllerAct.diff.SetControl(this);
        HideDirect();
    }

    /// <summary>
    /// Instant form of HideText: kills tweens and places everything at hidden positions, with the
    /// centre portrait at its captured x. It also disables every name label and clears state,
    /// speaker and text.
    /// </summary>
    protected virtual void HideDirect()
    {
        leftTrans.DOKill();
        rightTrans.DOKill();
        centreTrans.DOKill();
        mainTrans.DOKill();

        leftTrans.anchoredPosition = new Vector2(-hiddenX, hidePortY);
        rightTrans.anchoredPosition = new Vector2(hiddenX, hidePortY);
        centreTrans.anchoredPosition = new Vector2(portraitX, hideCentreY);
        mainTrans.anchoredPosition = new Vector2(mainX, hiddenY);
        
        _leftNameBg.enabled = false;
        _leftNameText.enabled = false;
        _rightNameBg.enabled = false;
        _rightNameText.enabled = false;
        _centreNameBg.enabled = false;
        _centreNameText.enabled = false;
        state = States.hidden;
        lastSpeaker = "narrator";
        mainText.text = "";

    }
    
}

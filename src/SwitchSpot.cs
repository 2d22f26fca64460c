/*
 * Swaps the sprite of a child UI image as the player hovers over, highlights and selects an
 * interactive spot. Awake caches the image and its first sprite. InteractableSpot picks hover and
 * interactable sprites for the highlight's mood, falling back to the asset's defaults, and GetSpot
 * shows the hover sprite while returning the label. Selecting may play a sound and records the
 * first handbook use. When repicking is off, selecting also locks in the selected sprite, so
 * ResetSpot no longer restores the first one.
 */
using UnityEngine;
using UnityEngine.UI;
using Yarn;

public class SwitchSpot : SpotAct
{
    [SerializeField]
    bool _canRepick = true;
    [SerializeField] private SOMoodSpritesInteractables _moodSprites;

    Sprite _firstSprite;
    Image _startImage;
    Sprite _hoverSprite;
    Sprite _interactableSprite;

    bool _interacted;

    public AudioClip onSelect;

    void Awake()
    {
        _startImage = GetComponentInChildren<Image>();

        _firstSprite = _startImage.sprite;

        SetupSprites("neutral");
    }

    #region Interaction

    public override void SetMaster(SpotAct slave)
    {
        base.SetMaster(slave);
        variable = name;
    }

    /// <summary>
    /// Each call also shows the hover sprite that SetupSprites last chose for the current mood.
    /// </summary>
    public override string GetSpot()
    {
        SwitchGraphics(_hoverSprite);

        if (_handbook && !_interacted)
        {
            return Util.GetLoc("handbook");
        }

        if (highlight != null)
        {
            return highlight.verb;
        }

        return "";
    }

    public override void InteractableSpot()
    {
        if (highlight != null)
        {
            SetupSprites(highlight.mood);
        }
        else
        {
            SetupSprites("default");
        }

        SwitchGraphics(_interactableSprite);
    }

    public override void SelectedInteractableSpot()
    {
        if (onSelect != null)
            AudioController.Instance.PlaySound(onSelect);

        // This runs only while the handbook variable reads 0, so the achievement is reported once
        // until that variable is cleared.
        if (_handbook && VariableAct.diff.GetValue("handbook").AsNumber == 0)
        {
            VariableAct.diff.SetValue("handbook", new Value(1));
            SocialAct.diff.ReportAchievement("af_handbook");
        }

        if (!_canRepick)
        {
            _interacted = true;

            SwitchGraphics(_moodSprites._defaultSelectSprite);
        }
    }

    #endregion

    public override void SwitchGraphics(Sprite sprite)
    {
        // The image is looked up again if the cached one is null, e.g. when this is called before
        // Awake.
        if (_startImage == null)
            _startImage = GetComponentInChildren<Image>();

        if (_startImage != null)
        {
            _startImage.sprite = sprite;
        }
    }

    public override void ResetSpot()
    {
        if (!_interacted && _firstSprite != null)
        {
            SwitchGraphics(_firstSprite);
        }
    }

    public void ReturnToOriginalState()
    {
        _startImage.sprite = _firstSprite;

        _interacted = false;
    }

    void SetupSprites(string name)
    {
        bool _default = true;
        if (_moodSprites.moodSprites.Length != 0)
        {
            // The first entry whose moodName matches wins. An empty array or no match, such as
            // "neutral" with no entry of its own, leaves the default interact and hover sprites.
            foreach (MoodSprites mod in _moodSprites.moodSprites)
            {
                if (mod.moodName == name)
                {
                    _hoverSprite = mod.moodHoverSprite;
                    _interactableSprite = mod.moodInteractSprite;
                    _default = false;
                    break;
                }
            }
        }

        if (_default)
        {
            _interactableSprite = _moodSprites._defaultInteractSprite;
            _hoverSprite = _moodSprites._defaultHoverSprite;
        }
    }
}

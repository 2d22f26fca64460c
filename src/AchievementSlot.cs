/*
 * Displays one achievement stamp, either as a book slot set through the Achievement property or
 * inside the notification through PrepareBoum and Boum. SlotSetup chooses among states: no
 * achievement gives a blank slot. An achievement whose year is reached and that was earned this
 * run gets a coloured stamp, and one met in any run gets a faded grey stamp. Otherwise the stamp
 * is hidden and the title shows the name or "? ? ?". Stamp rotation, position and colour come from
 * Util values for the achievement name within fixed ranges.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementSlot : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Image _achievementImage;
    [SerializeField] private Image _frameImage;
    [SerializeField] private TextMeshProUGUI _achievementTitle;
    [SerializeField] private TextMeshProUGUI _achievementText;
    [SerializeField] private TextMeshProUGUI _indexNumberText;
    [SerializeField] private Sprite _emptySprite;

    public SOAchiement _achievement;
    bool isKnown;

    #region Properties

    public SOAchiement Achievement
    {
        get => _achievement;
        set 
        { 
            _achievement = value;
            SlotSetup();
        }
    }

    #endregion

    #region Buttons Methods

    public void EnterFrame()
    {
        // The description magnifier opens only for known slots, meaning the year is reached or a
        // stamp is drawn.
        if (AchieveMagnifier.diff != null && Achievement != null && isKnown)
        {
            AchieveMagnifier.diff.ShowGlass(Util.GetLoc(Achievement.name + "_description"), Achievement.name);
        }
    }
    public void ExitFrame()
    {
        if (AchieveMagnifier.diff != null)
            AchieveMagnifier.diff?.HideGlass();
    }

    #endregion

    #region Achievement Boum
    public void PrepareBoum(SOAchiement achievement)
    {
        SetVisuals(achievement, false);
        // Lifts the stamp 300 units above its set position; Boum must follow to tween it back
        // down.
        Vector2 p = _achievementImage.rectTransform.anchoredPosition;
        p.y += 300;
        _achievementImage.rectTransform.anchoredPosition = p;
    }

    public void Boum()
    {
        // Moves down 300 from wherever the stamp is, so calling this without PrepareBoum leaves it
        // 300 below its set position.
        _achievementImage.rectTransform.DOAnchorPosY(_achievementImage.rectTransform.anchoredPosition.y - 300, .2f)
            .SetEase(Ease.InSine);
        AudioController.Instance.PlaySound("stamp");
    }
    #endregion

    #region Variable Methods

    private void SetVisuals(SOAchiement achievement, bool grey = false)
    {
        // Set even for grey stamps, so met-but-locked slots still open the magnifier.
        isKnown = true;
        _achievementImage.sprite = achievement.achievedSprite;
        _achievementTitle.text = Util.GetLoc(achievement.name);

        _achievementImage.enabled = true;
        _achievementImage.rectTransform.localEulerAngles = new Vector3(0, 0, Util.GetFloat(achievement.name, -30, 30));
        _achievementImage.rectTransform.anchoredPosition = new Vector2(Util.GetFloat(achievement.name, 2.5f, 57), Util.GetFloat(achievement.name, 6, 46));

        var c = AchievementController.Instance._stampColors;
        // The index from Util must lie below the colour count to be valid for c.
        _achievementImage.color = grey ? new Color(0.8f, 0.8f, 0.8f, 0.3f) : c[Util.GetInt(achievement.name, 0, c.Count)];
    }

    public void SlotSetup()
    {
        isKnown = false;
        if (_achievement != null)
        {
            _indexNumberText.text = _achievement.number;
            _frameImage.enabled = true;

            // True once the current year reaches the achievement's availability year.
            bool t = VariableAct.diff.Year >= _achievement.availableAchievementYear;

            if (t)
            {
                isKnown = true;
                // A coloured stamp needs the year reached; otherwise the ever-met check below can
                // still draw a grey stamp before the year.
                if (AchievementController.Instance.HasCurrentAchievement(_achievement.name))
                {
                    SetVisuals(_achievement, false);
                    return;
                }
            }

            if (AchievementController.Instance.HasMetAchievement(_achievement.name))
            {
                SetVisuals(_achievement, true);
                return;
            }

            _achievementImage.sprite = null;
            _achievementImage.enabled = false;
            // For example, an achievement for year 3 viewed in year 1 and never met shows "? ? ?".
            _achievementTitle.text = t ? Util.GetLoc(_achievement.name) : "? ? ?";
        }
        else
        {
            _frameImage.enabled = false;
            _indexNumberText.text = " ";
            _achievementImage.sprite = null;
            _achievementImage.enabled = false;
            _achievementTitle.text = " ";
            _indexNumberText.text = " ";
        }
    }
    #endregion
}

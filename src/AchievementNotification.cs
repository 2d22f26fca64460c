/*
 * Slides a panel in to announce one achievement, stamps it, then slides it back out, using DOTween
 * moves. ShowNotification clears Available and fills the slot, title and index before DisplayUI
 * runs. HideUI then sets Available back to true, which is what the controller polls before showing
 * the next item.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class AchievementNotification : MonoBehaviour
{
    #region Instance
    static AchievementNotification _instance;

    public static AchievementNotification Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AchievementNotification>();
            }
            if (_instance == null)
            {
                Debug.Log("[AchievementNotification] Couldn't find Notification Game Object!");
            }
            return _instance;
        }
    }

    #endregion

    #region Variables

    /// <summary>
    /// False from ShowNotification or HideNotification until the hide delay ends.
    /// </summary>
    public bool Available = true;

    #endregion

    #region References

    [Header("References")]
    [SerializeField] private AchievementSlot _achievementSlot;
    [SerializeField] private TextMeshProUGUI _achievementTitle;
    [SerializeField] private TextMeshProUGUI _achievementIndex;

    [Header("Settings")]
    [SerializeField] private RectTransform _objectTransform;
    [SerializeField] private Vector3 _hidePosition;
    [SerializeField] private Vector3 _showPosition;
    [SerializeField] private float _entryTime;
    [SerializeField] private float _exitTime;
    [SerializeField] private float _showAchievementTime;
    #endregion

    private void OnEnable()
    {
        // Starts hidden on each enable.
        _objectTransform.localPosition = _hidePosition;
    }

    public void ShowNotification(SOAchiement achievement)
    {
        Available = false;
        _achievementSlot.PrepareBoum(achievement);
        _achievementTitle.text = Util.GetLoc(achievement.name);
        _achievementIndex.text = achievement.number;
        //Show UI
        StartCoroutine(DisplayUI());
    }

    public void HideNotification()
    {
        Available = false;
        StartCoroutine(HideUI());
    }

    private IEnumerator DisplayUI()
    {
        _objectTransform.DOLocalMove(_showPosition, _entryTime);
        // Waits twice the entry time; with an entry time of 0.5 the move takes 0.5 s and the stamp
        // falls at 1.0 s.
        yield return new WaitForSeconds(_entryTime * 2);
        _achievementSlot.Boum();
        yield return new WaitForSeconds(_showAchievementTime);
        HideNotification();
    }

    private IEnumerator HideUI()
    {
        _objectTransform.DOLocalMove(_hidePosition, _exitTime);
        // Available returns half a second after the exit move should have ended.
        yield return new WaitForSeconds(_exitTime + .5f);
        Available = true;
    }
}

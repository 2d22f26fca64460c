/*
 * Shows the current year in two TMP labels, following VariableAct's year value and its OnNewYear
 * event. A year of 0 disables both labels; any other value sets the number text and fades both in.
 * Years above 6 trigger an achievement report.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class YearLabel : MonoBehaviour
{
    public static YearLabel diff;

    public TMP_Text numbers;
    public TMP_Text title;

    void Awake()
    {
        // Each Awake overwrites the shared instance, so the last one to wake wins.
        diff = this;
    }

    public void ShowYear()
    {
        // A disabled number label means year 0, so show and hide do nothing then.
        if (!numbers.enabled)
            return;

        // Killing running fades first keeps an unfinished fade from fighting the new one.
        numbers.DOKill();
        title.DOKill();

        numbers.DOFade(1.0f, 0.4f);
        title.DOFade(1.0f, 0.4f);
    }

    public void HideYear()
    {
        if (!numbers.enabled)
            return;

        numbers.DOKill();
        title.DOKill();
        numbers.DOFade(0.0f, 0.4f);
        title.DOFade(0.0f, 0.4f);
    }

    private void OnEnable()
    {
        VariableAct.diff.OnNewYear += SetYear;
        // The year is read as a number and rounded, so 3.0 gives 3, and the labels update at once
        // without waiting for the event.
        SetYear(Mathf.RoundToInt(VariableAct.diff.GetValue("year").AsNumber));
    }

    private void SetYear(int nb)
    {
        if(nb == 0)
        {
            numbers.enabled = false;
            title.enabled = false;
            return;
        }

        numbers.enabled = true;
        title.enabled = true;

        numbers.text = nb.ToString();

        // A zero-length fade completed at once sets alpha to 0 before ShowYear's kill, so ShowYear
        // fades in from transparent.
        numbers.DOFade(0.0f, 0.0f).Complete();
        title.DOFade(0.0f, 0.0f).Complete();

        ShowYear();

        // For example, year 7 reports the achievement and year 6 does not; SocialAct skips
        // repeated keys.
        if(nb > 6) {
            SocialAct.diff.ReportAchievement("af_years");
        }
    }

    private void OnDisable()
    {
        if (VariableAct.diff != null)
            VariableAct.diff.OnNewYear -= SetYear;
    }
}

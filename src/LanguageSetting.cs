/*
 * Fills the dropdown with localised names from Util.languagesLong and selects the entry whose code
 * in Util.languages equals the stored "lang" pref, else entry 0. ApplyLang maps a dropdown index
 * back to a code and reloads localisation for it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class LanguageSetting : MonoBehaviour {
    public TMP_Dropdown dropLang;

    private string lang;

    void Start() {
        dropLang.ClearOptions();
        // A missing key gives an empty string, which matches no code, so entry 0 is selected.
        lang = PlayerPrefs.GetString("lang");
        int selectValue = 0;
        List<string> toShow = new List<string>();
        for (int i = 0; i < Util.languages.Count; i++)
        {
            if (Util.languages[i].Equals(lang)) {
                selectValue = i;
            }
            // Display names and codes are read by the same index, so both lists must stay in the
            // same order.
            toShow.Add(Util.GetLoc("ui_" + Util.languagesLong[i]));
        }
        dropLang.AddOptions(toShow);
        dropLang.value = selectValue;
    }

    public void ApplyLang(int newlang) {
        AudioController.Instance.PlaySound("tap");
        string localesaved = Util.languages[newlang];
        // Localisation reloads only when the choice differs from the language in use.
        if (localesaved != lang)
        {
            Util.ResetLoc(localesaved);
            lang = localesaved;
        }
    }
}

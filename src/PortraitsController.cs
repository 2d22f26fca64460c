using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The characters of the population screen: counts the met ones and shows each portrait by its
/// health.
/// </summary>
public class PortraitsController : MonoBehaviour
{
    /// <summary>
    /// The images of one portrait on the population screen.
    /// </summary>
    [Serializable]
    public class PortraitSlot
    {
        public Image character;
        public Image frame;
        public Image background;
        public TMP_Text label;
    }

    private static PortraitsController _diff;

    /// <summary>
    /// Lazily found singleton; it must sit on an object that stays active (the menu object), since
    /// the magnifier and GetStat look it up during play.
    /// </summary>
    public static PortraitsController diff
    {
        get
        {
            if (_diff == null)
                _diff = FindObjectOfType<PortraitsController>();
            return _diff;
        }
    }

    public List<SOMenuPortrait> portraitsPopulationImages = new List<SOMenuPortrait>();

    [SerializeField] private List<PortraitSlot> _slots = new List<PortraitSlot>();

    /// <summary>
    /// A character is met once its first line was shown, which stores "&lt;name&gt;Visited".
    /// </summary>
    /// <param name="max">TRUE = count of all characters</param>
    public int GetPortraitsNumber(bool max = false)
    {
        if (max) return portraitsPopulationImages.Count;
        return portraitsPopulationImages.FindAll(it => IsMet(it)).Count;
    }

    private bool IsMet(SOMenuPortrait portrait)
    {
        return VariableAct.diff.HasValue(portrait.variableName + "Visited");
    }

    /// <summary>
    /// Slots follow the list order. Health bands match the magnifier's: 1 or less is critical, up
    /// to 3 injured, 4 and up healthy; 0 or less (a killed character is -1) is dead. A character
    /// not met yet shows only the "gone" background.
    /// </summary>
    public void ShowPortraits()
    {
        for (int i = 0; i < _slots.Count && i < portraitsPopulationImages.Count; i++)
        {
            SOMenuPortrait portrait = portraitsPopulationImages[i];
            PortraitSlot slot = _slots[i];

            if (!IsMet(portrait))
            {
                slot.character.enabled = false;
                slot.frame.sprite = portrait.aliveFrame;
                slot.background.sprite = portrait.bdGoneSprite;
                slot.label.text = "";
                continue;
            }

            float health = VariableAct.diff.GetValue(portrait.variableName).AsNumber;
            slot.character.enabled = true;
            slot.label.text = portrait.displayName;
            if (health <= 0)
            {
                slot.character.sprite = portrait.deadCharacterSprite;
                slot.frame.sprite = portrait.deadFrame;
                slot.background.sprite = portrait.bgDeadSprite;
            }
            else if (health <= 1)
            {
                slot.character.sprite = portrait.aliveCriticalCharacterSprite;
                slot.frame.sprite = portrait.injuredFrame;
                slot.background.sprite = portrait.bgCriticalSprite;
            }
            else if (health < 4)
            {
                slot.character.sprite = portrait.aliveInjuredCharacterSprite;
                slot.frame.sprite = portrait.injuredFrame;
                slot.background.sprite = portrait.bgInjuredSprite;
            }
            else
            {
                slot.character.sprite = portrait.aliveHealthyCharacterSprite;
                slot.frame.sprite = portrait.aliveFrame;
                slot.background.sprite = portrait.bgHealthySprite;
            }
        }
    }
}

/*
 * Fills the objectives screen, putting each objective's sprite and description into the image and
 * text at the same index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This class controls the behaviour of the objectives screen.
/// </summary>
public class ObjectiveAct : MonoBehaviour
{
#region INSPECTOR_DECLARATIONS
#endregion

#region SUBCLASS_AND_ENUMERATIONS
#endregion

#region OWN_VARIABLES_AND_COMPONENTS
#endregion

#region REFERENCES
    public List<Image> images;
    public List<TMP_Text> texts;
#endregion

    /// <summary>
    /// Slots match by position, so images and texts need at least as many entries as allobj; extra
    /// slots keep their old contents.
    /// </summary>
    public void InitObjectives(List<Objective> allobj)
    {
        int pos = 0;
        foreach (Objective o in allobj)
        {
            images[pos].sprite = o.image;
            texts[pos].text = o.description;
            pos++;
        }
    }
}

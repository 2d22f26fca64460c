/*
 * On Start, fills this object's Text with a number chosen by the GameObject's name. Eight fixed
 * names give current or maximum counts of destinies, achievements, portraits and ends, and the
 * maximum ones are prefixed with "/ ". Any other name reads VariableAct's variable of that name.
 * The text is set once and not refreshed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Get Stat dependant of game.
/// </summary>
public class GetStat : MonoBehaviour {
    Text recipient;
    void Start () {
        recipient = GetComponent<Text>();
        switch (name) {
            case "destinies":
            recipient.text = AchievementController.Instance.GetDestiniesNumber().ToString();
            break;
            case "destiniesMax":
            recipient.text = "/ " + AchievementController.Instance.GetDestiniesNumber(true);
            break;
            case "achievements":
            recipient.text = AchievementController.Instance.GetAchievementsNumber().ToString();
            break;
            case "achievementsMax":
            recipient.text = "/ " + AchievementController.Instance.GetAchievementsNumber(true);
            break;
            case "characters":
            recipient.text = PortraitsController.diff.GetPortraitsNumber().ToString();
            break;
            case "charactersMax":
            recipient.text = "/ " + PortraitsController.diff.GetPortraitsNumber(true);
            break;
            case "ends":
            recipient.text = EndScreen.diff.GetEndsNumber().ToString();
            break;
            case "endsMax":
            recipient.text = "/ " + EndScreen.diff.GetEndsNumber(true);
            break;
            default:
            // An object named after a variable shows that variable's numeric value.
            recipient.text = VariableAct.diff.GetValue(name).AsNumber.ToString();
            break;
        }
    }
}

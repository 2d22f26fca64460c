/*
 * Shows the humanCount variable as a row of icons. While enabled, VisualUpdate is subscribed to
 * the SOEvent and also runs at once on enable. Each refresh stops running fades, fades in the
 * first visibleCount icons and fades out the rest, deactivating each when its fade ends.
 */
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;

/// <summary>
/// En charge de la représentation de l'humanité
/// </summary>
public class HumansSpot : MonoBehaviour
{
    [SerializeField]
    private SOEvent _updateEvent;
    [SerializeField]
    private List<GameObject> humans;

    private void OnEnable()
    {
        if (_updateEvent)
        {
            _updateEvent.OnUpdate += VisualUpdate;
        }
        VisualUpdate();
    }

    public void VisualUpdate()
    {
        // Rounded humanCount picks how many icons stay visible: 0→0, 1→1, 2→4, 3→6, 4→9, 5→11. Any
        // other count leaves visibleCount at 0 and hides all.
        int count = Mathf.RoundToInt(VariableAct.diff.GetValue("humanCount").AsNumber);
        int visibleCount = 0;
        switch (count)
        {
            case 0:
            case 1:
                visibleCount = count;
                break;
            case 2:
                visibleCount = 4;
                break;
            case 3:
                visibleCount = 6;
                break;
            case 4:
                visibleCount = 9;
                break;
            case 5:
                visibleCount = 11;
                break;
            default:
                break;
        }

        for (int i = 0; i < humans.Count; i++)
        {
            // Killing tweens first stops a pending fade-out OnComplete from deactivating an icon
            // that should now show.
            humans[i].GetComponent<UnityEngine.UI.Image>().DOKill();
            // Activated before any fade so a fade-out of a hidden icon can play from its current
            // alpha.
            humans[i].SetActive(true);
            if (i < visibleCount)
            {

                humans[i].SetActive(true);
                humans[i].GetComponent<UnityEngine.UI.Image>().DOFade(1,0.3f);
            }
            else
            {
                // Local copy so the closure deactivates this icon and not humans[i] at a later i.
                GameObject go = humans[i];
                humans[i].GetComponent<UnityEngine.UI.Image>().DOFade(0,0.5f).OnComplete(()=>{
                    go.SetActive(false);
                });
            }

        }
    }

    private void OnDisable()
    {
        if (_updateEvent)
        {
            // Matches the subscription in OnEnable so re-enabling does not add the handler twice.
            _updateEvent.OnUpdate -= VisualUpdate;
        }
    }

}

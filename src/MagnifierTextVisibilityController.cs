using UnityEngine;

/// <summary>
/// Shows or hides the magnifier's label as the magnifier's text slides in and out.
/// </summary>
public class MagnifierTextVisibilityController : MonoBehaviour
{
    [SerializeField] private GameObject _label;

    public bool Active
    {
        set { _label.SetActive(value); }
    }
}

// Stand-in for Unity's Selectable (UnityEngine.UI): base of the interactive controls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        public virtual bool IsInteractable() { return interactable; }
    }
}

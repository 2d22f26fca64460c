// Stand-in only: the stand-in's hook for the host, which sends a pointer click / enter / exit to one object's handlers as the EventSystem would.
using System;

namespace UnityEngine.EventSystems
{
    public static class HostEvents
    {
        /// <summary>Button.onClick, Toggle flip, EventTrigger PointerClick entries and any other IPointerClickHandler on go. False when none took it.</summary>
        public static bool Click(GameObject go) { return Send<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e)); }

        public static bool Enter(GameObject go) { return Send<IPointerEnterHandler>(go, (h, e) => h.OnPointerEnter(e)); }

        public static bool Exit(GameObject go) { return Send<IPointerExitHandler>(go, (h, e) => h.OnPointerExit(e)); }

        // As ExecuteEvents does: only an active object, and only enabled behaviours on it.
        static bool Send<T>(GameObject go, Action<T, PointerEventData> call) where T : class
        {
            if (go == null || !go.activeInHierarchy) return false;
            var data = new PointerEventData();
            bool sent = false;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!(c is T handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                call(handler, data);
                sent = true;
            }
            return sent;
        }
    }
}

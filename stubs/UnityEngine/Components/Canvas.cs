// Stand-in for Unity's Canvas (UnityEngine): a UI root; there is no layout to update.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}

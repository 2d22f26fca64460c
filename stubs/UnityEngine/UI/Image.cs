// Stand-in for Unity's Image (UnityEngine.UI): holds its sprite and fill values (nothing is drawn).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;

        /// <summary>Unity sizes the rect to the sprite's pixels; the stand-in's sprites have no pixel size, so the rect keeps its size.</summary>
        public void SetNativeSize() { }
    }
}

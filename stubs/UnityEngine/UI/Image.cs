// Stand-in for Unity's Image (UnityEngine.UI): holds its sprite and fill values (nothing is drawn).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public bool preserveAspect;

        /// <summary>Sizes the rect to the sprite's pixel size, as Unity does; a placeholder sprite without a size leaves it as it is.</summary>
        public void SetNativeSize()
        {
            if (sprite == null || sprite.rect.width <= 0 || sprite.rect.height <= 0) return;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
}

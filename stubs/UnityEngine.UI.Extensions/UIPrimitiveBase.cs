// Stand-in for Unity UI Extensions' UIPrimitiveBase, written from its caller UIQuad: a MaskableGraphic
// with a sprite, and pixelsPerUnit as the sprite's pixels per unit over the canvas' (100 each by default).
namespace UnityEngine.UI.Extensions
{
    public class UIPrimitiveBase : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite activeSprite => sprite;

        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = activeSprite != null ? activeSprite.pixelsPerUnit : 100f;
                Canvas c = canvas;
                return spritePixelsPerUnit / (c != null ? c.referencePixelsPerUnit : 100f);
            }
        }
    }
}

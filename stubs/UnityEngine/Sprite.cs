// Stand-in for Unity's Texture, Texture2D, Sprite and Sprites.DataUtility, written from the project's
// callers (UIQuad): a sprite is a rect of a texture with a border; UVs come from the rect and the
// texture size (no packing, so no padding).
namespace UnityEngine
{
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0,
            SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
            => new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, border = border };
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite sprite) => UV(sprite, Vector4.zero);

        public static Vector4 GetInnerUV(Sprite sprite) => UV(sprite, sprite.border);

        public static Vector4 GetPadding(Sprite sprite) => Vector4.zero;

        // Border order is left, bottom, right, top.
        private static Vector4 UV(Sprite s, Vector4 b)
        {
            Rect r = s.rect;
            float w = s.texture.width, h = s.texture.height;
            return new Vector4((r.xMin + b.x) / w, (r.yMin + b.y) / h, (r.xMax - b.z) / w, (r.yMax - b.w) / h);
        }
    }
}

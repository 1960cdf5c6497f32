/*
 * Checks the mesh that UIQuad builds by reading vertices back from its LastVertexHelper after
 * engine frames. The tests cover corner positions and colours, sprite UVs, offset and slant modes,
 * and nine-slice output.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using Xunit;

public class UIQuadTests : SceneTest
{
    static UIQuad Make(float w, float h)
    {
        var q = new GameObject("quad").AddComponent<UIQuad>();
        q.rectTransform.sizeDelta = new Vector2(w, h);
        return q;
    }

    static UIVertex V(UIQuad q, int i)
    {
        var v = new UIVertex();
        q.LastVertexHelper.PopulateUIVertex(ref v, i);
        return v;
    }

    static void At(UIQuad q, int i, float x, float y, float u = -1, float uv = 0)
    {
        UIVertex v = V(q, i);
        Assert.Equal(x, v.position.x, 3);
        Assert.Equal(y, v.position.y, 3);
        // u defaults to -1, which skips the UV check; the expected uv0 has w = 1.
        if (u >= 0) { Assert.Equal(new Vector4(u, uv, 0, 1), v.uv0); }
    }

    [Fact]
    public void Quad_IsBuiltFromTheCornersInTheFrame_AndRebuiltWhenSetDirty()
    {
        UIQuad q = Make(200, 100);
        q.m_topRight.m_color = new Color(1, 0.5f, 0, 1);
        q.color = new Color(0.5f, 1, 1, 1);
        StandInEngine.RunFrame();
        Assert.Equal(4, q.LastVertexHelper.currentVertCount);
        // A 200 × 100 rect puts the corners at ±100, ±50, listed as top-left, top-right,
        // bottom-right, bottom-left.
        At(q, 0, -100, 50); At(q, 1, 100, 50); At(q, 2, 100, -50); At(q, 3, -100, -50);
        // The corner colour is multiplied by the graphic colour: (1, 0.5, 0) × (0.5, 1, 1) gives
        // (0.5, 0.5, 0), and 0.5 × 255 rounds to 128.
        Assert.Equal(new Color32(128, 128, 0, 255), V(q, 1).color);
        Assert.Equal(new Color32(128, 255, 255, 255), V(q, 3).color);
        Assert.Equal(Vector4.zero, V(q, 2).uv0);

        q.sprite = Sprite.Create(new Texture2D(200, 100), new Rect(50, 0, 100, 50), Vector2.zero);
        q.m_topLeft.m_position = new Vector2(-90, 60);
        StandInEngine.RunFrame();
        // The sprite rect spans x 50–150 and y 0–50 of a 200 × 100 texture, so UVs run from u 0.25
        // to 0.75 and from v 0 to 0.5.
        Assert.Equal(new Vector4(0.25f, 0.5f, 0, 0), V(q, 0).uv0);
        Assert.Equal(new Vector4(0.75f, 0, 0, 0), V(q, 2).uv0);
        At(q, 0, -90, 60);

        q.m_topLeft.m_position = new Vector2(-80, 70);
        StandInEngine.RunFrame();
        At(q, 0, -90, 60);
        // Changing a corner field alone did not rebuild the mesh, but setting
        // pixelsPerUnitMultiplier does.
        q.pixelsPerUnitMultiplier = 2;
        StandInEngine.RunFrame();
        At(q, 0, -80, 70);
    }

    [Fact]
    public void OffsetsAddTheRectCorners_AndSlantShearsTopAndBottomEdges()
    {
        UIQuad q = Make(200, 100);
        q.m_usePositionsAsOffsets = true;
        q.m_slantAngle = 45;
        q.m_bottomRight.m_position = Vector2.zero;
        StandInEngine.RunFrame();
        // Bottom-right has a zero offset, so its x of 150 is the rect corner at 100 moved 50 by
        // the 45° slant.
        At(q, 0, -250, 100); At(q, 1, 150, 100); At(q, 2, 150, -50); At(q, 3, -150, -100);
    }

    [Fact]
    public void SlicedQuad_CutsAtScaledBordersShrunkToFit_WithInnerAndOuterUVs()
    {
        UIQuad q = Make(90, 200);
        q.m_useSlicedTexture = true;
        q.sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), Vector2.zero, 100, 0, SpriteMeshType.Tight, new Vector4(20, 10, 30, 40));
        q.pixelsPerUnitMultiplier = 0.5f;
        // Borders of left 20, bottom 10, right 30 and top 40, divided by the 0.5 multiplier,
        // become 40, 20, 60 and 80. Since 40 + 60 exceeds the 90 width, both shrink by 0.9 to 36
        // and 54 and meet at x = -9, while 20 + 80 fits within the 200 height.
        StandInEngine.RunFrame();
        Assert.Equal(32, q.LastVertexHelper.currentVertCount);
        At(q, 0, -45, -80, 0, 0.1f); At(q, 1, -9, -80, 0.2f, 0.1f); At(q, 2, -9, -100, 0.2f, 0); At(q, 3, -45, -100, 0, 0);
        At(q, 28, -9, 100, 0.7f, 1); At(q, 30, 45, 20, 1, 0.6f);
        At(q, 16, -9, 100, 0.2f, 1);

        q.m_fillCentre = true;
        q.SetAllDirty();
        StandInEngine.RunFrame();
        Assert.Equal(36, q.LastVertexHelper.currentVertCount);
        // Filling the centre adds a quad at vertices 16–19, which has zero width here because the
        // shrunk borders meet.
        At(q, 16, -9, 20, 0.2f, 0.6f); At(q, 18, -9, -80, 0.7f, 0.1f);
    }
}

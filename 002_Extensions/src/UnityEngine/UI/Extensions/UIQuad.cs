/*
 * Builds the UI mesh for a four-cornered shape. OnPopulateMesh either emits one quad from four
 * per-corner positions and colours, optionally offset onto the RectTransform's corners and slanted
 * sideways, or, when sliced mode is on, hands off to GenerateSlicedSprite. That method builds a
 * nine-cell grid from the active sprite's borders, shrunk by GetAdjustedBorders to fit the rect.
 * Both paths refill the same four-element m_vbo array, and the sliced path also writes static
 * scratch arrays shared by every instance.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// UIquad is just a quad. It can be a 2D square or 2D rectangle shape.
	/// </summary>
	public class UIQuad : UIPrimitiveBase
	{
		/// <summary>
		/// The defaults form a 200 by 100 rectangle centred on the pivot; m_vbo stores corners in
		/// the order top-left, top-right, bottom-right, bottom-left.
		/// </summary>
		public VertexData m_topLeft = new VertexData (new Vector2(-100, 50));
		public VertexData m_topRight = new VertexData (new Vector2(100, 50));
		public VertexData m_bottomLeft = new VertexData (new Vector2(-100, -50));
		public VertexData m_bottomRight = new VertexData (new Vector2(100, -50));
		public bool m_useSlicedTexture = false;
		public bool m_fillCentre = false;
		public bool m_usePositionsAsOffsets = false;
		[Range(-80f, 80f)]
		public float m_slantAngle = 0f;
		/// <summary>
		/// Cache list of UIVertex for vbos population.
		/// </summary>
		private UIVertex[] m_vbo = new UIVertex[4];

		[System.Serializable]
		public class VertexData
		{
			public Vector2 m_position;
			public Color m_color = Color.white;

			public VertexData(Vector2 position) {
				m_position = position;
			}
		}

		/// <summary>
		/// Will always return a value of at least 0.01f when applied
		/// </summary>
		[Tooltip("Will always return a value of at least 0.01f when applied")]
		[SerializeField]
		private float m_pixelsPerUnitMultiplier = 1f;
		/// <summary>
		/// This value is in addition to the default canvas scaler multiplier.
		/// </summary>
		public float pixelsPerUnitMultiplier 
		{
			// Clamping keeps multipliedPixelsPerUnit above zero, so a serialized 0 cannot make the
			// border and padding divisions in GenerateSlicedSprite divide by zero.
			get { return Mathf.Max( 0.01f, m_pixelsPerUnitMultiplier); }
			set { m_pixelsPerUnitMultiplier = Mathf.Max(0.01f, value); SetAllDirty(); }
		}
        /// <summary>
        /// Find the total pixel per Unit figure combining the base value + multiplier
        /// </summary>
        public float multipliedPixelsPerUnit 
		{
			// For example, pixelsPerUnit 100 and multiplier 2 give 200, which halves the local
			// size of sprite borders and padding in sliced mode.
			get { return pixelsPerUnit * pixelsPerUnitMultiplier; }
		}

		private static readonly Vector2[] s_vertScratch = new Vector2[4];
		private static readonly Vector2[] s_uvScratch = new Vector2[4];

		RectTransform m_rectTransform;

		protected override void Awake () 
		{
			base.Awake ();
			// Cached here; OnPopulateMesh calls GetComponent itself when this is still null.
			m_rectTransform = GetComponent<RectTransform>();
		}
		/// <summary>
		/// Generate vertices for the quad.
		/// </summary>
		protected override void OnPopulateMesh (VertexHelper vh) 
		{
			vh.Clear ();

			if (m_useSlicedTexture)
			{
				GenerateSlicedSprite(vh);
				return;
			}

			// Without a sprite every UV is zero.
			Vector4 uv = activeSprite != null ? Sprites.DataUtility.GetOuterUV (activeSprite) : Vector4.zero;
			// The Vector4 holds the minimum corner in x,y and the maximum in z,w, so the top-left
			// vertex takes (x, w).
			m_vbo[0].uv0 = new Vector2 (uv.x, uv.w);
			m_vbo[1].uv0 = new Vector2 (uv.z, uv.w);
			m_vbo[2].uv0 = new Vector2 (uv.z, uv.y);
			m_vbo[3].uv0 = new Vector2 (uv.x, uv.y);

			m_vbo [0].position = m_topLeft.m_position;
			m_vbo [1].position = m_topRight.m_position;
			m_vbo [2].position = m_bottomRight.m_position;
			m_vbo [3].position = m_bottomLeft.m_position;

			// The corner positions become offsets from the rect's corners: the default top-left
			// (-100, 50) on a rect with xMin -50 and yMax 25 lands at (-150, 75).
			if(m_usePositionsAsOffsets)
			{
				var rect = m_rectTransform != null ? m_rectTransform.rect : GetComponent<RectTransform>().rect;
				m_vbo[0].position += new Vector3(rect.xMin, rect.yMax);
				m_vbo[1].position += new Vector3(rect.xMax, rect.yMax); 
				m_vbo[2].position += new Vector3(rect.xMax, rect.yMin);
				m_vbo[3].position += new Vector3(rect.xMin, rect.yMin);
			}

			if(m_slantAngle != 0)
			{
				var rect = m_rectTransform != null ? m_rectTransform.rect : GetComponent<RectTransform>().rect;

				// With 45 degrees and a rect height of 100, tan is 1 and x is 50: both top corners
				// move left by 50 and both bottom corners right by 50.
				float x = Mathf.Tan(m_slantAngle * Mathf.Deg2Rad) * rect.size.y * 0.5f;

				m_vbo[0].position += new Vector3(-x, 0);
				m_vbo[1].position += new Vector3(-x, 0);

				m_vbo[2].position += new Vector3(x, 0);
				m_vbo[3].position += new Vector3(x, 0);
			}

			// Each corner colour is tinted by the Graphic's overall colour.
			m_vbo [0].color = m_topLeft.m_color * color;
			m_vbo [1].color = m_topRight.m_color * color;
			m_vbo [2].color = m_bottomRight.m_color * color;
			m_vbo [3].color = m_bottomLeft.m_color * color;

			vh.AddUIVertexQuad (m_vbo);
		}

		private Vector4 GetAdjustedBorders(Vector4 border, Rect adjustedRect)
		{
			Rect originalRect = rectTransform.rect;
			
			// Axis 0 scales the left and right borders (x and z); axis 1 scales the bottom and top
			// borders (y and w).
			for(int axis = 0; axis <= 1; axis++)
			{
				float borderScaleRatio;

				// Scale the borders by the ratio between the adjusted and the original rect.
				if (originalRect.size[axis] != 0)
				{
					borderScaleRatio = adjustedRect.size[axis] / originalRect.size[axis];
					border[axis] *= borderScaleRatio;
					border[axis + 2] *= borderScaleRatio;
				}

				// If the rect is smaller than the combined borders, then there's not room for the borders at their normal size.
				// In order to avoid artefacts with overlapping borders, we scale the borders down to fit.
				float combinedBorders = border[axis] + border[axis + 2];
				// For example, borders of 60 and 60 in a width of 100 are scaled by 100/120 to 50
				// each, so the two edges meet instead of overlapping.
				if (adjustedRect.size[axis] < combinedBorders && combinedBorders != 0)
				{
					borderScaleRatio = adjustedRect.size[axis] / combinedBorders;
					border[axis] *= borderScaleRatio;
					border[axis + 2] *= borderScaleRatio;
				}
			}
			return border;
		}

		private void GenerateSlicedSprite(VertexHelper toFill)
		{
			Vector4 outer, inner, padding, border;

			if (activeSprite != null)
			{
				outer = Sprites.DataUtility.GetOuterUV(activeSprite);
				inner = Sprites.DataUtility.GetInnerUV(activeSprite);
				padding = Sprites.DataUtility.GetPadding(activeSprite);
				border = activeSprite.border;
			}
			else
			{
				outer = Vector4.zero;
				inner = Vector4.zero;
				padding = Vector4.zero;
				border = Vector4.zero;
			}
			
			Rect rect = GetPixelAdjustedRect();

			// Sprite borders and padding are in pixels; dividing by the multiplied figure converts
			// them to local units.
			Vector4 adjustedBorders = GetAdjustedBorders(border / multipliedPixelsPerUnit, rect);
			padding = padding / multipliedPixelsPerUnit;

			// The four entries are cut lines on each axis: the padded outer edge, the two inner
			// border lines, and the far padded edge.
			s_vertScratch[0] = new Vector2(padding.x, padding.y);
			s_vertScratch[3] = new Vector2(rect.width - padding.z, rect.height - padding.w);

			s_vertScratch[1].x = adjustedBorders.x;
			s_vertScratch[1].y = adjustedBorders.y;

			s_vertScratch[2].x = rect.width - adjustedBorders.z;
			s_vertScratch[2].y = rect.height - adjustedBorders.w;

			// The cut lines were measured from the rect's lower-left corner, so the rect origin
			// moves them into local space.
			for (int i = 0; i < 4; ++i)
			{
				s_vertScratch[i].x += rect.x;
				s_vertScratch[i].y += rect.y;
			}

			s_uvScratch[0] = new Vector2(outer.x, outer.y);
			s_uvScratch[1] = new Vector2(inner.x, inner.y);
			s_uvScratch[2] = new Vector2(inner.z, inner.w);
			s_uvScratch[3] = new Vector2(outer.z, outer.w);
			
			toFill.Clear();

			// Here the slant shifts each vertex by tan times its local y, measured from y 0: at 45
			// degrees a vertex at y 50 moves left by 50 and one at y -50 moves right by 50.
			float factor = Mathf.Tan(m_slantAngle * Mathf.Deg2Rad);
			
			for (int x = 0; x < 3; ++x)
			{
				int x2 = x + 1;
				
				for (int y = 0; y < 3; ++y)
				{
					// The middle cell is left out unless fill centre is set, giving a hollow
					// frame.
					if (!m_fillCentre && x == 1 && y == 1)
						continue;

					int y2 = y + 1;

					// Each cell spans cut lines x to x2 and y to y2, with corners in the same
					// order as the plain quad.
					m_vbo[0].position.Set(s_vertScratch[x].x, s_vertScratch[y2].y, 0f);
					m_vbo[1].position.Set(s_vertScratch[x2].x, s_vertScratch[y2].y, 0f);
					m_vbo[2].position.Set(s_vertScratch[x2].x, s_vertScratch[y].y, 0f);
					m_vbo[3].position.Set(s_vertScratch[x].x, s_vertScratch[y].y, 0f);

					m_vbo[0].position -= Vector3.right * factor * m_vbo[0].position.y;
					m_vbo[1].position -= Vector3.right * factor * m_vbo[1].position.y;
					m_vbo[2].position -= Vector3.right * factor * m_vbo[2].position.y;
					m_vbo[3].position -= Vector3.right * factor * m_vbo[3].position.y;
					
					m_vbo[0].uv0.Set(s_uvScratch[x].x, s_uvScratch[y2].y, 0f, 1f);
					m_vbo[1].uv0.Set(s_uvScratch[x2].x, s_uvScratch[y2].y, 0f, 1f);
					m_vbo[2].uv0.Set(s_uvScratch[x2].x, s_uvScratch[y].y, 0f, 1f);
					m_vbo[3].uv0.Set(s_uvScratch[x].x, s_uvScratch[y].y, 0f, 1f);
					
					// Sliced cells use only the Graphic colour; the per-corner colours are ignored
					// in this mode.
					m_vbo[0].color = color;
					m_vbo[1].color = color;
					m_vbo[2].color = color;
					m_vbo[3].color = color;
					
					toFill.AddUIVertexQuad(m_vbo);
				}
			}
		}
	}
}

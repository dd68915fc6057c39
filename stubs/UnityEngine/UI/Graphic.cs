// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, VertexHelper and UnityEngine.UIVertex: a graphic holds its colour and, when
// marked dirty, rebuilds its vertices through OnPopulateMesh before the frame ends (as Unity's canvas update does); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector4 uv0;
	}
}

namespace UnityEngine.UI
{
	// The vertex and index streams a graphic fills.
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public int currentVertCount { get { return m_Verts.Count; } }

		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
		public void AddVert(Vector3 position, Color32 color, Vector4 uv0) { m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back }); }
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

		public void Dispose() { Clear(); }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[NonSerialized] bool m_VertsDirty;
		[NonSerialized] VertexHelper m_Vertices;

		public virtual Color color { get { return m_Color; } set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetAllDirty() { SetVerticesDirty(); }
		public virtual void SetVerticesDirty() { if (IsActive()) m_VertsDirty = true; }

		protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }

		// Unity rebuilds dirty graphics just before the canvas renders, after LateUpdate.
		void LateUpdate() { if (m_VertsDirty) Rebuild(); }

		public virtual void Rebuild()
		{
			m_VertsDirty = false;
			if (m_Vertices == null) m_Vertices = new VertexHelper();
			OnPopulateMesh(m_Vertices);
		}

		// Default geometry: one quad over the rect, in the graphic's colour.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
			Color32 c = color;
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector4(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector4(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector4(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector4(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic { }
}

// Stands in for UnityEngine.RectTransform: a Transform with a UI rectangle (anchors, pivot, size) inside its parent's rectangle.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_pivot = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100f, 100f);

		internal RectTransform() { }

		// Anchors and pivot keep anchoredPosition when changed, as in Unity; localPosition follows.
		public Vector2 anchorMin { get { return m_anchorMin; } set { Vector2 a = anchoredPosition; m_anchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { Vector2 a = anchoredPosition; m_anchorMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return m_pivot; } set { Vector2 a = anchoredPosition; m_pivot = value; anchoredPosition = a; } }

		// Pivot position relative to the anchor reference point (the anchors lerped by the pivot, in the parent's rectangle).
		public Vector2 anchoredPosition
		{
			get { Vector2 r = AnchorReference(); return new Vector2(m_localPosition.x - r.x, m_localPosition.y - r.y); }
			set { Vector2 r = AnchorReference(); m_localPosition.x = value.x + r.x; m_localPosition.y = value.y + r.y; }
		}

		public Rect rect
		{
			get
			{
				Vector2 size = Vector2.Scale(ParentRect().size, m_anchorMax - m_anchorMin) + m_sizeDelta;
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				m_sizeDelta -= d;
				anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				m_sizeDelta += d;
				anchoredPosition += Vector2.Scale(d, m_pivot);
			}
		}

		Rect ParentRect() { RectTransform p = m_parent as RectTransform; return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect; }
		Vector2 AnchorReference()
		{
			Rect pr = ParentRect();
			return pr.position + Vector2.Scale(pr.size, m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot));
		}
	}
}

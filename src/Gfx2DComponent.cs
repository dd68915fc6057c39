/*
 * Gives components lazy, cached access to the Gfx2DRect on the same GameObject.
 */
using UnityEngine;

public class Gfx2DComponent : MonoBehaviour
{
	Gfx2DRect m_cachedRect2D = null;
	public Gfx2DRect Rect2D {
		get { 
			if (m_cachedRect2D == null) {
				m_cachedRect2D = GetComponent<Gfx2DRect>();
			}
			return m_cachedRect2D; 
		}
	}
}

/*
 * Pushes the alpha field to the same object's Sprite3D whenever it changes, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Sprite3DAnimate_Alpha: MonoBehaviour
{
	[Range(0.0f, 1.0f)]
	public float alpha = 0.0f;
	private float m_currentAlpha;
	
	private Sprite3D mesh;
	
	private void OnEnable ()
	{
		mesh = GetComponent<Sprite3D>();
	}
	
	private void Update()
	{
		// Comparing against the last sent value avoids calling SetAlpha every frame.
		if (alpha != m_currentAlpha)
		{
			m_currentAlpha = alpha;
			mesh.SetAlpha(alpha);
		}
	}
}

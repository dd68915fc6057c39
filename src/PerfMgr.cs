using System;
using UnityEngine;

/// <summary>
/// Measures the frame rate while the debug view is on.
/// </summary>
public class PerfMgr : MonoBehaviour
{
	/// <summary>
	/// Frames per second over the last full second.
	/// </summary>
	[NonSerialized]
	public float fps;

	int m_frameCount;
	float m_time;

	void OnEnable()
	{
		m_frameCount = 0;
		m_time = 0;
	}

	void Update()
	{
		m_frameCount++;
		m_time += Time.deltaTime;
		if (m_time >= 1.0f)
		{
			fps = m_frameCount / m_time;
			m_frameCount = 0;
			m_time = 0;
		}
	}
}

// Stand-in for UnityEngine.AnimationCurve and Keyframe: keyed curve evaluated by cubic Hermite between keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		[SerializeField] float m_Time;
		[SerializeField] float m_Value;
		[SerializeField] float m_InTangent;
		[SerializeField] float m_OutTangent;

		public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve = new Keyframe[0];

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() { }

		public Keyframe this[int index] { get { return m_Curve[index]; } }

		// A copy of the keys, sorted by time; setting stores a sorted copy.
		public Keyframe[] keys
		{
			get { return m_Curve == null ? new Keyframe[0] : (Keyframe[])m_Curve.Clone(); }
			set
			{
				Keyframe[] k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
				m_Curve = k;
			}
		}

		public int length { get { return m_Curve == null ? 0 : m_Curve.Length; } }

		// Value at time: 0 without keys, clamped to the end keys outside their range (Unity's default
		// ClampForever), Hermite between keys with the left key's outTangent and the right key's inTangent;
		// an infinite tangent makes the segment a step holding the left key's value.
		public float Evaluate(float time)
		{
			Keyframe[] k = m_Curve;
			if (k == null || k.Length == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < time) i++;
			Keyframe k0 = k[i - 1], k1 = k[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}

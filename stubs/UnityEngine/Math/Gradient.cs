// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey: colour ramp blended linearly between keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		// A new gradient is opaque white, as Unity's.
		[SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		// Copies sorted by time. Setting null keeps the current keys (the stand-in's choice).
		public GradientColorKey[] colorKeys
		{
			get { return m_ColorKeys == null ? new GradientColorKey[0] : (GradientColorKey[])m_ColorKeys.Clone(); }
			set
			{
				if (value == null) return;
				m_ColorKeys = (GradientColorKey[])value.Clone();
				Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return m_AlphaKeys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set
			{
				if (value == null) return;
				m_AlphaKeys = (GradientAlphaKey[])value.Clone();
				Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		// Colour from the colour keys and alpha from the alpha keys, each linear between the keys
		// around time and held at the first/last key outside them (Unity's Blend mode).
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			GradientColorKey[] ck = m_ColorKeys;
			if (ck != null && ck.Length > 0)
			{
				int i = 0;
				while (i < ck.Length && ck[i].time < time) i++;
				if (i == 0) c = ck[0].color;
				else if (i == ck.Length) c = ck[ck.Length - 1].color;
				else c = Color.Lerp(ck[i - 1].color, ck[i].color, Fraction(ck[i - 1].time, ck[i].time, time));
			}
			float alpha = 1f;
			GradientAlphaKey[] ak = m_AlphaKeys;
			if (ak != null && ak.Length > 0)
			{
				int i = 0;
				while (i < ak.Length && ak[i].time < time) i++;
				if (i == 0) alpha = ak[0].alpha;
				else if (i == ak.Length) alpha = ak[ak.Length - 1].alpha;
				else alpha = Mathf.Lerp(ak[i - 1].alpha, ak[i].alpha, Fraction(ak[i - 1].time, ak[i].time, time));
			}
			c.a = alpha;
			return c;
		}

		static float Fraction(float t0, float t1, float t) { return t1 > t0 ? (t - t0) / (t1 - t0) : 1f; }
	}
}

// Stand-in for UnityEngine.ParticleSystem: keeps whether it (and its child systems) is playing; no particles are simulated.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;

		public void Play(bool withChildren = true) { SetPlaying(true, withChildren); }
		public void Stop(bool withChildren = true) { SetPlaying(false, withChildren); }

		void SetPlaying(bool playing, bool withChildren)
		{
			if (!withChildren) { m_Playing = playing; return; }
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
				ps.m_Playing = playing;
		}
	}
}

// Stands in for UnityEngine.Behaviour: a component that can be enabled or disabled (OnEnable/OnDisable follow).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		internal override bool LifecycleEnabled { get { return m_enabled; } }

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Lifecycle.EnabledChanged(this);
			}
		}

		// True once OnEnable has run and until OnDisable, as in Unity (so false during Awake).
		public bool isActiveAndEnabled { get { return m_live && !m_destroyed; } }
	}
}

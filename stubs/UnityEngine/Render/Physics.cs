// Stand-in for UnityEngine.Physics, Collider, RaycastHit and Collider2D: no collider shapes are simulated, so a raycast
// hits nothing; a collider keeps its enabled state. There are no rigid bodies, forces or 2D contacts.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	public class Collider2D : Behaviour { }
}

// Stand-in for UnityEngine.AI.NavMeshObstacle and NavMeshAgent. There is no navigation mesh: an obstacle only holds its shape, and
// an agent walks straight to its destination at its speed.
namespace UnityEngine.AI
{
	public enum NavMeshObstacleShape { Capsule, Box }

	public class NavMeshObstacle : Behaviour
	{
		[SerializeField] NavMeshObstacleShape m_Shape = NavMeshObstacleShape.Capsule;
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;
		[SerializeField] bool m_Carving;

		public NavMeshObstacleShape shape { get { return m_Shape; } set { m_Shape = value; } }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		public bool carving { get { return m_Carving; } set { m_Carving = value; } }
	}

	public class NavMeshAgent : Behaviour
	{
		[SerializeField] float m_Speed = 3.5f;
		[SerializeField] float m_StoppingDistance;
		[System.NonSerialized] Vector3 m_Destination;
		[System.NonSerialized] Vector3 m_Velocity;
		[System.NonSerialized] bool m_HasPath;

		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public float stoppingDistance { get { return m_StoppingDistance; } set { m_StoppingDistance = value; } }
		public bool isStopped { get; set; }
		public bool updateRotation { get; set; } = true;
		public Vector3 velocity { get { return m_Velocity; } }
		public bool hasPath { get { return m_HasPath; } }
		// Paths are straight lines, found at once.
		public bool pathPending { get { return false; } }
		// With no navigation mesh every enabled agent counts as placed on it.
		public bool isOnNavMesh { get { return isActiveAndEnabled; } }
		public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

		public bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
			m_Destination = target;
			m_HasPath = true;
			return true;
		}

		public void ResetPath() { m_HasPath = false; m_Velocity = Vector3.zero; }

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			ResetPath();
			return true;
		}

		void OnDisable() { ResetPath(); }

		// Moves toward the destination; it stops within stoppingDistance and drops the path on reaching the destination.
		void Update()
		{
			m_Velocity = Vector3.zero;
			if (!m_HasPath || isStopped) return;
			Vector3 to = m_Destination - transform.position;
			float dist = to.magnitude, step = m_Speed * Time.deltaTime;
			if (dist <= step) { transform.position = m_Destination; m_HasPath = false; return; }
			if (dist <= m_StoppingDistance) return;
			m_Velocity = to / dist * m_Speed;
			transform.position += m_Velocity * Time.deltaTime;
			Vector3 flat = new Vector3(to.x, 0f, to.z);
			if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}

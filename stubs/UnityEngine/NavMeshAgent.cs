// Stand-in for UnityEngine.NavMeshAgent (Unity 4): walks straight toward its destination at its speed on the ground plane
// (height kept), stopping at its stopping distance; every path is complete.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_v3Dest;
		bool m_bPath;
		bool m_bStopped;
		Vector3 m_v3Vel = Vector3.zero;

		public float speed = 3.5f;
		public float stoppingDistance;
		public float radius = 0.5f;

		public Vector3 destination { get { return m_bPath ? m_v3Dest : transform.position; } }
		public Vector3 velocity { get { return m_v3Vel; } }

		/// <summary>Sets the goal and walks again (in Unity 4 also after Stop).</summary>
		public bool SetDestination(Vector3 target)
		{
			m_v3Dest = target;
			m_bPath = true;
			m_bStopped = false;
			return true;
		}

		public void Stop(bool stopUpdates)
		{
			m_bStopped = true;
			m_v3Vel = Vector3.zero;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		internal override void EngineUpdate()
		{
			m_v3Vel = Vector3.zero;
			if (!enabled || !m_bPath || m_bStopped) return;
			Vector3 v3Pos = transform.position;
			Vector3 d = new Vector3(m_v3Dest.x - v3Pos.x, 0f, m_v3Dest.z - v3Pos.z);
			float fLeft = d.magnitude - stoppingDistance;
			if (fLeft <= 0.001f) return;
			Vector3 dir = d / d.magnitude;
			float fStep = speed * Time.deltaTime;
			if (fStep > fLeft) fStep = fLeft;
			transform.position = v3Pos + dir * fStep;
			transform.rotation = Quaternion.LookRotation(dir);
			if (Time.deltaTime > 0f) m_v3Vel = dir * (fStep / Time.deltaTime);
		}
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}
}

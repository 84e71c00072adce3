/*
 * Steers the owner with a NavMeshAgent that Awake adds and Start sets up from the robot's move
 * speed and assault radius. Messages drive it: Move sets a destination and enables the component,
 * and Stop halts the agent and disables it. Radius changes the stopping distance and Enable
 * switches the agent. RandInFanShape picks a reachable random point in the half-disc facing a
 * direction.
 */
using UnityEngine;

public class CompAI : CompBase {

	private NavMeshAgent m_rNavMeshAgent = null;
	public NavMeshAgent NavMeshAgent {
		get {
			return m_rNavMeshAgent;
		}
	}

	protected override void AddMessageListener () {
		m_rOwner.AddMessageListener ("CompAI.Move", Move);
		m_rOwner.AddMessageListener ("CompAI.Stop", Stop);
		m_rOwner.AddMessageListener ("CompAI.Radius", Radius);
		m_rOwner.AddMessageListener ("CompAI.Enable", Enable);
	}

	protected override void Awake () {
		base.Awake ();

		m_rNavMeshAgent = gameObject.AddComponent<NavMeshAgent>();
		// The component stays disabled until the first Move message.
		enabled = false;
	}

	void Start () {
		CompRobot rCompRobot = m_rOwner.GetComponent<CompRobot> (CompType.CT_ROBOT);
		m_rNavMeshAgent.speed = rCompRobot.MoveSpeed;
		m_rNavMeshAgent.autoBraking = false;
		m_rNavMeshAgent.acceleration = 60f;
		m_rNavMeshAgent.angularSpeed = 0f;
		m_rNavMeshAgent.stoppingDistance = rCompRobot.AssaultRadius;
		m_rNavMeshAgent.height = 1f;
		m_rNavMeshAgent.radius = 0.3f;
		m_rNavMeshAgent.avoidancePriority = 0;
	}

	public void Move (object rObject) {
		if (rObject == null) {
			return;
		}

		m_rNavMeshAgent.destination = (Vector3)rObject;
		enabled = true;
	}

	public void Stop (object rObject) {
		m_rNavMeshAgent.Stop ();
		m_rNavMeshAgent.velocity = Vector3.zero;
		enabled = false;
	}

	public void Radius (object rObject) {
		if (rObject == null) {
			return;
		}

		m_rNavMeshAgent.stoppingDistance = (float)rObject;
	}

	public void Enable (object rObject) {
		if (rObject == null) {
			return;
		}

		m_rNavMeshAgent.enabled = (bool)rObject;
	}

	public Vector3 RandInFanShape (Vector3 rPos, Vector3 rDir, float fRadius, float fMinDist = 0f) {
		// The square root spreads points evenly over the area instead of bunching them near the
		// centre. Distances below fMinDist are raised to it.
		float fRand1 = fRadius * Mathf.Sqrt(Random.Range(0, 1f));		// Min과 Max사이의 부채꼴 범위 내에서 길이를 구한다
		if(fRand1 < fMinDist) {
			fRand1 = fMinDist;
		}

		float fRand2 = Random.Range(0, Mathf.PI*2f);					// 부채꼴 범위 내에서 각도를 구한다
		Vector3 rRandDir = new Vector3(Mathf.Cos(fRand2), 0, Mathf.Sin(fRand2));
		// A direction that points away from rDir is flipped, which keeps the point in the half
		// facing rDir.
		rRandDir *= Vector3.Dot (rDir, rRandDir) < 0 ? -1 : 1;

		Vector3 rPos1 = rPos+(rRandDir*fRand1);
		NavMeshPath rNavMeshPath = new NavMeshPath ();
		if (!m_rNavMeshAgent.CalculatePath (rPos1, rNavMeshPath)) {
			// With no path, the point steps back toward rPos one unit at a time until a path is
			// found or it passes rPos.
			Vector3 rNormal = rPos-rPos1;
			rNormal.y = 0f;
			rNormal.Normalize();
			do {
				rPos1 += rNormal;
			}while(!m_rNavMeshAgent.CalculatePath (rPos1, rNavMeshPath) && Vector3.Dot (rPos-rPos1, rNormal) > 0f);
		}

		return rPos1;
	}
}

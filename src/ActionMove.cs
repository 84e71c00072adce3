/*
 * Moves the owner in a straight line from a start point toward an end point at a fixed speed. Each
 * Step advances from the owner's current position and clamps at the end point, moving through the
 * rigidbody when one exists.
 */
using UnityEngine;

public class ActionMove : ActionBase {

	private float m_fMoveSpeed = 0f;
	private float m_fMoveDistance = 0f;

	private Vector3 m_rStartPos = Vector3.zero;
	private Vector3 m_rMoveDir = Vector3.zero;

	public static ActionMove Create (Vector3 rStartPos, Vector3 rEndPos, float fMoveSpeed) {
		ActionMove rReturn = new ActionMove ();
		rReturn.Init (rStartPos, rEndPos, fMoveSpeed);
		return rReturn;
	}
	
	public void Init (Vector3 rStartPos, Vector3 rEndPos, float fMoveSpeed) {
		m_rStartPos = rStartPos;
		m_rMoveDir = rEndPos-rStartPos;
		m_rMoveDir.Normalize ();
		m_fMoveSpeed = fMoveSpeed;
		m_fMoveDistance = Vector3.Distance (rStartPos, rEndPos);
		// Duration is distance over speed, so 10 units at 5 per second gives 2.
		base.Init (m_fMoveDistance/m_fMoveSpeed);
	}

	public override void Step (float fStepTime) {
		if (m_rOwner == null) {
			return;
		}

		Vector3 rPos = m_rOwner.transform.position;
		rPos += m_rMoveDir*Time.deltaTime*m_fMoveSpeed;
		// Once the new position is farther from the start than the full distance, it is set
		// exactly onto the end point.
		if (Vector3.Distance (m_rStartPos, rPos) > m_fMoveDistance) {
			rPos = m_rStartPos+m_rMoveDir*m_fMoveDistance;
		}
		if (m_rOwner.rigidbody != null) {
			m_rOwner.rigidbody.MovePosition (rPos);
		}else {
			m_rOwner.transform.position = rPos;
		}

		base.Step (fStepTime);
	}
}

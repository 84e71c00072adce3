/*
 * Jitters the owner around its position by a random offset along the amplitude vector. The offset
 * shrinks linearly to zero as progress reaches 1.
 */
using UnityEngine;

public class ActionShake : ActionBase {

	private Vector3 m_rStartAmplitude;
	private Vector3 m_rCurrentAmplitude;
	private Vector3 m_rLastPos = Vector3.zero;

	public static ActionShake Create (Vector3 rAmplitude, float fDurationTime) {
		ActionShake rReturn = new ActionShake ();
		rReturn.Init (rAmplitude, fDurationTime);
		return rReturn;
	}
	
	public void Init (Vector3 rAmplitude, float fDurationTime) {
		base.Init (fDurationTime);
		m_rStartAmplitude = m_rCurrentAmplitude = rAmplitude;
	}
	
	public override void Step (float fStepTime) {
		if (m_rOwner == null) {
			return;
		}

		float fWeight = 1f-fStepTime;
		m_rCurrentAmplitude = m_rStartAmplitude*fWeight;

		Vector3 rPos = m_rOwner.transform.position;
		// A single random scalar is used, so the offset lies between minus and plus the current
		// amplitude along one line.
		Vector3 rRandPos = m_rCurrentAmplitude*Random.Range(0f, 1f)*2f-m_rCurrentAmplitude;
		// The previous offset is subtracted first so the jitter does not drift the base position.
		m_rOwner.transform.position = rPos-m_rLastPos+rRandPos;
		m_rLastPos = rRandPos;

		base.Step (fStepTime);
	}
}

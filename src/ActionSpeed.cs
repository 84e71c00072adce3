/*
 * Changes the owner's animation speed for a span of time and then restores a default. Starting
 * sends the chosen speed as a message. Step does nothing until progress reaches 1, then sends the
 * restore speed and stops itself.
 */
using UnityEngine;

public class ActionSpeed : ActionBase {

	private float m_fSpeed = 0f;

	public static ActionSpeed Create (float fSpeed, float fDurationTime) {
		ActionSpeed rReturn = new ActionSpeed ();
		rReturn.Init (fSpeed, fDurationTime);
		return rReturn;
	}
	
	public void Init (float fSpeed, float fDurationTime) {
		base.Init (fDurationTime);
		m_fSpeed = fSpeed;
	}

	public override void Step (float fStepTime) {
		if (m_rOwner == null) {
			return;
		}

		if (fStepTime >= 1f) {
			float fSpeed = CompAnimation.ANIM_SPEED;
			// NPCs get NPC_ANIM_SPEED. Other objects get ANIM_SPEED, scaled by 1.4 when the
			// robot's move speed differs from its table value.
			if (m_rOwner.Type != GObjectType.GOT_NPC) {
				if (m_rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT).MoveSpeed != Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_fMoveSpeed) {
					fSpeed = 1.4f*CompAnimation.ANIM_SPEED;
				}
			}else {
				fSpeed = CompAnimation.NPC_ANIM_SPEED;
			}
			Singleton<MessageSystem>.Ref.SendMessage ("CompAnimation.SetSpeed", m_rOwner.Id, m_rOwner.Id, fSpeed, 0f);
			base.Step (fStepTime);
			Stop();
		}
	}

	public override void StartWithOwner (GObject rOwner) {
		base.StartWithOwner (rOwner);
		Singleton<MessageSystem>.Ref.SendMessage ("CompAnimation.SetSpeed", m_rOwner.Id, m_rOwner.Id, m_fSpeed, 0f);
	}
}

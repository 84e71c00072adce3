/*
 * Runs a dying game object through its death sequence, as one shared state instance used by the
 * state machine of every owner. On entry it starts the damage animation, turns off steering and
 * being hit, plays two sounds, unequips any held item, and may slide the owner along its facing.
 * It also clears the combat target links between the owner and its enemies. When the animation
 * ends, a destroy message is sent, and exit turns steering and being hit back on and stops the
 * current action.
 */
using UnityEngine;

public class StateDestroy : StateBase
{
	public StateDestroy()
	{
	}
	private static StateDestroy m_rInstance = null;
	/// <summary>
	/// Created on first access and shared by all owners, so no per-owner data lives here and every
	/// callback receives its owner.
	/// </summary>
	public static StateDestroy Ref
	{
		get
		{
			if (m_rInstance == null)
			{
				m_rInstance = new StateDestroy();
			}
			return m_rInstance;
		}
	}

	public override void OnEnter(GObject rOwner)
	{
		CompAnimation rComAnimation = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);

		Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Damage02", 0);

		Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, false, 0);
		Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetBeatable", rOwner.Id, rOwner.Id, false, 0);
		Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, 2, 0f);
		Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, 3, 0f);

		// The matching unsubscribe in OnExit stops this handler from firing for later animations
		// once the state is left.
		rComAnimation.OnAnimEnd += OnAnimEnd;

		CompEquipment rEquipment = rOwner.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT);
		if (rEquipment.Item != null)
		{
			Singleton<MessageSystem>.Ref.SendMessage("CompEquipment.Unequip", rOwner.Id, rOwner.Id, null, 0);
		}

		// The slide runs only when the animation gives a nonzero distance and a positive speed;
		// for example, distance -2 with speed 3 moves the owner 2 units backwards.
		if (Mathf.Abs(rComAnimation.MoveDistance) > 0 && rComAnimation.MoveSpeed > 0)
		{
			CompAction rComAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
			rComAction.CurAction = ActionMove.Create(rOwner.transform.position, rOwner.transform.position + rOwner.transform.forward *
				rComAnimation.MoveDistance, rComAnimation.MoveSpeed);

			Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", rOwner.Id, rOwner.Id, rComAction.CurAction, 0);
		}

		// the enemies may have the reference of the dying self as a target
		CompCombat rComCombat = rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
		switch (rOwner.Type)
		{
			case GObjectType.GOT_PLAYER:
				// A dying player removes itself from wave NPCs' targets only outside versus mode.
				if (Singleton<PlayerData>.Ref.VersusType == VersusType.NONE)
				{
					// if there are any, remove the owner from the enemies' target list
					for (int i = 0; i < Singleton<WaveSystem>.Ref.NpcList.Count; ++i)
					{
						GObject rRobot = Singleton<WaveSystem>.Ref.NpcList[i];
						if (rRobot == null)
						{
							continue;
						}

						// Only the first target slot is checked, so NPCs with no current target
						// are skipped.
						if (rRobot.GetComponent<CompCombat>().TargetList[0] == null)
						{
							continue;
						}

						// remove the reference
						Singleton<MessageSystem>.Ref.SendMessage("CompCombat.RemoveTarget", rOwner.Id, rRobot.Id, rOwner, 0);
						CompFSM rComFSM = rRobot.GetComponent<CompFSM>(CompType.CT_FSM);

						// A chasing robot re-checks its targets so it stops chasing the removed
						// player.
						if (rComFSM.CurState == StateChase.Ref)
						{
							// if the robot is chasing, let it check its target list again
							Singleton<MessageSystem>.Ref.SendMessage("CompCombat.CheckTarget", rOwner.Id, rRobot.Id, null, 0);
						}
					}

					rComCombat.TargetList.Clear();					
				}
				break;
			case GObjectType.GOT_NPC:

				// remove the reference to the enemy
				if (rComCombat.TargetList[0] != null)
				{
					// Breaks the link both ways: the NPC leaves its target's list, and the target
					// leaves the NPC's list.
					Singleton<MessageSystem>.Ref.SendMessage("CompCombat.RemoveTarget", rOwner.Id, rComCombat.TargetList[0].Id, rOwner, 0);
					Singleton<MessageSystem>.Ref.SendMessage("CompCombat.RemoveTarget", rOwner.Id, rOwner.Id, rComCombat.TargetList[0], 0);
				}
				break;
			default:
				break;

		}


		
	}

	public override void OnUpdate(GObject rOwner)
	{
	}

	// leave the state
	public override void OnExit(GObject rOwner)
	{
		Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, true, 0);
		Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetBeatable", rOwner.Id, rOwner.Id, true, 0);
		CompAnimation rComAnimation = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
		rComAnimation.OnAnimEnd -= OnAnimEnd;

		CompAction rComAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
		// Stops the slide that OnEnter may have started.
		Singleton<MessageSystem>.Ref.SendMessage("CompAction.StopAction", rOwner.Id, rOwner.Id, rComAction.CurAction, 0);
	}

	public override void OnMsg(GObject rOwner)
	{
	}

	public void OnAnimEnd(GObject rOwner)
	{
		// Sent only when the death animation finishes, so the robot is not destroyed before the
		// animation has played.
		Singleton<MessageSystem>.Ref.SendMessage("CompRobot.Destroy", rOwner.Id, rOwner.Id, null, 1);
	}

}

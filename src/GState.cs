/*
 * Three shared, stateless states for the component-based state machine: attacking, reacting to a
 * hit, and chasing a target. They act almost entirely by posting named messages through
 * MessageSystem to components on the owner, its equipped item or its target, and by hooking
 * CompAnimation's animation callbacks. TargetList[0] holds the current target and slot 1 is a copy
 * locked on entry, which OnExit clears. Every callback hooked on entry (or, for assaulting NPCs,
 * in OnMsg) is unhooked in OnExit, so entry and exit must stay paired.
 */
using UnityEngine;

public class StateAssault : StateBase
{
	/// <summary>
	/// Created lazily by Ref and reused by every owner, so per-owner data must live on the owner's
	/// components, never on this instance.
	/// </summary>
	private static StateAssault m_rInstance = null;

    public static StateAssault Ref
	{
		get
		{
			if(m_rInstance == null)
			{
				m_rInstance = new StateAssault();
			}
			
			return m_rInstance;
		}
	
	}

	public override void OnEnter( GObject rOwner )
    {
		switch(rOwner.Type)
		{
		case GObjectType.GOT_PLAYER:
			CompAnimation pAnimation = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
			pAnimation.OnAnimEventStart += OnAnimEventStart;
			pAnimation.OnAnimEventEnd += OnAnimEventEnd;
			pAnimation.OnAnimEnd += OnAnimEnd;
			break;
		case GObjectType.GOT_NPC:
	        // An NPC idles first and attacks only when the queued state message comes back through
	        // OnMsg. The last argument is drawn between the start and end values of the LodTable
	        // row for Reinforce/3 (integer division, so Reinforce 7 reads row 2).
	        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Idle", 0f);
			CompRobot pRobot = rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT);
			Singleton<MessageSystem>.Ref.SendMessage("CompFSM.StateMsg", rOwner.Id, rOwner.Id, null, Random.Range(Singleton<TableSystem>.Ref.LodTable[pRobot.Reinforce/3].m_fAssaultStartDelay, Singleton<TableSystem>.Ref.LodTable[pRobot.Reinforce/3].m_fAssaultEndDelay));
			CompCombat pCombat = rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
			// Lock the current target into slot 1, so OnUpdate keeps facing it and OnAnimEnd can
			// later tell whether slot 0 has moved to someone else.
			pCombat.TargetList[1] = pCombat.TargetList[0];
			break;
		}

    }
	
	public override void OnUpdate( GObject rOwner )
	{
		switch(rOwner.Type)
		{
		case GObjectType.GOT_NPC:
			CompCombat rCombat = rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
			if(rCombat.TargetList[1] != null)
			{
				Vector3 rDir = rCombat.TargetList[1].transform.position - rOwner.transform.position;
				// Flattening to the ground plane keeps the turn a pure yaw; if the target stands
				// directly above, the normalized vector is zero and the turn is skipped.
				rDir.y = 0;
				rDir.Normalize();
				if(rDir != Vector3.zero)
				{
					float fSpeed = rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT).TurnSpeed*Time.deltaTime;
					float fAngle = MathUtil.AngleAroundAxis(rOwner.transform.forward, rDir, Vector3.up);
					// Each frame rotates by fAngle*fSpeed, a fraction of the remaining angle. With
					// TurnSpeed 5 at deltaTime 0.02, fSpeed is 0.1, so an angle of 30 turns 3 this
					// frame, while an angle of 0.05 is at most fSpeed and is zeroed, stopping
					// jitter.
					if(Mathf.Abs(fAngle) <= fSpeed)
					{
						fAngle = 0;
					}
					rOwner.transform.rotation *= Quaternion.Euler(Vector3.up*fAngle*fSpeed);
				}	
			}
			break;
		}
	}
	
	public override void OnExit( GObject rOwner )
    {
		// Unhooks the same handlers that OnEnter or OnMsg added; since this instance is shared,
		// the handler references match exactly.
		CompAnimation pAnimation = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
		pAnimation.OnAnimEventStart -= OnAnimEventStart;
		pAnimation.OnAnimEventEnd -= OnAnimEventEnd;
		pAnimation.OnAnimEnd -= OnAnimEnd;
		
	    CompEquipment rEquip = rOwner.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT);
		// Turns off whatever hit volume OnAnimEventStart may have enabled, the owner's own body
		// when unarmed or the item for physical weapons, in case the state ends mid-swing.
		if(rEquip.Item == null)
		{
	        Singleton<MessageSystem>.Ref.SendMessage("CompPhysics.Enabled", rOwner.Id, rOwner.Id, false, 0f);
		}
		else
		{
			switch(rEquip.Item.GetComponent<CompItem>(CompType.CT_ITEM).Type)
			{
			case CompItem.ItemType.PHYSICAL:
		        Singleton<MessageSystem>.Ref.SendMessage("CompItem.Swoosh", rOwner.Id, rEquip.Item.Id, false, 0f);
		        Singleton<MessageSystem>.Ref.SendMessage("CompPhysics.Enabled", rOwner.Id, rEquip.Item.Id, false, 0f);
				break;
			}
		}
		
		CompAction rAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
		Singleton<MessageSystem>.Ref.SendMessage("CompAction.StopAction", rOwner.Id, rOwner.Id, rAction.CurAction, 0f);
		
		switch(rOwner.Type)
		{
		case GObjectType.GOT_NPC:
			// Drops a still-pending state message so the attack cannot start after the NPC has
			// already left this state.
			Singleton<MessageSystem>.Ref.DeleteMessage("CompFSM.StateMsg", rOwner.Id, rOwner.Id, null);
			
			CompCombat pCombat = rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
			pCombat.TargetList[1] = null;
			break;
		}
    }
	
    public override void OnMsg( GObject rOwner )
    {
		switch(rOwner.Type)
		{
		case GObjectType.GOT_NPC:
			CompEquipment rEquip = rOwner.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT);
			if(rEquip.Item == null)
			{
        		// Unarmed NPCs feed the combo key 'P'; armed ones use their item's key. The
        		// animation hooks are added here rather than in OnEnter for NPCs.
        		Singleton<MessageSystem>.Ref.SendMessage("CompNpcCombo.AddComboKey", rOwner.Id, rOwner.Id, 'P', 0f);
			}
			else
			{
        		Singleton<MessageSystem>.Ref.SendMessage("CompNpcCombo.AddComboKey", rOwner.Id, rOwner.Id, rEquip.Item.GetComponent<CompItem>(CompType.CT_ITEM).ComboKey, 0f);
			}
			
			CompAnimation pAnimation = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
			pAnimation.OnAnimEventStart += OnAnimEventStart;
			pAnimation.OnAnimEventEnd += OnAnimEventEnd;
			pAnimation.OnAnimEnd += OnAnimEnd;
			
			break;
		}
	}
	
	public void OnAnimEventStart( GObject rOwner )
	{
		// Runs at the strike frame: clears physics state, enables the hit volume and plays the hit
		// sound.
		Singleton<MessageSystem>.Ref.SendMessage("CompPhysics.Clear", rOwner.Id, rOwner.Id, null, 0f);
		
		CompAnimation pAnimation = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
		CompEquipment rEquip = rOwner.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT);
		if(rEquip.Item == null)
		{
			Singleton<MessageSystem>.Ref.SendMessage("CompPhysics.Enabled", rOwner.Id, rOwner.Id, true, 0f);
			Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, pAnimation.SoundTid, 0f);
		}
		else
		{
			CompItem pItem = rEquip.Item.GetComponent<CompItem>(CompType.CT_ITEM);
			switch(pItem.Type)
			{
			// Physical items get a swoosh and a live collider; LAUNCH items fire instead and keep
			// no collider active. Either way the item's sound plays.
			case CompItem.ItemType.PHYSICAL:
		        Singleton<MessageSystem>.Ref.SendMessage("CompItem.Swoosh", rOwner.Id, rEquip.Item.Id, true, 0f);
		        Singleton<MessageSystem>.Ref.SendMessage("CompPhysics.Enabled", rOwner.Id, rEquip.Item.Id, true, 0f);
				break;
			case CompItem.ItemType.LAUNCH:
				Singleton<MessageSystem>.Ref.SendMessage("CompItem.Launch", rOwner.Id, rEquip.Item.Id, null, 0f);
				break;
			}	
			Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, pItem.SoundTid, 0f);
		}
		
		// An optional lunge: move MoveDistance along the current forward at MoveSpeed. A negative
		// distance moves backward, so -2 steps back two units; zero distance or a non-positive
		// speed skips it.
		if(Mathf.Abs(pAnimation.MoveDistance) > 0 && pAnimation.MoveSpeed > 0)
		{
			CompAction pAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
			pAction.CurAction = ActionMove.Create(rOwner.transform.position, rOwner.transform.position+rOwner.transform.forward*pAnimation.MoveDistance, pAnimation.MoveSpeed);
	        Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", rOwner.Id, rOwner.Id, pAction.CurAction, 0f);
		}
	}
	
	public void OnAnimEventEnd( GObject rOwner )
	{
	    CompEquipment rEquip = rOwner.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT);
		// Closes the hit window opened by OnAnimEventStart, mirroring its unarmed and physical
		// branches.
		if(rEquip.Item == null)
		{
	        Singleton<MessageSystem>.Ref.SendMessage("CompPhysics.Enabled", rOwner.Id, rOwner.Id, false, 0f);
		}
		else
		{
			switch(rEquip.Item.GetComponent<CompItem>(CompType.CT_ITEM).Type)
			{
			case CompItem.ItemType.PHYSICAL:
				Singleton<MessageSystem>.Ref.SendMessage("CompItem.Swoosh", rOwner.Id, rEquip.Item.Id, false, 0f);
		        Singleton<MessageSystem>.Ref.SendMessage("CompPhysics.Enabled", rOwner.Id, rEquip.Item.Id, false, 0f);
				break;
			}
		}
	}
	
	public void OnAnimEnd( GObject rOwner )
	{
		switch(rOwner.Type)
		{
		case GObjectType.GOT_NPC:
			CompNpcCombo pNpcCombo = rOwner.GetComponent<CompNpcCombo>(CompType.CT_NPCCOMBO);
			string rNextCombo = pNpcCombo.NextCombo;
			// A queued combo step plays the next animation and stays in this state, so the hooks
			// keep firing for it.
			if(!string.IsNullOrEmpty(rNextCombo))
			{
				Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, rNextCombo, 0f);
			}
			else
			{
				CompCombat pCombat = rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
				// Only when the target is unchanged since entry may the NPC dodge. Random.Range(0,
				// 100) yields 0 to 99, so m_fDodgePercent 30 dodges on 30 of the 100 values;
				// otherwise it re-evaluates targets.
				if(pCombat.TargetList[0] == pCombat.TargetList[1])
				{
					if(Random.Range(0, 100) < Singleton<TableSystem>.Ref.LodTable[rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT).Reinforce/3].m_fDodgePercent)
					{
						Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateDodge.Ref, 0f);
					}
					else
					{
						Singleton<MessageSystem>.Ref.SendMessage("CompCombat.CheckTarget", rOwner.Id, rOwner.Id, null, 0f);
					}
				}
				else
				{
					Singleton<MessageSystem>.Ref.SendMessage("CompCombat.CheckTarget", rOwner.Id, rOwner.Id, null, 0f);
				}
			}
			break;
		}
	}
}

public class StateAssaulted : StateBase
{
	private static StateAssaulted m_rInstance = null;

    public static StateAssaulted Ref
	{
		get
		{
			if(m_rInstance == null)
			{
				m_rInstance = new StateAssaulted();
			}
			
			return m_rInstance;
		}
	
	}

	public override void OnEnter( GObject rOwner )
    {
        // Plays the damage reaction, removes steering control until OnExit restores it, and plays
        // the damage sound.
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Damage01", 0f);
		Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, false, 0f);
        Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, (int)SoundType.DAMAGED, 0f);
		
		CompAnimation pAnimation = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
		pAnimation.OnAnimEnd += OnAnimEnd;
		// Same optional displacement as the attack lunge, here driven by the damage animation's
		// move values.
		if(Mathf.Abs(pAnimation.MoveDistance) > 0 && pAnimation.MoveSpeed > 0)
		{
			CompAction pAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
			pAction.CurAction = ActionMove.Create(rOwner.transform.position, rOwner.transform.position+rOwner.transform.forward*pAnimation.MoveDistance, pAnimation.MoveSpeed);
	        Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", rOwner.Id, rOwner.Id, pAction.CurAction, 0f);
		}
    }

	public override void OnUpdate( GObject rOwner )
    {

    }

	public override void OnExit( GObject rOwner )
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, true, 0f);
		
		CompAnimation pAnimation = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
		pAnimation.OnAnimEnd -= OnAnimEnd;
		
		CompAction pAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
		// Stops whatever CurAction holds, whether the knockback move set on entry or an earlier
		// action.
		Singleton<MessageSystem>.Ref.SendMessage("CompAction.StopAction", rOwner.Id, rOwner.Id, pAction.CurAction, 0f);
    }
	
    public override void OnMsg( GObject rOwner )
    {
	}	
	
	public void OnAnimEnd( GObject rOwner )
	{
		switch(rOwner.Type)
		{
		case GObjectType.GOT_PLAYER:
	        // Players return to standing on their own; NPCs re-evaluate targets and leave the
	        // transition to CheckTarget.
	        Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateStand.Ref, 0f);
			break;
		case GObjectType.GOT_NPC:
			Singleton<MessageSystem>.Ref.SendMessage("CompCombat.CheckTarget", rOwner.Id, rOwner.Id, null, 0f);
			break;
		}
	}
}

public class StateChase : StateBase
{
	private static StateChase m_rInstance = null;

    public static StateChase Ref
	{
		get
		{
			if(m_rInstance == null)
			{
				m_rInstance = new StateChase();
			}
			
			return m_rInstance;
		}
	
	}

	public override void OnEnter( GObject rOwner )
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Run", 0f);
		
		CompCombat pCombat = rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
		// Copies the current target into the locked slot; without one the owner switches straight
		// to running.
		pCombat.TargetList[1] = pCombat.TargetList[0];
		if(pCombat.TargetList[1] != null)
		{
	        // Registers this owner with the target's combat component by sending to the target's
	        // id with the owner as payload; OnExit sends the matching RemoveTarget.
	        Singleton<MessageSystem>.Ref.SendMessage("CompCombat.AddTarget", rOwner.Id, pCombat.TargetList[1].Id, rOwner, 0f);
			// The destination is the target's position at entry only; nothing here updates it
			// while the target moves.
			Singleton<MessageSystem>.Ref.SendMessage("CompAI.Move", rOwner.Id, rOwner.Id, pCombat.TargetList[1].transform.position, 0f);
		}
		else
		{
			Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateRun.Ref, 0f);
		}
    }

	public override void OnUpdate( GObject rOwner )
    {
		CompAI pAI = rOwner.GetComponent<CompAI>(CompType.CT_AI);
		if(pAI.enabled)
		{
			// Faces the navigation agent's velocity, not the target, using the same yaw easing as
			// the attack state.
			Vector3 rDir = pAI.NavMeshAgent.velocity;
			rDir.y = 0;
			rDir.Normalize();
			if(rDir != Vector3.zero)
			{
				float fSpeed = rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT).TurnSpeed*Time.deltaTime;
				float fAngle = MathUtil.AngleAroundAxis(rOwner.transform.forward, rDir, Vector3.up);
				if(Mathf.Abs(fAngle) <= fSpeed)
				{
					fAngle = 0;
				}
				rOwner.transform.rotation *= Quaternion.Euler(Vector3.up*fAngle*fSpeed);
			}	
		}
    }

	public override void OnExit( GObject rOwner )
    {
		CompCombat pCombat = rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
		// Cleanup runs only if a target was locked; clearing slot 1 afterward keeps the remove
		// message from being sent twice.
		if(pCombat.TargetList[1] != null)
		{
	        Singleton<MessageSystem>.Ref.SendMessage("CompCombat.RemoveTarget", rOwner.Id, pCombat.TargetList[1].Id, rOwner, 0f);
			Singleton<MessageSystem>.Ref.SendMessage("CompAI.Stop", rOwner.Id, rOwner.Id, null, 0f);
			pCombat.TargetList[1] = null;
		}
    }
	
    public override void OnMsg( GObject rOwner )
    {
	}	
}

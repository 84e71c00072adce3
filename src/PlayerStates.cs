/*
 * States for dodging, guarding and its two follow-ups, jumping, being knocked down and picking up
 * items. Each is a lazily created singleton that acts on its owner by sending messages to the
 * owner's components. OnEnter starts an animation and, where needed, turns off steering,
 * subscribes to CompAnimation events and starts an ActionMove; OnExit undoes these. The states
 * move on through animation-end callbacks or through a timed CompFSM.StateMsg that they handle in
 * OnMsg. That usually ends in a return to StateStand or a target check by combat.
 */
using System;

/// <summary>
/// 闪避
/// </summary>
public class StateDodge : StateBase
{
    /// <summary>
    /// Created on first Ref access. The instance holds no per-owner fields, so one object serves
    /// every owner.
    /// </summary>
    static StateDodge m_rInstance = null;
    public static StateDodge Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateDodge();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Idle");
        // Enter only idles and schedules a StateMsg 1–2 later. The dodge itself starts in OnMsg,
        // so the retreat begins after that wait.
        Singleton<MessageSystem>.Ref.SendMessage("CompFSM.StateMsg", rOwner.Id, rOwner.Id, null, UnityEngine.Random.Range(1f, 2f));
    }

    public override void OnUpdate(GObject rOwner)
    {
        // Steering runs only while the AI component is enabled; otherwise this update does
        // nothing.
        CompAI rAI = rOwner.GetComponent<CompAI>(CompType.CT_AI);
        if (rAI.enabled == true)
        {
            // The target facing is the opposite of the agent's velocity, so the owner backs away
            // while still facing the way it came. Height is dropped and the vector normalized; a
            // stationary agent gives zero and skips turning.
            UnityEngine.Vector3 rDir = -rAI.NavMeshAgent.velocity;
            rDir.y = 0;
            rDir.Normalize();
            if (rDir != UnityEngine.Vector3.zero)
            {
                // fTurnSpeed is the turn allowed this frame: TurnSpeed × deltaTime, e.g. 5 × 0.02
                // = 0.1.
                float fTurnSpeed = rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT).TurnSpeed * UnityEngine.Time.deltaTime;
                float fAngleDiff = MathUtil.AngleAroundAxis(rOwner.transform.forward, rDir, UnityEngine.Vector3.up);
                // When the remaining angle is within that step, no rotation is applied. Otherwise
                // the owner turns by the angle times the step about the up axis, e.g. 30 × 0.1 = 3
                // degrees.
                if (UnityEngine.Mathf.Abs(fAngleDiff) <= fTurnSpeed) fAngleDiff = 0;
                rOwner.transform.rotation *= UnityEngine.Quaternion.Euler(UnityEngine.Vector3.up * fAngleDiff * fTurnSpeed);
            }
            // Once the owner is within the agent's stopping distance of its destination, combat is
            // asked to check for a target. This repeats each frame until the state changes.
            if (UnityEngine.Vector3.Distance(rOwner.transform.position, rAI.NavMeshAgent.destination) <= rAI.NavMeshAgent.stoppingDistance)
            {
                Singleton<MessageSystem>.Ref.SendMessage("CompCombat.CheckTarget", rOwner.Id, rOwner.Id);
            }
        }
    }

    public override void OnExit(GObject rOwner)
    {
        // Exit halts the agent and deletes the pending StateMsg, so neither carries into the next
        // state.
        Singleton<MessageSystem>.Ref.SendMessage("CompAI.Stop", rOwner.Id, rOwner.Id);
        Singleton<MessageSystem>.Ref.DeleteMessage("CompFSM.StateMsg", rOwner.Id, rOwner.Id, null);
    }

    public override void OnMsg(GObject rOwner)
    {
        // Plays the dodge clip and moves to a point from RandInFanShape around the owner's
        // backward direction. Its last two arguments are stoppingDistance + 2 and + 1.5, e.g. 3.5
        // and 3 for a stopping distance of 1.5.
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Dodge");
        CompAI rAI = rOwner.GetComponent<CompAI>(CompType.CT_AI);
        Singleton<MessageSystem>.Ref.SendMessage("CompAI.Move", rOwner.Id, rOwner.Id,
                    rOwner.GetComponent<CompAI>(CompType.CT_AI).RandInFanShape(rOwner.transform.position, -rOwner.transform.forward, rAI.NavMeshAgent.stoppingDistance + 2, rAI.NavMeshAgent.stoppingDistance + 1.5f));
    }
}

/// <summary>
/// 防御
/// </summary>
public class StateGuard : StateBase
{
    static StateGuard m_rInstance = null;
    public static StateGuard Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateGuard();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        // Players hold this guard clip until another state is requested. NPCs schedule a StateMsg
        // 1–2 later, which makes combat re-check the target.
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Guard01");
        switch (rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.StateMsg", rOwner.Id, rOwner.Id, null, UnityEngine.Random.Range(1f, 2f));
                break;
        }
    }

    public override void OnUpdate(GObject rOwner)
    {
    }

    public override void OnExit(GObject rOwner)
    {
        switch (rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                // Deletes the NPC's pending StateMsg so it cannot trigger a target check after
                // guarding ends.
                Singleton<MessageSystem>.Ref.DeleteMessage("CompFSM.StateMsg", rOwner.Id, rOwner.Id, null);
                break;
        }
    }

    public override void OnMsg(GObject rOwner)
    {
        switch (rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                Singleton<MessageSystem>.Ref.SendMessage("CompCombat.CheckTarget", rOwner.Id, rOwner.Id);
                break;
        }
    }
}

/// <summary>
/// 防御取消
/// </summary>
public class StateGuardCancel : StateBase
{
    static StateGuardCancel m_rInstance = null;
    public static StateGuardCancel Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateGuardCancel();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Guard02");
        // Steering is off while this guard clip plays and comes back in OnExit.
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, false);
        Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, (int)SoundType.ST_NPC_SHIELD_BACK);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        rAnim.OnAnimEnd += OnAnimEnd;
        // A move runs only if the clip defines a nonzero distance and a positive speed. It travels
        // MoveDistance along the owner's facing, so a negative distance moves backward: −1.5 ends
        // 1.5 units behind the start.
        if (UnityEngine.Mathf.Abs(rAnim.MoveDistance) > 0 && rAnim.MoveSpeed > 0)
        {
            CompAction rAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
            // The action is stored in CurAction so OnExit can stop that same action if the state
            // is left before the move ends.
            rAction.CurAction = ActionMove.Create(rOwner.transform.position, rOwner.transform.position + rOwner.transform.forward * rAnim.MoveDistance, rAnim.MoveSpeed);
            Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", rOwner.Id, rOwner.Id, rAction.CurAction);
        }
    }

    public override void OnUpdate(GObject rOwner)
    {
    }

    public override void OnExit(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, true);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        rAnim.OnAnimEnd -= OnAnimEnd;
        CompAction rAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
        // Stops the move, so an interrupted state leaves no action running into the next one.
        Singleton<MessageSystem>.Ref.SendMessage("CompAction.StopAction", rOwner.Id, rOwner.Id, rAction.CurAction);
    }

    public override void OnMsg(GObject rOwner)
    {
    }

    /// <summary>
    /// At clip end a player returns to StateStand and an NPC asks combat to check its target; other
    /// owner types do nothing.
    /// </summary>
    public void OnAnimEnd(GObject rOwner)
    {
        switch (rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateStand.Ref);
                break;
            case GObjectType.GOT_NPC:
                Singleton<MessageSystem>.Ref.SendMessage("CompCombat.CheckTarget", rOwner.Id, rOwner.Id);
                break;
        }
    }
}

/// <summary>
/// 防御击飞
/// </summary>
public class StateGuardStrikeDown : StateBase
{
    static StateGuardStrikeDown m_rInstance = null;
    public static StateGuardStrikeDown Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateGuardStrikeDown();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Guard03");
        switch (rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
                // Only players lose steering here, and OnExit restores it for players alone, so
                // the two switches stay paired.
                Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, false);
                break;
        }
        Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, (int)SoundType.ST_NPC_SHIELD_BACK);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        rAnim.OnAnimEnd += OnAnimEnd;
        // Same move logic as StateGuardCancel: the clip's MoveDistance along the facing at
        // MoveSpeed, stopped in OnExit.
        if (UnityEngine.Mathf.Abs(rAnim.MoveDistance) > 0 && rAnim.MoveSpeed > 0)
        {
            CompAction rAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
            rAction.CurAction = ActionMove.Create(rOwner.transform.position, rOwner.transform.position + rOwner.transform.forward * rAnim.MoveDistance, rAnim.MoveSpeed);
            Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", rOwner.Id, rOwner.Id, rAction.CurAction);
        }
    }

    public override void OnUpdate(GObject rOwner)
    {
    }

    public override void OnExit(GObject rOwner)
    {
        switch (rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
                Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, true);
                break;
        }
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        rAnim.OnAnimEnd -= OnAnimEnd;
        CompAction rAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
        Singleton<MessageSystem>.Ref.SendMessage("CompAction.StopAction", rOwner.Id, rOwner.Id, rAction.CurAction);
    }

    public override void OnMsg(GObject rOwner)
    {
    }

    public void OnAnimEnd(GObject rOwner)
    {
        switch (rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateStand.Ref);
                break;
            case GObjectType.GOT_NPC:
                Singleton<MessageSystem>.Ref.SendMessage("CompCombat.CheckTarget", rOwner.Id, rOwner.Id);
                break;
        }
    }
}

/// <summary>
/// 起跳
/// </summary>
public class StateJump : StateBase
{
    static StateJump m_rInstance = null;
    public static StateJump Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateJump();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        // Only plays the jump clip and sound. Nothing here leaves the state, so another state must
        // be requested from outside.
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Jump");
        Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, (int)SoundType.ST_PLYAER_JUMP);
    }

    public override void OnUpdate(GObject rOwner)
    {
    }

    public override void OnExit(GObject rOwner)
    {
    }

    public override void OnMsg(GObject rOwner)
    {
    }
}

/// <summary>
/// 击倒
/// </summary>
public class StateKnockOut : StateBase
{
    static StateKnockOut m_rInstance = null;
    public static StateKnockOut Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateKnockOut();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Damage02");
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, false);
        // Steering and beatable are both switched off. OnExit restores only steering; beatable
        // comes back in StateStandup's exit.
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetBeatable", rOwner.Id, rOwner.Id, false);
        Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, (int)SoundType.ST_PLYAER_LIGHTDAMAGED);
        Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", rOwner.Id, rOwner.Id, (int)SoundType.ST_PLYAER_CRUSH);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        rAnim.OnAnimEnd += OnAnimEnd;
        CompEquipment rEquipment = rOwner.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT);
        // Anything equipped is unequipped on being knocked down.
        if (rEquipment.Item != null)
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompEquipment.Unequip", rOwner.Id, rOwner.Id);
        }
        if (UnityEngine.Mathf.Abs(rAnim.MoveDistance) > 0 && rAnim.MoveSpeed > 0)
        {
            CompAction rAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
            rAction.CurAction = ActionMove.Create(rOwner.transform.position, rOwner.transform.position + rOwner.transform.forward * rAnim.MoveDistance, rAnim.MoveSpeed);
            Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", rOwner.Id, rOwner.Id, rAction.CurAction);
        }
    }

    public override void OnUpdate(GObject rOwner)
    {
    }

    public override void OnExit(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, true);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        rAnim.OnAnimEnd -= OnAnimEnd;
        CompAction rAction = rOwner.GetComponent<CompAction>(CompType.CT_ACTION);
        Singleton<MessageSystem>.Ref.SendMessage("CompAction.StopAction", rOwner.Id, rOwner.Id, rAction.CurAction);
    }

    public override void OnMsg(GObject rOwner)
    {
        // The StateMsg scheduled at clip end moves NPCs to StateStandup; player owners ignore it.
        switch (rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateStandup.Ref);
                break;
        }
    }

    public void OnAnimEnd(GObject rOwner)
    {
        switch (rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                // NPCs stay down for a random 1–2 after the clip ends before OnMsg sends them on.
                // Players get no timer here.
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.StateMsg", rOwner.Id, rOwner.Id, null, UnityEngine.Random.Range(1f, 2f));
                break;
        }
    }
}

/// <summary>
/// 拾取
/// </summary>
public class StatePickup : StateBase
{
    static StatePickup m_rInstance = null;
    public static StatePickup Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StatePickup();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Pickup");
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, false);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        // Two hooks: the clip's event start equips the item, and the clip's end returns to
        // StateStand. Both are removed in OnExit.
        rAnim.OnAnimEventStart += OnAnimEventStart;
        rAnim.OnAnimEnd += OnAnimEnd;
    }

    public override void OnUpdate(GObject rOwner)
    {
    }

    public override void OnExit(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, true);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        rAnim.OnAnimEventStart -= OnAnimEventStart;
        rAnim.OnAnimEnd -= OnAnimEnd;
    }

    public override void OnMsg(GObject rOwner)
    {
    }

    public void OnAnimEventStart(GObject rOwner)
    {
        CompController rControl = rOwner.GetComponent<CompController>(CompType.CT_CONTROLLER);
        // Equips the item the controller holds as its trigger item, then clears that item so it is
        // not picked up twice. With no trigger item the clip plays without equipping.
        if (rControl.TriggerItem != null)
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompEquipment.Equip", rOwner.Id, rOwner.Id, rControl.TriggerItem);
            Singleton<MessageSystem>.Ref.SendMessage("CompController.SetTriggerItem", rOwner.Id, rOwner.Id, null);
        }
    }

    public void OnAnimEnd(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateStand.Ref);
    }
}

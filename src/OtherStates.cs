/*
 * Two state-machine states that move a game object along by sending messages to its components.
 * StateStand plays idle and, for NPCs, schedules a timed StateMsg, and handles it by asking combat
 * to check for a target. StateStandup plays the stand-up clip with steering off and reacts to the
 * clip's end. Each state is a lazily created singleton shared by all owners, so per-owner data
 * lives in the components. Every event hooked in OnEnter is unhooked in OnExit.
 */
using System;
using UnityEngine;

/// <summary>
/// 待机
/// </summary>
public class StateStand : StateBase
{
    static StateStand m_rInstance = null;
    public static StateStand Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateStand();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Idle");
        switch (rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
                // A player holding guard goes straight on to StateGuard instead of idling.
                if (rOwner.GetComponent<CompController>(CompType.CT_CONTROLLER).KeepGuard == true)
                {
                    Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateGuard.Ref);
                }
                break;
            case GObjectType.GOT_NPC:
                // For NPCs the extra value is a random 2–3. OnExit deletes the matching StateMsg,
                // so one still pending is dropped once the state changes.
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.StateMsg", rOwner.Id, rOwner.Id, null, UnityEngine.Random.Range(2f, 3f));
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
/// 站立
/// </summary>
public class StateStandup : StateBase
{
    static StateStandup m_rInstance = null;
    public static StateStandup Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateStandup();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Standup");
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, false);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        // The handler belongs to the shared singleton, so OnExit must remove it, or the clip end
        // of a later state would still run this OnAnimEnd.
        rAnim.OnAnimEnd += OnAnimEnd;
    }

    public override void OnUpdate(GObject rOwner)
    {
    }

    public override void OnExit(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSteerable", rOwner.Id, rOwner.Id, true);
        // Restores beatable, which StateKnockOut turns off before an NPC moves on to StateStandup.
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetBeatable", rOwner.Id, rOwner.Id, true);
        CompAnimation rAnim = rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
        rAnim.OnAnimEnd -= OnAnimEnd;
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

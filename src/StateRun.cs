/*
 * Plays the run clip for any owner. For NPCs it also sends the AI to a random point in a fan
 * toward the player, turns the owner toward its travel direction each frame, and on arrival picks
 * the next state. OnExit stops the AI for NPCs. Players get only the animation.
 */
using System;
using UnityEngine;

/// <summary>
/// 跑动
/// </summary>
public class StateRun : StateBase
{
    static StateRun m_rInstance = null;
    public static StateRun Ref
    {
        get
        {
            if (m_rInstance == null) m_rInstance = new StateRun();
            return m_rInstance;
        }
    }

    public override void OnEnter(GObject rOwner)
    {
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", rOwner.Id, rOwner.Id, "Run");
        switch (rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                CompAI rAI = rOwner.GetComponent<CompAI>(CompType.CT_AI);
                // The fan's direction is the normalized vector from the NPC to the player.
                // stoppingDistance + 4 and + 3 are passed as the other two arguments.
                Singleton<MessageSystem>.Ref.SendMessage("CompAI.Move", rOwner.Id, rOwner.Id,
                rAI.RandInFanShape(rOwner.transform.position, (Singleton<PlayerData>.Ref.Player.transform.position - rOwner.transform.position).normalized, rAI.NavMeshAgent.stoppingDistance + 4, rAI.NavMeshAgent.stoppingDistance + 3));
                break;
        }
    }

    public override void OnUpdate(GObject rOwner)
    {
        switch (rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                CompAI rAI = rOwner.GetComponent<CompAI>(CompType.CT_AI);
                if (rAI.enabled == true)
                {
                    UnityEngine.Vector3 rDir = rAI.NavMeshAgent.velocity;
                    rDir.y = 0;
                    rDir.Normalize();
                    if (rDir != UnityEngine.Vector3.zero)
                    {
                        // Turn per frame is TurnSpeed × deltaTime. Within that step no turn is
                        // made; otherwise the owner rotates by angle × step degrees, e.g. 20 × 0.1
                        // = 2.
                        float fTurnSpeed = rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT).TurnSpeed * UnityEngine.Time.deltaTime;
                        float fAngleDiff = MathUtil.AngleAroundAxis(rOwner.transform.forward, rDir, UnityEngine.Vector3.up);
                        if (UnityEngine.Mathf.Abs(fAngleDiff) <= fTurnSpeed) fAngleDiff = 0;
                        rOwner.transform.rotation *= UnityEngine.Quaternion.Euler(UnityEngine.Vector3.up * fAngleDiff * fTurnSpeed);
                    }
                    if (UnityEngine.Vector3.Distance(rOwner.transform.position, rAI.NavMeshAgent.destination) <= rAI.NavMeshAgent.stoppingDistance)
                    {
                        // Random.Range(0, 100) yields 0–99, so 60 of 100 values (60%) go to
                        // StateStand and the rest request StateRun itself again.
                        if (UnityEngine.Random.Range(0, 100) < 60)
                        {
                            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, StateStand.Ref);
                        }
                        else
                        {
                            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", rOwner.Id, rOwner.Id, Ref);
                        }
                    }
                }
                break;
        }
    }

    public override void OnExit(GObject rOwner)
    {
        switch (rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                // Stops the agent for NPCs so a path in progress does not keep moving them in the
                // next state.
                Singleton<MessageSystem>.Ref.SendMessage("CompAI.Stop", rOwner.Id, rOwner.Id);
                break;
        }
    }

    public override void OnMsg(GObject rOwner)
    {
    }
}

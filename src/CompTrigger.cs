/*
 * Adds child trigger spheres to NPCs and items and turns their enter and exit events into
 * targeting and pickup messages. Awake gives an NPC a chase sphere and an assault sphere sized
 * from its CompRobot, and gives an item a pickup sphere. Each child's TriggerSender is set up with
 * this component's message names and the owner's id. The NPC handlers keep CompCombat's first
 * target and the FSM in step: chase range adds a target and starts a chase, leaving it removes
 * that target, and assault range while chasing starts an assault. The item handlers change the
 * item's speed and the local player's trigger item.
 */
using UnityEngine;

public class CompTrigger : CompBase
{
    /// <summary>
    /// Kept only for NPCs so NpcAssaultTriggerRadius can resize the assault sphere later. For other
    /// types it stays null, and that message is ignored.
    /// </summary>
    private SphereCollider              m_rAssaultCollider = null;

    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompTrigger.NpcChaseTriggerEnter", NpcChaseTriggerEnter);
        m_rOwner.AddMessageListener("CompTrigger.NpcChaseTriggerExit", NpcChaseTriggerExit);
        m_rOwner.AddMessageListener("CompTrigger.NpcAssaultTriggerEnter", NpcAssaultTriggerEnter);
        m_rOwner.AddMessageListener("CompTrigger.NpcAssaultTriggerExit", NpcAssaultTriggerExit);
        m_rOwner.AddMessageListener("CompTrigger.NpcAssaultTriggerRadius", NpcAssaultTriggerRadius);
        m_rOwner.AddMessageListener("CompTrigger.ItemTriggerEnter", ItemTriggerEnter);
        m_rOwner.AddMessageListener("CompTrigger.ItemTriggerExit", ItemTriggerExit);
    }

    protected override void Awake()
    {
        base.Awake();

        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_NPC:
                {
                    // The radii come from CompRobot's values, which are loaded in its own Awake;
                    // if that has not run yet they read as 0.
                    CompRobot rRobot = m_rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT);

                    GameObject rNpcChaseTriggerRef = new GameObject("NpcChaseTrigger");
                    rNpcChaseTriggerRef.transform.parent = transform;
                    rNpcChaseTriggerRef.transform.localPosition = Vector3.zero;
                    rNpcChaseTriggerRef.layer = LayerMask.NameToLayer("NpcTrigger");
                    SphereCollider rChaseCollider = rNpcChaseTriggerRef.AddComponent<SphereCollider>();
                    rChaseCollider.isTrigger = true;
                    rChaseCollider.radius = rRobot.ChaseRadius;
                    TriggerSender rChaseTriggerSender = rNpcChaseTriggerRef.AddComponent<TriggerSender>();
                    rChaseTriggerSender.m_strEnterMsg = "CompTrigger.NpcChaseTriggerEnter";
                    rChaseTriggerSender.m_strExitMsg = "CompTrigger.NpcChaseTriggerExit";
                    // Sender and receiver ids are both the owner's, matching the handlers
                    // registered in AddMessageListener.
                    rChaseTriggerSender.m_iSenderId = m_rOwner.Id;
                    rChaseTriggerSender.m_iReceiverId = m_rOwner.Id;

                    GameObject rNpcAssaultTriggerRef = new GameObject("NpcAssaultTrigger");
                    rNpcAssaultTriggerRef.transform.parent = transform;
                    rNpcAssaultTriggerRef.transform.localPosition = Vector3.zero;
                    rNpcAssaultTriggerRef.layer = LayerMask.NameToLayer("NpcTrigger");
                    m_rAssaultCollider = rNpcAssaultTriggerRef.AddComponent<SphereCollider>();
                    m_rAssaultCollider.isTrigger = true;
                    m_rAssaultCollider.radius = rRobot.AssaultRadius;
                    TriggerSender rAssaultTriggerSender = rNpcAssaultTriggerRef.AddComponent<TriggerSender>();
                    rAssaultTriggerSender.m_strEnterMsg = "CompTrigger.NpcAssaultTriggerEnter";
                    rAssaultTriggerSender.m_strExitMsg = "CompTrigger.NpcAssaultTriggerExit";
                    rAssaultTriggerSender.m_iSenderId = m_rOwner.Id;
                    rAssaultTriggerSender.m_iReceiverId = m_rOwner.Id;
                }
                break;
            case GObjectType.GOT_ITEM:
                {
                    GameObject rItemTriggerRef = new GameObject("ItemTrigger");
                    rItemTriggerRef.transform.parent = transform;
                    rItemTriggerRef.transform.localPosition = Vector3.zero;
                    rItemTriggerRef.layer = LayerMask.NameToLayer("ItemTrigger");
                    SphereCollider rCollider = rItemTriggerRef.AddComponent<SphereCollider>();
                    rCollider.isTrigger = true;
                    // Pickup range is a fixed 0.5 m for every item.
                    rCollider.radius = 0.5f;
                    TriggerSender rTriggerSender = rItemTriggerRef.AddComponent<TriggerSender>();
                    rTriggerSender.m_strEnterMsg = "CompTrigger.ItemTriggerEnter";
                    rTriggerSender.m_strExitMsg = "CompTrigger.ItemTriggerExit";
                    rTriggerSender.m_iSenderId = m_rOwner.Id;
                    rTriggerSender.m_iReceiverId = m_rOwner.Id;
                }
                break;
        }
    }

    public void NpcChaseTriggerEnter(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        // The payload is the other collider. Its GameObject's instance id is looked up as a
        // GObject id, and colliders of objects not found there are ignored.
        GObject rTarget = Singleton<GObjectSystem>.Ref.GetGObjectById(((Collider)rObject).gameObject.GetInstanceID());
        if (rTarget == null)
        {
            return;
        }

        // 檢查目標
        if (rTarget.GetComponent<CompFSM>(CompType.CT_FSM).CurState == StateDestroy.Ref)
        {
            return;
        }

        // 重複偵測
        CompCombat rCombat = m_rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
        // A target that is already first in the list is not added again, so repeated enter events
        // change nothing.
        if (rCombat.TargetList[0] == rTarget)
        {
            return;
        }

        // 檢查狀態
        CompFSM rFSM = m_rOwner.GetComponent<CompFSM>(CompType.CT_FSM);
        if (rFSM.CurState == StateDestroy.Ref)
        {
            return;
        }

        // The target is added in any state but destroyed, yet only a standing or running NPC
        // switches to chase; in other states it keeps its state.
        Singleton<MessageSystem>.Ref.SendMessage("CompCombat.AddTarget", m_rOwner.Id, m_rOwner.Id, rTarget);
        if (rFSM.CurState == StateStand.Ref || rFSM.CurState == StateRun.Ref)
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateChase.Ref);
        }
    }

    public void NpcChaseTriggerExit(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        GObject rTarget = Singleton<GObjectSystem>.Ref.GetGObjectById(((Collider)rObject).gameObject.GetInstanceID());
        if (rTarget == null)
        {
            return;
        }

        // 檢查目標(在追擊目標才有效)
        CompCombat rCombat = m_rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
        // Only the current first target counts; others leaving the sphere stay in the list.
        if (rCombat.TargetList[0] != rTarget)
        {
            return;
        }

        Singleton<MessageSystem>.Ref.SendMessage("CompCombat.RemoveTarget", m_rOwner.Id, m_rOwner.Id, rTarget);
        CompFSM rFSM = m_rOwner.GetComponent<CompFSM>(CompType.CT_FSM);
        // Only a chasing NPC falls back to running; in any other state the state is left as it is.
        if (rFSM.CurState == StateChase.Ref)
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateRun.Ref);
        }
    }

    public void NpcAssaultTriggerEnter(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        GObject rTarget = Singleton<GObjectSystem>.Ref.GetGObjectById(((Collider)rObject).gameObject.GetInstanceID());
        if (rTarget == null)
        {
            return;
        }

        // 檢查目標
        if (rTarget.GetComponent<CompFSM>(CompType.CT_FSM).CurState == StateDestroy.Ref)
        {
            return;
        }

        // 檢查目標(只處理當前targetList[0])
        CompCombat rCombat = m_rOwner.GetComponent<CompCombat>(CompType.CT_COMBAT);
        // Assault starts only for the first target and only from chase, so the NPC must already be
        // chasing that target.
        if (rCombat.TargetList[0] != rTarget)
        {
            return;
        }

        // 檢查狀態
        CompFSM rFSM = m_rOwner.GetComponent<CompFSM>(CompType.CT_FSM);
        if (rFSM.CurState == StateChase.Ref)
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateAssault.Ref);
        }
    }
    
    public void NpcAssaultTriggerExit(object rObject)
    {
    }
	
    public void NpcAssaultTriggerRadius(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        if (m_rAssaultCollider == null)
        {
            return;
        }

        // The payload must be a boxed float.
        m_rAssaultCollider.radius = (float)rObject;
    }

    public void ItemTriggerEnter(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        // Any collider entering the item's sphere sets the item speed to 4. It also sends this
        // item as the trigger item to the local player's controller, addressed by the local
        // player's id.
        Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetSpeed", m_rOwner.Id, m_rOwner.Id, 4.0f);
        Singleton<MessageSystem>.Ref.SendMessage("CompController.SetTriggerItem", m_rOwner.Id, Singleton<PlayerData>.Ref.Player.Id, m_rOwner);
    }

    public void ItemTriggerExit(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetSpeed", m_rOwner.Id, m_rOwner.Id, 1.0f);
        // Any exit resets the speed to 1 and clears the local player's trigger item.
        Singleton<MessageSystem>.Ref.SendMessage("CompController.SetTriggerItem", m_rOwner.Id, Singleton<PlayerData>.Ref.Player.Id, null);
    }
}

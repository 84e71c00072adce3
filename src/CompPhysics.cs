/*
 * Sets up collision layers and hit triggers for its owner. Player and NPC limbs get TriggerSenders
 * that route contacts back to this component as CompPhysics.Hit. Enabled switches on or off the
 * limb collider named by the animation's current CollParts, or fires a projectile for the mouth.
 * Hit filters each contact and sends CompCombat.Assaulted, and the one-shot list lets a target be
 * struck only once until Clear empties it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompPhysics : CompBase
{
    private CompAnimation m_rCompAnim;
    private Dictionary<string, GameObject> m_rPartsDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Targets already struck since the last Clear.
    /// </summary>
    private List<GObject> m_rOneShotList = new List<GObject>();

    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompPhysics.Clear", Clear);
        m_rOwner.AddMessageListener("CompPhysics.Enabled", Enabled);
        m_rOwner.AddMessageListener("CompPhysics.Hit", Hit);
    }

    protected override void Awake()
    {
        base.Awake();

        if (rigidbody != null)
        {
            rigidbody.freezeRotation = true;
        }
        // On clients that don't own the object, physics stops driving the body; CompNetwork
        // positions it instead.
        if (!m_rOwner.PhotonView.isMine && rigidbody != null)
        {
            rigidbody.isKinematic = true;
        }
    }

    private void Start()
    {
        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_NPC:
                m_rCompAnim = m_rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
                gameObject.layer = m_rOwner.Type == GObjectType.GOT_PLAYER ? LayerMask.NameToLayer("PlayerBody") : LayerMask.NameToLayer("NpcBody");
                // Part transforms come from bone names in the robot table, looked up by the
                // owner's table id.
                m_rPartsDic.Add("RHand", FuncUtil.GetTransformByName(gameObject, Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_strRHand).gameObject);
                m_rPartsDic.Add("LHand", FuncUtil.GetTransformByName(gameObject, Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_strLHand).gameObject);
                m_rPartsDic.Add("RFoot", FuncUtil.GetTransformByName(gameObject, Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_strRFoot).gameObject);
                m_rPartsDic.Add("LFoot", FuncUtil.GetTransformByName(gameObject, Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_strLFoot).gameObject);
                m_rPartsDic.Add("Head", FuncUtil.GetTransformByName(gameObject, Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_strHead).gameObject);
                m_rPartsDic.Add("Mouth", FuncUtil.GetTransformByName(gameObject, Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_strMouth).gameObject);
                foreach (KeyValuePair<string, GameObject> rParts in m_rPartsDic)
                {
                    if (rParts.Value == null)
                    {
                        continue;
                    }
                    // The mouth gets no trigger; Enabled spawns a projectile from its position
                    // instead.
                    if (rParts.Key == "Mouth")
                    {
                        continue;
                    }
                    rParts.Value.layer = m_rOwner.Type == GObjectType.GOT_PLAYER ? LayerMask.NameToLayer("PlayerParts") : LayerMask.NameToLayer("NpcParts");
                    TriggerSender rTriggerSender = rParts.Value.AddComponent<TriggerSender>();
                    rTriggerSender.m_strEnterMsg = "CompPhysics.Hit";
                    rTriggerSender.m_iSenderId = m_rOwner.Id;
                    rTriggerSender.m_iReceiverId = m_rOwner.Id;
                }
                break;

            case GObjectType.GOT_OTHERPLAYER:
                gameObject.layer = m_rOwner.Faction == FactionType.FT_FRIENDLY ? LayerMask.NameToLayer("FriendlyOtherPlayerBody") : LayerMask.NameToLayer("HostileOtherPlayerBody");
                break;
        }
    }

    public void Clear(object rObject)
    {
        m_rOneShotList.Clear();
    }

    public void Enabled(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        bool bEnabled = (bool)rObject;

        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_NPC:
                // The animation's CollParts picks which part is active. Keys with no entry in the
                // dictionary do nothing.
                if (m_rPartsDic.ContainsKey(m_rCompAnim.CollParts))
                {
                    if (m_rCompAnim.CollParts != "Mouth")
                    {
                        m_rPartsDic[m_rCompAnim.CollParts].collider.enabled = bEnabled;
                    }
                    else if (bEnabled)
                    {
                        object[] rInstanceData = new object[2];
                        rInstanceData[0] = GObjectType.GOT_AMMO;
                        rInstanceData[1] = -1;
                        int iAmmoTid = Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_iAmmoTid;
                        GameObject rInstance = PhotonNetwork.Instantiate("Objects/Ammo/" + Singleton<TableSystem>.Ref.AmmoTable[iAmmoTid].m_strName, m_rPartsDic[m_rCompAnim.CollParts].transform.position, transform.rotation, 0, rInstanceData);
                        rInstance.layer = m_rOwner.Type == GObjectType.GOT_PLAYER ? LayerMask.NameToLayer("PlayerParts") : LayerMask.NameToLayer("NpcParts");
                        rInstance.GetComponent<CompAmmo>().OwnerId = m_rOwner.Id;
                        TriggerSender rTriggerSender = rInstance.GetComponent<TriggerSender>();
                        rTriggerSender.m_strEnterMsg = "CompPhysics.Hit";
                        rTriggerSender.m_iSenderId = rInstance.GetInstanceID();
                        rTriggerSender.m_iReceiverId = rInstance.GetInstanceID();
                    }
                }
                break;

            case GObjectType.GOT_ITEM:
				if (collider != null)
				{
					collider.enabled = bEnabled;
				}
				break;
        }
    }

    public void Hit(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        Collider rCollider = (Collider)rObject;

        // The target is found by the instance id of the collider's GameObject. Contacts with
        // anything that isn't a registered object, or that can't be beaten, are dropped.
        GObject rGObject = Singleton<GObjectSystem>.Ref.GetGObjectById(rCollider.gameObject.GetInstanceID());

        if (rGObject == null)
        {
            return;
        }

        CompRobot rCompRobot = rGObject.GetComponent<CompRobot>(CompType.CT_ROBOT);
        if (rCompRobot != null && rCompRobot.Beatable == false)
        {
            return;
        }

        if (m_rOneShotList.Contains(rGObject))
        {
            return;
        }

        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_NPC:
                // Only the first target since Clear turns the attacker toward it, by the signed
                // angle about the up axis between its forward and the direction to the collider.
                // Later targets in the same swing leave the facing alone.
                if (m_rOneShotList.Count <= 0)
                {
                    float fDegree = MathUtil.AngleAroundAxis(transform.forward, (rCollider.transform.position - transform.position).normalized, Vector3.up);
                    transform.rotation *= Quaternion.Euler(Vector3.up * fDegree);
                }
                // Hit stop: the animation halts for 0.06 s.
                Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", m_rOwner.Id, m_rOwner.Id, ActionSpeed.Create(0.0f, 0.06f));
                // The impact point is the spot on the target's bounds closest to the active part,
                // or closest to the body if no part is active.
                Singleton<MessageSystem>.Ref.SendMessage("CompCombat.Assaulted", m_rOwner.Id, rGObject.Id, new object[] { m_rOwner, rCollider.ClosestPointOnBounds(m_rPartsDic.ContainsKey(m_rCompAnim.CollParts) ? m_rPartsDic[m_rCompAnim.CollParts].transform.position : transform.position) });
                break;

            case GObjectType.GOT_AMMO:
                Singleton<MessageSystem>.Ref.SendMessage("CompCombat.Assaulted", m_rOwner.Id, rGObject.Id, new object[] { m_rOwner, rCollider.ClosestPointOnBounds(transform.position) });
                // A projectile is removed after its first valid hit.
                Singleton<GObjectSystem>.Ref.RemoveGObject(m_rOwner);
                break;
        }

        // Recording the target here is what makes the one-shot check above reject repeat contacts
        // until Clear.
        m_rOneShotList.Add(rGObject);
    }
}

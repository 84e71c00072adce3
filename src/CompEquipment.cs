/*
 * Manages what a robot holds and what its pickups do, with the master client deciding who gets
 * each item. A pickup request goes to the master through Equip or RequestEquip. The master checks
 * that the item has no owner, claims it, and broadcasts the buffered Equip RPC. Each client then
 * either consumes the item through Eat or attaches it to the hand node. Unequip follows the same
 * request and broadcast path in reverse. Eat starts timed buff coroutines that raise robot stats,
 * attach an effect under the waist node, and restore the robot table values once
 * ITEM_EFFECT_DURATION_TIME has passed.
 */
using UnityEngine;
using System.Collections;

public class CompEquipment : CompBase
{
    /// <summary>
    /// Seconds each buff coroutine waits before it restores the stat to the robot table value.
    /// </summary>
    public const float ITEM_EFFECT_DURATION_TIME = 30.0f;

    // data
    GObject m_rItem;

    // etc
    Transform m_rEquipNode;
    /// <summary>
    /// The hand node is the parent of equipped items. The waist node is the parent of the buff
    /// effect objects, and the coroutines also search under it to find an effect that is already
    /// there.
    /// </summary>
    Transform m_rWaistNode;

    // propertys
    public GObject Item
    {
        // This is the held PHYSICAL or LAUNCH item, or null when nothing is held. Consumables are
        // never stored here, because Equip eats them at once.
        get { return m_rItem; }
    }

    // messages
    protected override void AddMessageListener()
    {
        // Both messages lead to the network request path below, not straight to the local attach
        // or detach.
        m_rOwner.AddMessageListener("CompEquipment.Equip", new GObject.Callback(Equip));
        m_rOwner.AddMessageListener("CompEquipment.Unequip", new GObject.Callback(Unequip));
    }

    // methods
    protected override void Awake()
    {
        base.Awake();

        // The nodes are looked up by name once, so Equip and the buff coroutines can reuse them.
        m_rEquipNode = FuncUtil.GetTransformByName(gameObject, "ATTACH_HAND_PARTS_01");
        m_rWaistNode = FuncUtil.GetTransformByName(gameObject, "Waist");
    }

    void OnDestroy()
    {
        if (m_rItem == null)
        {
            return;
        }

        // The item sits under the hand node, which is inside this object's hierarchy. It is moved
        // out first so that destroying the robot does not destroy the item along with it.
        m_rItem.transform.parent = transform.parent;

        // Only the master removes the item, so the removal happens once and not on every client.
        if (PhotonNetwork.isMasterClient == true)
        {
            Singleton<GObjectSystem>.Ref.RemoveGObject(m_rItem);
        }
    }

    /// <summary>
    /// This is the entry point for the "CompEquipment.Equip" message. The master handles the claim
    /// directly, and any other client forwards it to the master as RequestEquip.
    /// </summary>
    public void Equip(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        GObject rItem = (GObject)rObject;

        CompItem rCompItem = rItem.GetComponent<CompItem>(CompType.CT_ITEM);
        if (rCompItem == null)
        {
            return;
        }

        // The master acts as the single referee, so two robots cannot both claim the same item.
        if (PhotonNetwork.isMasterClient == true)
        {
            // int.MaxValue marks an item that has no owner. Unequip writes that value back, so an
            // item that is already owned is ignored here.
            if (rCompItem.OwnerId != int.MaxValue)
            {
                return;
            }

            Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetOwnerId", m_rOwner.Id, rItem.Id, m_rOwner.Id);

            // The ownership is set before the broadcast. A second request that arrives later then
            // fails the check above. AllBuffered also replays the Equip to clients that join
            // later.
            m_rOwner.PhotonView.RPC("Equip", PhotonTargets.AllBuffered, rItem.ViewId);
        }
        else
        {
            // A non-master cannot change ownership, so it sends the item's view id to the master
            // and waits for the broadcast.
            m_rOwner.PhotonView.RPC("RequestEquip", PhotonTargets.MasterClient, rItem.ViewId);
        }
    }

    [RPC]
    void RequestEquip(int iItemViewId, PhotonMessageInfo rMessageInfo)
    {
        // This runs on the master for a non-master's request and repeats the checks from Equip.
        // The item may have been removed or claimed between the request and its arrival.
        GObject rItem = Singleton<GObjectSystem>.Ref.GetGObjectByViewId(iItemViewId);
        if (rItem == null)
        {
            return;
        }

        CompItem rCompItem = rItem.GetComponent<CompItem>(CompType.CT_ITEM);
        if (rCompItem == null)
        {
            return;
        }

        if (rCompItem.OwnerId != int.MaxValue)
        {
            return;
        }

        Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetOwnerId", m_rOwner.Id, rItem.Id, m_rOwner.Id);

        m_rOwner.PhotonView.RPC("Equip", PhotonTargets.AllBuffered, iItemViewId);
    }

    [RPC]
    void Equip(int iItemViewId, PhotonMessageInfo rMessageInfo)
    {
        // This runs on every client, and on buffered replay as well. It performs the local effect
        // of an approved equip.
        GObject rItem = Singleton<GObjectSystem>.Ref.GetGObjectByViewId(iItemViewId);
        if (rItem == null)
        {
            return;
        }

        CompItem rCompItem = rItem.GetComponent<CompItem>(CompType.CT_ITEM);
        if (rCompItem == null)
        {
            return;
        }

        switch (rCompItem.Type)
        {
            // A consumable is applied at once and never held. The master then removes the item
            // object for everyone.
            case CompItem.ItemType.CONSUME:
                {
                    Eat(rItem);

                    Singleton<SoundSystem>.Ref.PlaySFX(6, transform.position);

                    if (PhotonNetwork.isMasterClient == true)
                    {
                        Singleton<GObjectSystem>.Ref.RemoveGObject(rItem);
                    }
                }
                break;
            case CompItem.ItemType.PHYSICAL:
            case CompItem.ItemType.LAUNCH:
                {
                    // This sets the owner again on every client. The earlier SetOwnerId ran only
                    // on the master's side, so other clients would otherwise lack it. The item is
                    // then disabled while it is held.
                    Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetOwnerId", m_rOwner.Id, rItem.Id, m_rOwner.Id);
                    Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetEnabled", m_rOwner.Id, rItem.Id, false);

                    // An NPC's assault, trigger and AI radii follow the held item's AssaultRadius.
                    // Unequip restores them from the robot table.
                    if (m_rOwner.Type == GObjectType.GOT_NPC)
                    {
                        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetAssaultRadius", m_rOwner.Id, m_rOwner.Id, rCompItem.AssaultRadius);
                        Singleton<MessageSystem>.Ref.SendMessage("CompTrigger.NpcAssaultTriggerRadius", m_rOwner.Id, m_rOwner.Id, rCompItem.AssaultRadius);
                        Singleton<MessageSystem>.Ref.SendMessage("CompAI.Radius", m_rOwner.Id, m_rOwner.Id, rCompItem.AssaultRadius);
                    }

                    Singleton<SoundSystem>.Ref.PlaySFX(5, transform.position);

                    // The item is snapped onto the hand node with a zero local offset and
                    // rotation, so it follows the hand from then on.
                    rItem.transform.parent = m_rEquipNode;
                    rItem.transform.localPosition = Vector3.zero;
                    rItem.transform.localRotation = Quaternion.identity;

                    m_rItem = rItem;
                }
                break;
        }
    }

    /// <summary>
    /// This mirrors Equip. Nothing is sent when no item is held, or when the held item lacks a
    /// CompItem.
    /// </summary>
    public void Unequip(object rObject)
    {
        if (m_rItem == null)
        {
            return;
        }

        CompItem rCompItem = m_rItem.GetComponent<CompItem>(CompType.CT_ITEM);
        if (rCompItem == null)
        {
            return;
        }

        if (PhotonNetwork.isMasterClient == true)
        {
            m_rOwner.PhotonView.RPC("Unequip", PhotonTargets.AllBuffered);
        }
        else
        {
            m_rOwner.PhotonView.RPC("RequestUnequip", PhotonTargets.MasterClient);
        }
    }

    /// <summary>
    /// This runs on the master for a non-master's request. It checks again that an item is still
    /// held before it broadcasts the Unequip.
    /// </summary>
    [RPC]
    void RequestUnequip(PhotonMessageInfo rMessageInfo)
    {
        if (m_rItem == null)
        {
            return;
        }

        CompItem rCompItem = m_rItem.GetComponent<CompItem>(CompType.CT_ITEM);
        if (rCompItem == null)
        {
            return;
        }

        m_rOwner.PhotonView.RPC("Unequip", PhotonTargets.AllBuffered);
    }

    /// <summary>
    /// This runs on every client. It returns the item to the unowned, enabled state and places it
    /// in the game scene at its current world position.
    /// </summary>
    [RPC]
    void Unequip(PhotonMessageInfo rMessageInfo)
    {
        if (m_rItem == null)
        {
            return;
        }

        CompItem rCompItem = m_rItem.GetComponent<CompItem>(CompType.CT_ITEM);
        if (rCompItem == null)
        {
            return;
        }

        // Writing int.MaxValue back marks the item as free, so Equip accepts it again.
        Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetOwnerId", m_rOwner.Id, m_rItem.Id, int.MaxValue);
        Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetEnabled", m_rOwner.Id, m_rItem.Id, true);

        if (m_rOwner.Type == GObjectType.GOT_NPC)
        {
            // The NPC radii return to the robot's own table value, which undoes the item-based
            // radius that Equip set.
            RobotRecord rRecord = Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId];
            Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetAssaultRadius", m_rOwner.Id, m_rOwner.Id, rRecord.m_fAssaultRadius);
            Singleton<MessageSystem>.Ref.SendMessage("CompTrigger.NpcAssaultTriggerRadius", m_rOwner.Id, m_rOwner.Id, rRecord.m_fAssaultRadius);
            Singleton<MessageSystem>.Ref.SendMessage("CompAI.Radius", m_rOwner.Id, m_rOwner.Id, rRecord.m_fAssaultRadius);
        }

        // Assigning transform.parent keeps the item's world position, so it stays where the hand
        // was. Only the rotation is reset.
        m_rItem.transform.parent = Singleton<PlayerData>.Ref.Game.transform;
        m_rItem.transform.localRotation = Quaternion.identity;

        // Only the master starts the throw, so it runs once for everyone.
        if (PhotonNetwork.isMasterClient == true)
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompItem.Throw", m_rOwner.Id, m_rItem.Id);
        }

        // The item is cleared last because every step above still reads m_rItem.
        m_rItem = null;
    }

    /// <summary>
    /// The item's TableId selects the effect. Ids that have no case do nothing. Only the player's
    /// own robot shows notices.
    /// </summary>
    public void Eat(GObject rItem)
    {
        switch (rItem.TableId)
        {
            case 10:
                {
                    // The running coroutine is stopped first, so eating again restarts the full
                    // duration. The stopped coroutine never reaches its restore step, and the new
                    // one rereads the table value, so boosts do not stack.
                    StopCoroutine("SpeedUp");
                    StartCoroutine("SpeedUp");

                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        Singleton<PlayerData>.Ref.Game.DisplayNotice("Speed Up");
                    }
                }
                break;
            case 11:
                {
                    // CompHealth subtracts the damage value, so a negative amount heals. The
                    // result is clamped to max HP, so a robot at 950 of 1000 ends at 1000 and not
                    // 1150.
                    Singleton<MessageSystem>.Ref.SendMessage("CompHealth.Damage", m_rOwner.Id, m_rOwner.Id, -200.0f);

                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        Singleton<PlayerData>.Ref.Game.DisplayNotice("Gauge +200");
                    }
                }
                break;
            case 12:
                {
                    Singleton<MessageSystem>.Ref.SendMessage("CompHealth.Damage", m_rOwner.Id, m_rOwner.Id, -300.0f);

                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        Singleton<PlayerData>.Ref.Game.DisplayNotice("Gauge +300");
                    }
                }
                break;
            case 13:
                {
                    Singleton<MessageSystem>.Ref.SendMessage("CompHealth.Damage", m_rOwner.Id, m_rOwner.Id, -400.0f);

                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        Singleton<PlayerData>.Ref.Game.DisplayNotice("Gauge +400");
                    }
                }
                break;
            case 14:
                {
                    StopCoroutine("PowerUp");
                    StartCoroutine("PowerUp");

                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        Singleton<PlayerData>.Ref.Game.DisplayNotice("Power Up");
                    }
                }
                break;
            case 15:
                {
                    StopCoroutine("PowerUp");
                    StartCoroutine("PowerUp");

                    StopCoroutine("ArmorUp");
                    StartCoroutine("ArmorUp");

                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        Singleton<PlayerData>.Ref.Game.DisplayNotice("Power&Armor Up");
                    }
                }
                break;
            case 16:
                {
                    StopCoroutine("ArmorUp");
                    StartCoroutine("ArmorUp");

                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        Singleton<PlayerData>.Ref.Game.DisplayNotice("Armor Up");
                    }
                }
                break;
            case 17:
                {
                    // The quantity is added to the saved "SILVER" game variable, which is stored
                    // as a string. With 50 stored and a quantity of 3, the new value is "53". Only
                    // the player's own robot adds it and saves.
                    int iQuantity = rItem.GetComponent<CompItem>(CompType.CT_ITEM).Quantity;

                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        Singleton<GameData>.Ref.GetGVar("SILVER").Val =  (Singleton<GameData>.Ref.GetGVar("SILVER").IVal + iQuantity).ToString();
                        Singleton<GameData>.Ref.Save();
                        Singleton<PlayerData>.Ref.Game.DisplayNotice("Spanner x" + iQuantity);
                    }

					// In these versus types the on-screen counter shows the current saved total.
					if(Singleton<PlayerData>.Ref.VersusType==VersusType.VT_BASIC||
					   Singleton<PlayerData>.Ref.VersusType==VersusType.VT_COLISEUM_FFA)
					   Singleton<PlayerData>.Ref.Game.DisplaySpanner(Singleton<GameData>.Ref.GetGVar("SILVER").IVal);
                }
                break;
        }
    }

    /// <summary>
    /// The boost doubles the table power rather than the current power. With a table power of 10,
    /// power becomes 20 for the duration and then returns to 10.
    /// </summary>
    public IEnumerator PowerUp()
    {
        float fPower = Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_fPower;
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetPower", m_rOwner.Id, m_rOwner.Id, fPower * 2.0f);
        
        // An effect object named "F04" that is already on the waist is reused, not duplicated.
        Transform rPower = FuncUtil.GetTransformByName(m_rWaistNode.gameObject, "F04");
        if (rPower == null)
        {
            // Instantiate gives the copy a "(Clone)" suffix. Renaming it lets the lookup above
            // find it on the next pickup.
            GameObject rFx = (GameObject)Instantiate(Resources.Load("Objects/Fx/F04"));
            rFx.name = "F04";
            rFx.transform.parent = m_rWaistNode;
            rFx.transform.localPosition = Vector3.zero;
            rFx.transform.localRotation = Quaternion.identity;
        }
        else
        {
            // This asks the existing effect to resume. CompFx restarts its lifetime timer on that
            // message.
            Singleton<MessageSystem>.Ref.SendMessage("CompFx.Resume", m_rOwner.Id, rPower.gameObject.GetInstanceID());
        }

        // If Eat restarts this coroutine during the wait, this instance stops here and skips the
        // restore. The new instance restores the value when its own wait ends.
        yield return new WaitForSeconds(ITEM_EFFECT_DURATION_TIME);

        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetPower", m_rOwner.Id, m_rOwner.Id, fPower);
    }

    /// <summary>
    /// This works the same way as PowerUp, with armor and the "F05" effect.
    /// </summary>
    public IEnumerator ArmorUp()
    {
        float fArmor = Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_fArmor;
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetArmor", m_rOwner.Id, m_rOwner.Id, fArmor * 2.0f);
        
        Transform rArmor = FuncUtil.GetTransformByName(m_rWaistNode.gameObject, "F05");
        if (rArmor == null)
        {
            GameObject rFx = (GameObject)Instantiate(Resources.Load("Objects/Fx/F05"));
            rFx.name = "F05";
            rFx.transform.parent = m_rWaistNode;
            rFx.transform.localPosition = Vector3.zero;
            rFx.transform.localRotation = Quaternion.identity;
        }
        else
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompFx.Resume", m_rOwner.Id, rArmor.gameObject.GetInstanceID());
        }

        yield return new WaitForSeconds(ITEM_EFFECT_DURATION_TIME);

        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetArmor", m_rOwner.Id, m_rOwner.Id, fArmor);
    }

    /// <summary>
    /// This changes two values, the animation speed and the table move speed, each by a fixed
    /// factor. After the wait it restores CompAnimation.ANIM_SPEED and the table move speed, and it
    /// uses the "F06" effect.
    /// </summary>
    public IEnumerator SpeedUp()
    {
        float fMoveSpeed = Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_fMoveSpeed;
        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.SetSpeed", m_rOwner.Id, m_rOwner.Id, 1.1666666f);
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetMoveSpeed", m_rOwner.Id, m_rOwner.Id, fMoveSpeed * 1.3333334f);

        Transform rSpeed = FuncUtil.GetTransformByName(m_rWaistNode.gameObject, "F06");
        if (rSpeed == null)
        {
            GameObject rFx = (GameObject)Instantiate(Resources.Load("Objects/Fx/F06"));
            rFx.name = "F06";
            rFx.transform.parent = m_rWaistNode;
            rFx.transform.localPosition = Vector3.zero;
            rFx.transform.localRotation = Quaternion.identity;
        }
        else
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompFx.Resume", m_rOwner.Id, rSpeed.gameObject.GetInstanceID());
        }

        yield return new WaitForSeconds(ITEM_EFFECT_DURATION_TIME);

        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.SetSpeed", m_rOwner.Id, m_rOwner.Id, CompAnimation.ANIM_SPEED);
        Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetMoveSpeed", m_rOwner.Id, m_rOwner.Id, fMoveSpeed);
    }
}

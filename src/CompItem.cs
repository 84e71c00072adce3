/*
 * Gives a world item its table-driven stats in Awake and then drives it through messages from its
 * owner object. On the master client, Update spins the item, settles it after a throw once a
 * downward linecast finds ground, and removes it when its life timer runs out. Other clients
 * disable this component in Start and let CompNetwork move the transform instead. SetEnabled
 * switches between lying in the world as a pickup and being held, where a physical item becomes a
 * hit trigger for its holder. Launch spends a round, spawns a networked projectile and sends the
 * new count to other clients.
 */
using UnityEngine;

public class CompItem : CompBase 
{
	/// <summary>
	/// Seconds an item stays in the world; SetEnabled(true) resets the timer to this value, so
	/// every drop starts a full countdown.
	/// </summary>
	public const float ITEM_LIFE_TIME = 15.0f;
    public enum ItemType
    {
        CONSUME = 0,
        PHYSICAL = 1,
        LAUNCH = 2,
    }

    private CompNetwork m_rCompNetwork;
	private Transform m_rItemTrigger;
    private Transform m_rSpawnPoint;
    private Swoosh m_rSwoosh;

    private char m_chComboKey;
    private float m_fGroundOffset;
    private ItemType m_eType;
    private float m_fPower;
    private float m_fAssaultRadius;
    private float m_fReloadTime;
    private float m_fLifeTime = ITEM_LIFE_TIME;
    /// <summary>
    /// Stays -1 until Awake copies it from the table; Launch returns early unless the ammo table
    /// contains this id.
    /// </summary>
    private int m_iAmmoTid = -1;
    /// <summary>
    /// Rounds left. Launch decrements it on the instance that runs it and pushes the result to the
    /// other clients through the SetAmmoCount RPC.
    /// </summary>
    private int m_iAmmoCount;
    private int m_iSoundTid = -1;
    private int m_iQuantity = 1;

    /// <summary>
    /// True while resting. Throw clears it and Update sets it again once the item lands.
    /// </summary>
    private bool m_bGround = true;

    /// <summary>
    /// Update turns the item by m_fSpeed × 100 degrees per second about Y, so the default 1.0 gives
    /// 100°/s.
    /// </summary>
    private float m_fSpeed = 1.0f;
    /// <summary>
    /// int.MaxValue means no equipper; Start sends the equip message only if SetEquipId changed
    /// this before Start ran.
    /// </summary>
    private int m_iEquipId = int.MaxValue;
	/// <summary>
	/// int.MaxValue means no holder. SetEnabled and Launch look the holder up by this id, and
	/// OnMasterClientSwitched only takes over items still at this value.
	/// </summary>
	private int m_iOwnerId = int.MaxValue;
    private int m_iLayerMask = -1;

    public int OwnerId
	{
		get { return m_iOwnerId; }
	}

    public char ComboKey
    {
        get { return m_chComboKey; }
    }

    public ItemType Type
    {
        get { return m_eType; }
    }

    public float Power
    {
        get { return m_fPower; }
    }

    public float AssaultRadius
    {
        get { return m_fAssaultRadius; }
    }

    public int SoundTid
    {
        get { return m_iSoundTid; }
    }

    public int Quantity
    {
        get { return m_iQuantity; }
    }

    /// <summary>
    /// Each message name routes to the public handler of the same name, which receives the payload
    /// as a boxed object.
    /// </summary>
    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompItem.SetSpeed", SetSpeed);
        m_rOwner.AddMessageListener("CompItem.SetEquipId", SetEquipId);
        m_rOwner.AddMessageListener("CompItem.SetOwnerId", SetOwnerId);
		m_rOwner.AddMessageListener("CompItem.SetEnabled", SetEnabled);
        m_rOwner.AddMessageListener("CompItem.SetQuantity", SetQuantity);
        m_rOwner.AddMessageListener("CompItem.Throw", Throw);
        m_rOwner.AddMessageListener("CompItem.Swoosh", Swoosh);
        m_rOwner.AddMessageListener("CompItem.Launch", Launch);
     }

    protected override void Awake()
    {
        base.Awake();

        ItemRecord rItemRecord = Singleton<TableSystem>.Ref.ItemTable[m_rOwner.TableId];
        m_chComboKey = rItemRecord.m_chComboKey;
        m_fGroundOffset = rItemRecord.m_fGroundOffset;
        m_eType = rItemRecord.m_eType;
        m_fPower = rItemRecord.m_fPower;
        m_fAssaultRadius = rItemRecord.m_fAssaultRadius;
        m_fReloadTime = rItemRecord.m_fReloadTime;
        m_iAmmoTid = rItemRecord.m_iAmmoTid;
        m_iAmmoCount = rItemRecord.m_iAmmoCount;
        m_iSoundTid = rItemRecord.m_iSoundTid;
        // Table id 17 starts with a quantity of 10 and every other item with 1; SetQuantity can
        // overwrite either value.
        m_iQuantity = m_rOwner.TableId == 17 ? 10 : 1;
    }

    private void Start()
	{
        // Only the master client simulates spin, landing and lifetime. The rest of Start still
        // runs on other clients, so their references are set up for SetEnabled.
        if (!PhotonNetwork.isMasterClient)
		{
			enabled = false;
		}
		m_rCompNetwork = m_rOwner.GetComponent<CompNetwork>(CompType.CT_NETWORK);
        m_rItemTrigger = FuncUtil.GetTransformByName(gameObject, "ItemTrigger");
        m_rSpawnPoint = FuncUtil.GetTransformByName(gameObject, "SpawnPoint");
        m_rSwoosh = m_rOwner.GetComponent<Swoosh>();

        // Shifting the layer index gives the bit mask Linecast expects; layer 8 would give 256.
        m_iLayerMask = 1 << LayerMask.NameToLayer("Ground");

        if (m_iEquipId != int.MaxValue)
		{
			Singleton<MessageSystem>.Ref.SendMessage("CompEquipment.Equip", m_rOwner.Id, m_iEquipId, m_rOwner);
		}
	}

    private void Update()
	{
		// rotation simulation
        transform.Rotate(0.0f, m_fSpeed * 100.0f * Time.deltaTime, 0.0f);

        // thrown physics
		if (!m_bGround)
		{
			Vector3 rVelocity = rigidbody.velocity;
			// Landing is tested only while falling, so the upward 2.5 velocity that Throw sets
			// cannot end the throw on the first frame; the line runs m_fGroundOffset straight down
			// from the pivot.
			if (rVelocity.y < 0.0f &&
				Physics.Linecast(transform.position, transform.position - (Vector3.up * m_fGroundOffset), m_iLayerMask))
			{
				m_bGround = true;
				// Going kinematic without gravity freezes the item in place so it rests and keeps
				// spinning without drifting.
				rigidbody.isKinematic = true;
				rigidbody.useGravity = false;
			}
		}

        // life timer
		if ((m_fLifeTime -= Time.deltaTime) <= 0.0f)
		{
			Singleton<GObjectSystem>.Ref.RemoveGObject(m_rOwner);
		}
	}

    /// <summary>
    /// The master applies the speed directly, and other clients forward it by RPC to the master,
    /// whose Update is the only one that uses it. The payload has to be a boxed float, because
    /// unboxing a boxed int as float throws.
    /// </summary>
    public void SetSpeed(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        float fSpeed = (float)rObject;

        if (PhotonNetwork.isMasterClient)
        {
            m_fSpeed = fSpeed;
        }
        else
        {
            m_rOwner.PhotonView.RPC("SetSpeed", PhotonTargets.MasterClient, fSpeed);
        }
    }

    [RPC]
    private void SetSpeed(float fSpeed, PhotonMessageInfo rMessageInfo)
    {
        m_fSpeed = fSpeed;
    }

    /// <summary>
    /// Must arrive before Start to have any effect, because only Start reads m_iEquipId.
    /// </summary>
    public void SetEquipId(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_iEquipId = (int)rObject;
    }

    public void SetOwnerId(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_iOwnerId = (int)rObject;
    }

	public void SetEnabled(object rObject)
	{
        if (rObject == null)
        {
            return;
        }

        // true puts the item back in the world as a pickup; false means it has been taken in hand.
        if ((bool)rObject == true)
        {
            // The master resumes simulation and other clients resume network smoothing, so each
            // client drives the transform in exactly one way.
            if (PhotonNetwork.isMasterClient)
            {
                enabled = true;
            }
            if (!PhotonNetwork.isMasterClient && m_rCompNetwork != null)
            {
                m_rCompNetwork.enabled = true;
            }
            if (m_rItemTrigger != null)
            {
				m_rItemTrigger.collider.enabled = true;
            }
			if (collider != null)
			{
				collider.enabled = true;
			}
			m_fLifeTime = ITEM_LIFE_TIME;

            // A dropped physical item goes back to the Default layer, and its trigger is cleared
            // so contact no longer sends hit messages. The ids are reset to the int.MaxValue
            // "none" value this class also uses for holder and equipper.
            if (m_eType == ItemType.PHYSICAL)
            {
                gameObject.layer = LayerMask.NameToLayer("Default");
                TriggerSender rTriggerSender = gameObject.GetComponent<TriggerSender>();
                rTriggerSender.m_strEnterMsg = rTriggerSender.m_strStayMsg = string.Empty;
                rTriggerSender.m_iSenderId = int.MaxValue;
                rTriggerSender.m_iReceiverId = int.MaxValue;
            }
        }
        else
        {
            // While held, simulation, smoothing and both colliders are off, so the item cannot be
            // picked up again or collide.
            if (PhotonNetwork.isMasterClient)
            {
                enabled = false;
            }
            if (!PhotonNetwork.isMasterClient && m_rCompNetwork != null)
            {
                m_rCompNetwork.enabled = false;
            }
            if (m_rItemTrigger != null)
            {
				m_rItemTrigger.collider.enabled = false;
            }
			if (collider != null)
			{
				collider.enabled = false;
			}

            // A held physical item becomes a weapon: it joins the holder's parts layer, and its
            // trigger sends CompPhysics.Hit to the holder with the item as sender. The holder is
            // found through m_iOwnerId, so SetOwnerId has to arrive before this call.
            if (m_eType == ItemType.PHYSICAL)
            {
                GObject rGObject = Singleton<GObjectSystem>.Ref.GetGObjectById(m_iOwnerId);
                if (rGObject != null)
                {
                    switch (rGObject.Type)
                    {
                        case GObjectType.GOT_PLAYER:
                        case GObjectType.GOT_NPC:
                            gameObject.layer = rGObject.Type == GObjectType.GOT_PLAYER ? LayerMask.NameToLayer("PlayerParts") : LayerMask.NameToLayer("NpcParts");
                            TriggerSender rTriggerSender = gameObject.GetComponent<TriggerSender>();
                            rTriggerSender.m_strEnterMsg = "CompPhysics.Hit";
                            rTriggerSender.m_iSenderId = m_rOwner.Id;
                            rTriggerSender.m_iReceiverId = m_iOwnerId;
                            break;
                    }
                }
            }
        }
    }

    public void SetQuantity(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_iQuantity = (int)rObject;
    }

    /// <summary>
    /// Ignores its payload and hands the item to gravity with a small upward pop; Update then
    /// watches for the landing.
    /// </summary>
    public void Throw(object rObject)
    {
		m_bGround = false;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.velocity = Vector3.up * 2.5f;
    }

    public void Swoosh(object rObject)
    {
        if (m_rSwoosh == null)
        {
            return;
        }

        bool bEmit = (bool)rObject;

        // AllBuffered applies the effect on every client, and clients that join later replay the
        // latest state.
        m_rOwner.PhotonView.RPC("Swoosh", PhotonTargets.AllBuffered, bEmit);
    }

    [RPC]
    private void Swoosh(bool bEmit, PhotonMessageInfo rMessageInfo)
    {
        if (m_rSwoosh == null)
        {
            return;
        }

        m_rSwoosh.Emit = bEmit;
    }

    public void Launch(object rObject)
    {
        if (m_rSpawnPoint == null)
        {
            return;
        }

        // Launch quits in order: no spawn point, unknown ammo, empty magazine, no owner, or a
        // player still reloading. A round is spent only once all of these pass.
        if (!Singleton<TableSystem>.Ref.AmmoTable.ContainsKey(m_iAmmoTid))
        {
            return;
        }

        if (m_iAmmoCount <= 0)
        {
            return;
        }

        GObject rGObject = Singleton<GObjectSystem>.Ref.GetGObjectById(m_iOwnerId);
        if (rGObject == null)
        {
            return;
        }

        if (rGObject.Type == GObjectType.GOT_PLAYER && Singleton<PlayerData>.Ref.Game.m_rReloadBar.activeSelf)
        {
            return;
        }

        // The round is spent before the projectile spawns, so the count and the reload bar below
        // already show the remaining rounds.
        --m_iAmmoCount;

        object[] rInstanceData = new object[2];
        rInstanceData[0] = GObjectType.GOT_AMMO;
        rInstanceData[1] = -1;

        // The prefab path comes from the ammo record name. The projectile spawns at the spawn
        // point and faces the way the holder faces.
        GameObject rInstance = PhotonNetwork.Instantiate("Objects/Ammo/" + Singleton<TableSystem>.Ref.AmmoTable[m_iAmmoTid].m_strName, m_rSpawnPoint.position, rGObject.transform.rotation, 0, rInstanceData);

        switch (rGObject.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_NPC:
                rInstance.layer = rGObject.Type == GObjectType.GOT_PLAYER ? LayerMask.NameToLayer("PlayerParts") : LayerMask.NameToLayer("NpcParts");
                rInstance.GetComponent<CompAmmo>().OwnerId = m_iOwnerId;
                // A player sees a reload bar with the remaining count, and while it is active
                // Launch refuses to fire. An NPC whose magazine is empty unequips the item
                // instead.
                if (rGObject.Type == GObjectType.GOT_PLAYER)
                {
                    Singleton<PlayerData>.Ref.Game.DisplayReloadBar("Ammo " + m_iAmmoCount, m_fReloadTime);
                }
                else if (m_iAmmoCount <= 0)
                {
                    Singleton<MessageSystem>.Ref.SendMessage("CompEquipment.Unequip", rGObject.Id, rGObject.Id);
                }
                TriggerSender rTriggerSender = rInstance.GetComponent<TriggerSender>();
                rTriggerSender.m_strEnterMsg = "CompPhysics.Hit";
                // The projectile's own id is both sender and receiver, so its contacts reach its
                // own CompPhysics, which takes the ammo branch of Hit.
                rTriggerSender.m_iSenderId = rInstance.GetInstanceID();
                rTriggerSender.m_iReceiverId = rInstance.GetInstanceID();
                break;
        }

        // OthersBuffered updates every other client and also replays the count to clients that
        // join later.
        m_rOwner.PhotonView.RPC("SetAmmoCount", PhotonTargets.OthersBuffered, m_iAmmoCount);
    }

    [RPC]
    private void SetAmmoCount(int iAmmoCount, PhotonMessageInfo rMessageInfo)
    {
        m_iAmmoCount = iAmmoCount;
    }

    /// <summary>
    /// When this client becomes master, it takes over items that nobody holds: simulation is
    /// switched on and network smoothing off. Held items keep their current state.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer rPlayer)
    {
        if (PhotonNetwork.player != rPlayer)
        {
            return;
        }

        if (m_iOwnerId != int.MaxValue)
        {
            return;
        }
        enabled = true;
        if (m_rCompNetwork != null)
        {
            m_rCompNetwork.enabled = false;
        }
    }
}

/*
 * Turns the on-screen virtual stick and the Jump, Punch, Kick and Guard buttons into movement and
 * state-change messages for the owner. The button handlers send "CompFSM.ChangeState", combo or
 * equipment messages, and most of them do nothing while the robot is not steerable. FixedUpdate
 * moves and turns the rigidbody relative to the camera while running or jumping, and Update
 * watches for landing after a jump. The grounded flag is shared: OnJump clears it, OnLand sets it,
 * and several handlers refuse to act while it is false.
 */
using UnityEngine;

public class CompController : CompBase
{
    private Transform m_rCamera;
    private UIVirtualStick m_rVirtualStick;
    private CompRobot m_rCompRobot;
    private CompFSM m_rCompFSM;
    private CompEquipment m_rCompEquip;
    /// <summary>
    /// Item the owner is currently near, set through "CompController.SetTriggerItem"; a null
    /// payload clears it.
    /// </summary>
    private GObject m_rTriggerItem;
    private bool m_bGround = true;
    /// <summary>
    /// Until Start builds the Ground mask, -1 selects every layer.
    /// </summary>
    private int m_iLayerMask = -1;
    /// <summary>
    /// Tracks whether the Guard button is held, whatever the steerable state.
    /// </summary>
    private bool m_bKeepGuard;

    public GObject TriggerItem
    {
        get { return m_rTriggerItem; }
    }

    public bool KeepGuard
    {
        get { return m_bKeepGuard; }
    }

    // Add message observer
    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompController.SetTriggerItem", SetTriggerItem);
    }

    protected override void Awake()
    {
        base.Awake();

        // Find camera
        m_rCamera = Camera.main.transform;

        // Find virtual stick
        m_rVirtualStick = GameObject.Find("VirtualStick").GetComponent<UIVirtualStick>();
        m_rVirtualStick.target = gameObject;

        // Jump button
        UIButtonMessage rButtonMessage;
        rButtonMessage = GameObject.Find("Jump").GetComponent<UIButtonMessage>();
        // Each button now sends its message to this game object, where the handlers below receive
        // it.
        rButtonMessage.target = gameObject;

        // Punch button
        rButtonMessage = GameObject.Find("Punch").GetComponent<UIButtonMessage>();
        rButtonMessage.target = gameObject;

        // Kick button
        rButtonMessage = GameObject.Find("Kick").GetComponent<UIButtonMessage>();
        rButtonMessage.target = gameObject;

        // Guard button
        UIButtonMessage[] rButtonMessages = GameObject.Find("Guard").GetComponents<UIButtonMessage>();
        // Guard carries two UIButtonMessage components and both are aimed here, so the object must
        // have at least two.
        rButtonMessages[0].target = gameObject;
        rButtonMessages[1].target = gameObject;
    }

    void Start()
    {
        // Get component instances
        m_rCompRobot = m_rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT);
        m_rCompFSM = m_rOwner.GetComponent<CompFSM>(CompType.CT_FSM);
        m_rCompEquip = m_rOwner.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT);
        // Bit mask with only the Ground layer set, used by every ground linecast.
        m_iLayerMask = 1 << LayerMask.NameToLayer("Ground");
    }

    void FixedUpdate()
    {
        if (m_rVirtualStick.position == Vector2.zero)
        {
            return;
        }

        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        // Pushing the stick from a standing pose on the ground switches to running.
        if (m_bGround && m_rCompFSM.CurState == StateStand.Ref)
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
                StateRun.Ref, 0.0f);
        }

        // Movement applies only in the run or jump state, so attacking, guarding and every other
        // state keep the robot in place.
        if (m_rCompFSM.CurState != StateRun.Ref && m_rCompFSM.CurState != StateJump.Ref)
        {
            return;
        }

        // Convert local direction to world direction
        Vector3 vMoveDirection = m_rVirtualStick.position.x*m_rCamera.right + m_rVirtualStick.position.y*m_rCamera.forward;
        vMoveDirection.Normalize();
        // Normalizing before zeroing y shrinks the step when the camera is pitched. With the
        // camera's forward tilted 30 degrees down, pushing straight ahead leaves a horizontal
        // length of about 0.87.
        vMoveDirection.y = 0.0f;

        // Move to forward
        Vector3 vNewPosition = rigidbody.position + vMoveDirection*m_rCompRobot.MoveSpeed*Time.deltaTime;
        RaycastHit rInfo;

        // The move is taken only if Ground lies between 1 unit above and 10 units below the new
        // spot, so the robot cannot step off the ground's edge.
        if (Physics.Linecast(vNewPosition + Vector3.up, vNewPosition - Vector3.up*10.0f, out rInfo, m_iLayerMask))
        {
            // In the air, the move is also refused when a sweep over twice the step length hits
            // something, which keeps a jumping robot from being pushed into obstacles.
            if (m_bGround || (!m_bGround &&
                              !rigidbody.SweepTest(vMoveDirection, out rInfo,
                                                   m_rCompRobot.MoveSpeed*2.0f*Time.deltaTime)))
            {
                rigidbody.MovePosition(vNewPosition);
            }
        }

        // Turn to move direction
        if (vMoveDirection != Vector3.zero)
        {
            float fTurnSpeed = m_rCompRobot.TurnSpeed*Time.deltaTime;
            float fAngle = MathUtil.AngleAroundAxis(transform.forward, vMoveDirection, Vector3.up);

            // Each step turns by the angle scaled by TurnSpeed times the frame time, a fraction of
            // the remaining turn. At 90 degrees with TurnSpeed 10 and 0.02 s, it turns 18 degrees.
            // Angles no larger than that factor are left alone.
            if (Mathf.Abs(fAngle) > fTurnSpeed)
            {
                rigidbody.MoveRotation(rigidbody.rotation * Quaternion.Euler(Vector3.up * fAngle * fTurnSpeed));
            }
        }
    }

    void Update()
    {
        if (m_bGround)
        {
            return;
        }

        // Check falling and landing
        if (rigidbody.velocity.y >= 0.0f)
        {
            return;
        }

        // Landing is checked only while falling, so the rising frames of a jump, when the feet may
        // still touch the ground, do not count. A ground hit within 0.2 units below the pivot
        // lands the robot.
        if (Physics.Linecast(transform.position, transform.position - Vector3.up*0.2f, m_iLayerMask))
        {
            OnLand();
        }
    }
    
    void OnRun()
    {        
        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        // Moving cancels any combo in progress.
        Singleton<MessageSystem>.Ref.SendMessage("CompCombo.Clear", m_rOwner.Id, m_rOwner.Id, null, 0.0f);

        // Change state to be running
        if (m_bGround && m_rVirtualStick.position != Vector2.zero)
        {
            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
                StateRun.Ref, 0.0f);
        }
    }

    void OnStand()
    {        
        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        // Standing is ignored in the air, so the jump state lasts until OnLand.
        if (!m_bGround)
        {
            return;
        }

        // If it is not an idempotent state, this should not be called
        if (m_rCompFSM.CurState == StateAssault.Ref ||
            m_rCompFSM.CurState == StateGuard.Ref)
        {
            return;
        }

        // Change state to be standing
        Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
            StateStand.Ref, 0.0f);
    }
    
    void OnJump()
    {       
        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        if (!m_bGround)
        {
            return;
        }

        Singleton<MessageSystem>.Ref.SendMessage("CompCombo.Clear", m_rOwner.Id, m_rOwner.Id, null, 0.0f);

        // Change animation
        Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
        StateJump.Ref, 0.0f);

        // Move to up direction
        rigidbody.velocity = Vector3.up * m_rCompRobot.JumpSpeed;
        // The velocity set above replaces any horizontal motion with a straight upward launch, and
        // clearing the flag lets Update start looking for the landing.
        m_bGround = false;
    }

    void OnLand()
    {
        m_bGround = true;

        // The landing sound plays even when the robot is not steerable; only the state change
        // below is skipped.
        Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", m_rOwner.Id, m_rOwner.Id,
            (int)SoundType.LAND, 0.0f);

        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        // Only a landing from the jump state picks stand or run from the stick; other states are
        // left as they are.
        if (m_rCompFSM.CurState == StateJump.Ref)
        {
            if (m_rVirtualStick.position == Vector2.zero)
            {
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
                    StateStand.Ref, 0.0f);
            }
            else
            {
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
                    StateRun.Ref, 0.0f);
            }
        }   
    }

    void OnPunch()
    {
        // Check knocked out
        if (m_rCompFSM.CurState == StateKnockOut.Ref)
        {
            // A punch while knocked out stands the robot up, and this is checked before
            // steerability.
            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
            StateStandup.Ref, 0.0f);
            return;
        }

        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        // With no item nearby, a punch is a combo key: 'P' bare-handed, or the held item's own
        // combo key. Near an item, holding something and facing a non-consumable still attacks
        // with the held item. Otherwise the combo is dropped and the pickup state begins.
        if (m_rTriggerItem == null)
        {
            if (m_rCompEquip.Item == null)
            {
                // Fight
                Singleton<MessageSystem>.Ref.SendMessage("CompCombo.AddComboKey", m_rOwner.Id, m_rOwner.Id,
                    'P', 0.0f);
            }
            else
            {
                Singleton<MessageSystem>.Ref.SendMessage("CompCombo.AddComboKey", m_rOwner.Id, m_rOwner.Id,
                    m_rCompEquip.Item.GetComponent<CompItem>(CompType.CT_ITEM).ComboKey, 0.0f);
            }
        }
        else
        {
            // Pick up the item
            if (m_rCompEquip.Item != null && m_rTriggerItem.GetComponent<CompItem>(CompType.CT_ITEM).Type != CompItem.ItemType.CONSUME)
            {
                Singleton<MessageSystem>.Ref.SendMessage("CompCombo.AddComboKey", m_rOwner.Id, m_rOwner.Id,
                    m_rCompEquip.Item.GetComponent<CompItem>(CompType.CT_ITEM).ComboKey, 0.0f);
            }            
            else
            {
                Singleton<MessageSystem>.Ref.SendMessage("CompCombo.Clear", m_rOwner.Id, m_rOwner.Id, null, 0.0f);
                Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
                    StatePickup.Ref, 0.0f);
            }
            
        }
    }

    void OnKick()
    {
        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        // Kick sends the 'K' combo key bare-handed; with an item held, it puts the item down
        // instead.
        if (m_rCompEquip.Item == null)
        {
            // Fight
            Singleton<MessageSystem>.Ref.SendMessage("CompCombo.AddComboKey", m_rOwner.Id, m_rOwner.Id,
                'K', 0.0f);
        }
        else
        {
            // Put down the item
            Singleton<MessageSystem>.Ref.SendMessage("CompEquipment.Unequip", m_rOwner.Id, m_rOwner.Id,
                null, 0.0f);
        }
    }

    void OnGuardStart()
    {
        // Set before the steerable check, so KeepGuard follows the button even while input is
        // ignored.
        m_bKeepGuard = true;        

        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        Singleton<MessageSystem>.Ref.SendMessage("CompCombo.Clear", m_rOwner.Id, m_rOwner.Id, null, 0.0f);
        Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
        StateGuard.Ref, 0.0f);
    }

    void OnGuardEnd()
    {
        m_bKeepGuard = false;       

        if (!m_rCompRobot.Steerable)
        {
            return;
        }

        // Releasing guard returns to standing whatever the current state, as long as the robot is
        // steerable.
        Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
            StateStand.Ref, 0.0f);
    }

    public void SetTriggerItem(object rObject)
    {        
        // The payload is cast to GObject, so any other type throws.
        m_rTriggerItem = (GObject)rObject;
    }
}

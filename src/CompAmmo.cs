/*
 * Loads a projectile's speed, range, reaction type and power from the ammo table. Only the client
 * that owns its Photon view moves it. Start sets its velocity along its forward axis and records
 * the start point, and Update removes it once it travels past its range. Other clients disable the
 * component.
 */
using UnityEngine;

public class CompAmmo : CompBase {

	private float m_fMoveSpeed = 0.0f;			// 이동 속도
	public float MoveSpeed {
		get {
			return m_fMoveSpeed;
		}
	}

	private float m_fMoveDistance = 0f;			// 이동 거리
	private Vector3 m_rStartPoint = Vector3.zero;	// 시작점

	private string m_strReaction;				// 반응하는 타입
	public string Reaction {
		get {
			return m_strReaction;
		}
	}

	private float m_fPower = 0f;				// 공격력
	public float Power {
		get {
			return m_fPower;
		}
	}

	/// <summary>
	/// int.MaxValue until a firing robot's id is assigned.
	/// </summary>
	private int m_iOwnerId = int.MaxValue;					// 포격한 로봇
	public int OwnerId {
		get {
			return m_iOwnerId;
		}
		set {
			m_iOwnerId = value;
		}
	}

	protected override void AddMessageListener () {
	}

	protected override void Awake () {
		base.Awake ();

		AmmoRecord rAmmoRecord = Singleton<TableSystem>.Ref.AmmoTable [m_rOwner.TableId];
		m_fMoveSpeed = rAmmoRecord.m_fMoveSpeed;
		m_fMoveDistance = rAmmoRecord.m_fMoveDistance;
		m_strReaction = rAmmoRecord.m_strReaction;
		m_fPower = rAmmoRecord.m_fPower;
	}

	// Use this for initialization
	void Start () {
		if (!m_rOwner.PhotonView.isMine) {
			enabled = false;
		} else {
			rigidbody.velocity = transform.forward*m_fMoveSpeed;
			m_rStartPoint = transform.position;
		}
	}

	void Update () {
		if (Vector3.Distance (m_rStartPoint, transform.position) > m_fMoveDistance) {
			Singleton<GObjectSystem>.Ref.RemoveGObject(m_rOwner);
		}
	}
}

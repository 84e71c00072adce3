/*
 * Plays animation clips from a table and tracks a fractional frame within each clip's frame range.
 * It fires callbacks at the clip's end frame and at its event start and end frames. CrossFade and
 * SetSpeed arrive as messages and, on the owning client, are broadcast as buffered Photon RPCs
 * that apply them to the Animation component. Frame tracking and callbacks run only on the owner,
 * in LateUpdate.
 */
using UnityEngine;

public class CompAnimation : CompBase {

	public const float ANIM_BLEND = 0.2f;		// 애니메이션간 블렌딩 시간
	public const float ANIM_SPEED = 5f/6f;		// 애니메이션 배속
	public const float NPC_ANIM_SPEED = 4f/6f;	// NPC 로봇 애니메이션 배속

	/// <summary>
	/// Each callback gets the owner and fires at most once per CrossFade, because its frame is set
	/// to -1 after firing.
	/// </summary>
	public delegate void Callback (GObject rGObject);
	public Callback OnAnimEnd;
	public Callback OnAnimEventStart;
	public Callback OnAnimEventEnd;

	private string m_strAnimName = "None";		// 애니메이션 이름
	public string AnimName {
		get {
			return m_strAnimName;
		}
	}

	private int m_iStartFrame = -1;				// 애니메이션 클립 시작 프레임
	public int StartFrame {
		get {
			return m_iStartFrame;
		}
	}
	
	private int m_iEndFrame = -1;				// 애니메이션 클립 끝 프레임
	public int EndFrame {
		get {
			return m_iEndFrame;
		}
	}

	private int m_iEventStartFrame = -1;		// 사용자 이벤트 시작 프레임
	public int EventStartFrame {
		get {
			return m_iEventStartFrame;
		}
	}
	
	private int m_iEventEndFrame = -1;			// 사용자 이벤트 끝 프레임
	public int EventEndFrame {
		get {
			return m_iEventEndFrame;
		}
	}
	
	private bool m_bLoop = true;
	public bool Loop {
		get {
			return m_bLoop;
		}
	}
		
	private float m_fMoveDistance = 0f;				// 애니메이션 실행 중 이동할 거리
	public float MoveDistance {
		get {
			return m_fMoveDistance;
		}
	}
		
	private float m_fMoveSpeed = 0f;				// 애니메이션 실행 중 이동 속도
	public float MoveSpeed {
		get {
			return m_fMoveSpeed;
		}
	}

	private string m_strCollParts = string.Empty;	// 공격 타입
	public string CollParts {
		get {
			return m_strCollParts;
		}
	}

	private int m_iSoundTid = -1;					// 사운드 TID
	public int SoundTid {
		get {
			return m_iSoundTid;
		}
	}

	private float m_fCurrentFrame = 0f;				// 소수점 프레임
	public float CurrentFrame {
		get {
			return m_fCurrentFrame;
		}
	}

	protected override void AddMessageListener () {
		m_rOwner.AddMessageListener ("CompAnimation.CrossFade", CrossFade);
		m_rOwner.AddMessageListener ("CompAnimation.SetSpeed", SetSpeed);
	}

	protected override void Awake () {
		base.Awake ();

		// 애니메이션 클립별 스피드 조정
		foreach (System.Collections.Generic.KeyValuePair<string, AnimationRecord> kvp in Singleton<TableSystem>.Ref.AnimationTable[m_rOwner.TableId]) {
			// Every clip of this table entry starts at ANIM_SPEED, or at NPC_ANIM_SPEED for NPCs.
			animation [kvp.Key].speed = m_rOwner.Type != GObjectType.GOT_NPC ? ANIM_SPEED : NPC_ANIM_SPEED;
		}

		if (m_rOwner.Type == GObjectType.GOT_NPC) {
			// NPCs keep animating even when off screen.
			animation.cullingType = AnimationCullingType.AlwaysAnimate;
		}
	}
	
	void LateUpdate () {
		// 클라이언트에서만 동작
		if (!m_rOwner.PhotonView.isMine) {
			return;
		}

		if (m_strAnimName == "None") {
			return;
		}

		if (m_bLoop) {
			// Looping clips wrap time by length: frames 10 to 30 at time 2.5 on a 2-second clip
			// give 10 + 20 × 0.25 = 15.
			m_fCurrentFrame = m_iStartFrame+((m_iEndFrame-m_iStartFrame)*((animation[m_strAnimName].time%animation[m_strAnimName].length)/animation[m_strAnimName].length));
		}else {
			// 완료 액션
			if (m_iEndFrame >= 0) {
				m_fCurrentFrame = m_iStartFrame+((m_iEndFrame-m_iStartFrame)*(animation[m_strAnimName].time/animation[m_strAnimName].length));
				if(m_fCurrentFrame >= m_iEndFrame) {
					m_fCurrentFrame = m_iEndFrame;
					m_iEndFrame = -1;
					if(OnAnimEnd != null) {
						OnAnimEnd(m_rOwner);
					}
				}
			}

			// 이벤트 시작 프레임에 도달할 때
			if (m_iEventStartFrame >= 0 && m_fCurrentFrame >= m_iEventStartFrame) {
				m_iEventStartFrame = -1;
				if(OnAnimEventStart != null) {
					OnAnimEventStart(m_rOwner);
				}
			}

			// 이벤트 끝 프레임에 도달할 때
			if (m_iEventEndFrame >= 0 && m_fCurrentFrame >= m_iEventEndFrame) {
				m_iEventEndFrame = -1;
				if(OnAnimEventEnd != null) {
					OnAnimEventEnd(m_rOwner);
				}
			}
		}
	}

	public void CrossFade (object rObject) {
		if (rObject == null) {
			return;
		}

		string strAnimName = (string)rObject;
		AnimationRecord rAnimRecord = Singleton<TableSystem>.Ref.AnimationTable [m_rOwner.TableId] [strAnimName];
		m_iStartFrame = rAnimRecord.m_iStartFrame;
		m_iEndFrame = rAnimRecord.m_iEndFrame;
		m_iEventStartFrame = rAnimRecord.m_iEventStartFrame;
		m_iEventEndFrame = rAnimRecord.m_iEventEndFrame;
		m_bLoop = rAnimRecord.m_bLoop;
		m_fMoveDistance = rAnimRecord.m_fMoveDistance;
		m_fMoveSpeed = rAnimRecord.m_fMoveSpeed;
		m_strCollParts = rAnimRecord.m_strCollParts;
		m_iSoundTid = rAnimRecord.m_iSoundTid;
		// Only the clip name is broadcast below; the frame data here is loaded on whichever side
		// receives the message.
		m_fCurrentFrame = m_iStartFrame;

		if (m_rOwner.PhotonView.isMine) {
			// AllBuffered also replays the call to clients that join later.
			m_rOwner.PhotonView.RPC ("CrossFade", PhotonTargets.AllBuffered, new object[]{strAnimName});
		}
	}

	[RPC]
	private void CrossFade (string strAnimName, PhotonMessageInfo rMessageInfo) {
		bool bReplay = !m_strAnimName.Equals (strAnimName);
		m_strAnimName = strAnimName;

		// A repeated name is ignored and playback continues, except for Damage01, which restarts.
		if (bReplay || !bReplay && m_strAnimName == "Damage01") {
			// Time is reset to 0 so the clip plays from its start.
			animation[m_strAnimName].time = 0f;
			animation.CrossFade (m_strAnimName, ANIM_BLEND);
		}
	}

	public void SetSpeed (object rObject) {
		if (rObject == null) {
			return;
		}
		
		float fSpeed = (float)rObject;

		if (m_rOwner.PhotonView.isMine) {
			// Speed changes spread only from the owning client; on other clients the message does
			// nothing.
			m_rOwner.PhotonView.RPC ("SetSpeed", PhotonTargets.AllBuffered, new object[]{fSpeed});
		}
	}
	
	[RPC]
	private void SetSpeed (float fSpeed, PhotonMessageInfo rMessageInfo) {
		foreach (System.Collections.Generic.KeyValuePair<string, AnimationRecord> kvp in Singleton<TableSystem>.Ref.AnimationTable[m_rOwner.TableId]) {
			animation [kvp.Key].speed = fSpeed;
		}
	}
}

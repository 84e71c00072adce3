/*
 * Runs the game camera as a spring-damped orbit around a target, or as a free pan over the ground
 * when there is none. The Target setter places the camera and sets the orbit angles, FixedUpdate
 * pulls it toward the orbit point and adds any shake, and OnInputEvent turns one tracked finger's
 * drags into orbit angles or pans. Both FixedUpdate and the pan keep m_rLastCollider as the one
 * building made see-through, sending CompBuilding.Transparent true to a newly blocking building
 * and false to the one before.
 */
using UnityEngine;

public class CompCamera : CompBase
{
	// Constants
	const float MOVE_SCALE		= 5;
	const float ROTATE_SCALE	= 4;
	const float PITCH_MIN_ANGLE	= 40;
	const float PITCH_MAX_ANGLE	= 80;
	
	
	// Private Fields
	Transform	m_rTarget;
	
	
	/// <summary>
	/// Orbit in spherical terms: x is yaw and y the angle from straight up, both in degrees, and z
	/// the radius. With y 60 and z 2.2 the camera sits 2.2·cos60 = 1.1 above the aim point and
	/// 2.2·sin60 ≈ 1.91 out from it.
	/// </summary>
	Vector3		m_rSpherePos	= Vector3.zero;
	Vector3		m_rVelocity	= Vector3.zero;	
	
	float		m_fTargetHeight	= 0.5f;
	float		m_fSpringConst	= 32.0f;
	float		m_fDampingConst;

	float		m_fShakeFreq;
	float		m_fShakeEndTime	= 0.3f;
	float		m_fShakeOffset;
	float		m_fShakeAccTime;

	/// <summary>
	/// -1 means no finger is tracked; the finger taken while this is -1 drives the camera until it
	/// ends.
	/// </summary>
	int		m_iFingerId	= -1;
	int		m_iGroundLayerMask	= -1;
	int		m_iBuildingLayerMask	= -1;
	
	Collider	m_rLastCollider;
	
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// property setter
	//////////////////////////////////////////////////////////////////////////////////////////////////
	
	public Transform Target	{ set
	{
		// 기본 시점 재설정
		if ( value != null )
		{
			// Yaw becomes 360 minus the target's heading; the camera is dropped one unit behind
			// and above the target, and FixedUpdate's spring then carries it onto the orbit.
			m_rSpherePos	= new Vector3(360.0f-value.rotation.eulerAngles.y, 60.0f, 2.2f);
			
			Vector3	vPos	= value.position + Vector3.up * m_fTargetHeight;
			
			transform.position	= value.position - value.forward + value.up;
			transform.LookAt( vPos );
		}
		else if ( m_rTarget != null )
		{
			// Clearing the target snaps the camera onto the orbit around the old target at pitch
			// 60 and radius 2.2, keeping yaw, so panning starts from there.
			m_rSpherePos	= new Vector3(m_rSpherePos.x, 60.0f, 2.2f);
	        
			Vector3	vSpherePos	= Vector3.zero;
	        
			float fTemp = Mathf.Sin(m_rSpherePos.y*Mathf.Deg2Rad);
			
			vSpherePos.x = m_rSpherePos.z * Mathf.Sin(m_rSpherePos.x*Mathf.Deg2Rad) * fTemp;
			vSpherePos.y = m_rSpherePos.z * Mathf.Cos(m_rSpherePos.y*Mathf.Deg2Rad);
			vSpherePos.z = -m_rSpherePos.z * Mathf.Cos(m_rSpherePos.x*Mathf.Deg2Rad) * fTemp;
			
			Vector3	vPos	= m_rTarget.position + Vector3.up * m_fTargetHeight;
			
			transform.position	= vPos + vSpherePos;
			transform.LookAt( vPos );
		}
		
		m_rTarget	= value;
	} }
	
	
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// Final Public Methods
	//////////////////////////////////////////////////////////////////////////////////////////////////
	protected override void AddMessageListener()
	{
		m_rOwner.AddMessageListener("CompCamera.Shake",	new GObject.Callback(Shake));
	}
	
	
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// Public Methods
	//////////////////////////////////////////////////////////////////////////////////////////////////
	
	protected override void Awake()
	{
		base.Awake();
		
		Singleton<InputSystem>.Ref.OnInputEvent	= new InputSystem.Callback(OnInputEvent);
	}
	
	
	void Start()
	{
		// 2·sqrt(k) is critical damping for unit mass; with k 32 it is about 11.3, so in the
		// continuous model the camera settles on the orbit point without bouncing.
		m_fDampingConst	= 2 * Mathf.Sqrt(m_fSpringConst);
		
		m_iGroundLayerMask	= 1 << LayerMask.NameToLayer("Ground");
		m_iBuildingLayerMask	= 1 << LayerMask.NameToLayer("Building") | 1 << LayerMask.NameToLayer("FriendlyLandmark") | 1 << LayerMask.NameToLayer("HostileLandmark");
	}
	
	
	// 충돌 판정을 위해 갱시을 Physics와 맞춘다.
	void FixedUpdate()
	{
		// 대상이 없으면 작동하지 않는다.
		if ( m_rTarget == null )
			return;
		
		Vector3	vSpherePos	= Vector3.zero;
        
		float fTemp = Mathf.Sin(m_rSpherePos.y*Mathf.Deg2Rad);
		
		vSpherePos.x = m_rSpherePos.z * Mathf.Sin(m_rSpherePos.x*Mathf.Deg2Rad) * fTemp;
		vSpherePos.y = m_rSpherePos.z * Mathf.Cos(m_rSpherePos.y*Mathf.Deg2Rad);
		vSpherePos.z = -m_rSpherePos.z * Mathf.Cos(m_rSpherePos.x*Mathf.Deg2Rad) * fTemp;
		
		Vector3	vTargetPos	= m_rTarget.position + Vector3.up * m_fTargetHeight;
		Vector3	vDestPos	= vTargetPos + vSpherePos;
		Vector3	vPos	= transform.position;

		// 거리
		Vector3	vDiffPos	= vPos - vDestPos;
		
		// 변위
		Vector3	vForce	= vDiffPos * (-m_fSpringConst) - m_rVelocity * m_fDampingConst;
		
		
		m_rVelocity	+= vForce * Time.deltaTime;
		
		vPos	+= m_rVelocity * Time.deltaTime;
		
		
		// 흔들림효과
		if ( m_fShakeFreq > 0 )
		{
			// sin(offset·π) with the offset growing by the frequency each second repeats every
			// 2/frequency seconds; the 15 sent on a hit gives about 0.13 s. The 0.1 amplitude
			// falls linearly to zero at m_fShakeEndTime, and the same offset goes on all three
			// axes.
			m_fShakeOffset	+= m_fShakeFreq * Time.deltaTime;
			m_fShakeAccTime	+= Time.deltaTime;
			
			if ( m_fShakeAccTime < m_fShakeEndTime )
			{
				float	fMagnitude	= (1-m_fShakeAccTime/m_fShakeEndTime) * Mathf.Sin(m_fShakeOffset*Mathf.PI) * 0.1f;
				
				vPos.x	+= fMagnitude;
				vPos.y	+= fMagnitude;
				vPos.z	+= fMagnitude;
			}
			else
			{
				m_fShakeFreq	= 0;
				m_fShakeOffset	= 0;
				m_fShakeAccTime	= 0;
			}
		}
		
		transform.position	= vPos;
		transform.LookAt( vTargetPos );
		
		// 충돌체크
		RaycastHit	rHit;
		// Cast from the aim point out to the camera, so anything between them on the ground or
		// building layers counts.
		if ( Physics.Linecast( vTargetPos, vPos, out rHit, m_iGroundLayerMask | m_iBuildingLayerMask ) )
		{
			Collider	rCollider	= rHit.collider;
			
			if ( rCollider != m_rLastCollider )
			{
				if ( m_rLastCollider != null )
				{
					Singleton<MessageSystem>.Ref.SendMessage("CompBuilding.Transparent", m_rOwner.Id, m_rLastCollider.gameObject.GetInstanceID(), false, 0 );
					m_rLastCollider	= null;
				}
				
				if ( LayerMask.LayerToName(rCollider.gameObject.layer) != "Ground" )
				{
					Singleton<MessageSystem>.Ref.SendMessage("CompBuilding.Transparent", m_rOwner.Id, rCollider.gameObject.GetInstanceID(), true, 0 );
					m_rLastCollider	= rCollider;
				}
				else
				{
					// Ground is never remembered, so each step the ground blocks, the camera moves
					// onto the hit point in front of it; the spring velocity is left as it was.
					transform.position	= rHit.point;
				}
			}
		}
		else if ( m_rLastCollider != null )
		{
			Singleton<MessageSystem>.Ref.SendMessage("CompBuilding.Transparent", m_rOwner.Id, m_rLastCollider.gameObject.GetInstanceID(), false, 0 );
			m_rLastCollider	= null;
		}
	}
	
	
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// Event Handlers
	//////////////////////////////////////////////////////////////////////////////////////////////////
	
	public void Shake( object rObject )
	{
		m_fShakeFreq	= (float)rObject;
	}


	
	public void OnInputEvent( int iFingerId, InputEventType eType, float fX, float fY )
	{
		switch( eType )
		{
		case InputEventType.IET_BEGAN:
			// A touch is taken only when no finger is tracked and FuncUtil.IsNoFurtherProcessing
			// returns false for its position.
			if ( m_iFingerId == -1 && FuncUtil.IsNoFurtherProcessing(new Vector3(fX, fY, 0)) == false )
			{
				m_iFingerId	= iFingerId;
			}
			break;
			
		case InputEventType.IET_MOVED:
			if ( m_iFingerId == iFingerId )
			{
				// 플레이어가 있으면 회전한다.
				if ( m_rTarget != null )
				{
					// Yaw and pitch change by 4 degrees per unit of input per second; pitch stays
					// between 40 and 80 degrees from straight up.
					m_rSpherePos.x	-= fX * ROTATE_SCALE * Time.deltaTime;
					m_rSpherePos.y	+= fY * ROTATE_SCALE * Time.deltaTime;
					
					m_rSpherePos.y	= Mathf.Clamp( m_rSpherePos.y, PITCH_MIN_ANGLE, PITCH_MAX_ANGLE );
				}
				else
				{
				// 아니면 이동한다.
					Vector3	vMoveDir	= fX * transform.right + fY * transform.forward;
					// Flattening and normalizing give a fixed pan speed of MOVE_SCALE units per
					// second whatever the drag size, opposite the drag; a zero drag leaves a zero
					// vector.
					vMoveDir.y	= 0;
					vMoveDir.Normalize();
					
					Vector3	vPos	= transform.position - vMoveDir * MOVE_SCALE * Time.deltaTime;
					
					// 지면체크
					RaycastHit	rHit;
					// The pan is applied only if ground lies between 1 above and 10 below the new
					// point.
					if( Physics.Linecast (vPos+Vector3.up, vPos-Vector3.up*10, out rHit, m_iGroundLayerMask) )
					{
						// Buildings are sensed around the current position, not the new one, and
						// only the first overlap found is made transparent.
						Collider[]	arrCol	= Physics.OverlapSphere(transform.position, 0.5f, m_iBuildingLayerMask);
						if ( arrCol.Length > 0 )
						{
							Collider	rCollider	= arrCol[0];
							
							if ( rCollider != m_rLastCollider )
							{
								if ( m_rLastCollider != null )
								{
									Singleton<MessageSystem>.Ref.SendMessage("CompBuilding.Transparent", m_rOwner.Id, m_rLastCollider.gameObject.GetInstanceID(), false, 0 );
									m_rLastCollider	= null;
								}
								
								if ( LayerMask.LayerToName(rCollider.gameObject.layer) != "Ground" )
								{
									Singleton<MessageSystem>.Ref.SendMessage("CompBuilding.Transparent", m_rOwner.Id, rCollider.gameObject.GetInstanceID(), true, 0 );
									m_rLastCollider	= rCollider;
								}
							}
						}
						else if ( m_rLastCollider != null )
						{
							Singleton<MessageSystem>.Ref.SendMessage("CompBuilding.Transparent", m_rOwner.Id, m_rLastCollider.gameObject.GetInstanceID(), false, 0 );
							m_rLastCollider	= null;
						}
						
						transform.position	= vPos;
					}
				}
			}
			break;
			
		case InputEventType.IET_ENDED:
			if ( m_iFingerId == iFingerId )
			{
				m_iFingerId	= -1;
			}
			break;
		}
	}
}

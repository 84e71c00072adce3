/*
 * Resolves hits on players, NPCs and buildings and keeps each combatant's targets.
 * Assaulted(object) takes the attacker and contact point, works out reaction, attack power,
 * defense and damage, and broadcasts them through a buffered Photon RPC. The RPC overload runs on
 * every client: only the owning client applies turning, state changes, HP loss, damage text and
 * score, while hit effects and building shakes play on every client. AddTarget, RemoveTarget,
 * MoveTarget and CheckTarget keep a growing list for a player and a single slot for an NPC, and
 * CheckTarget picks an NPC's run, chase or assault state.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompCombat : CompBase
{
	// Constants
	public const float	DEFAULT_DAMAGE	= 20;
	
	
	// Fields
	List<GObject>	m_rTargetList	= new List<GObject>();
	
	// Private Fields
	int	m_iPlayerLayerMask	= -1;
	
	
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// property getter
	//////////////////////////////////////////////////////////////////////////////////////////////////
	
	public List<GObject>	TargetList	{ get { return m_rTargetList; } }
	
	
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// Public Methods
	//////////////////////////////////////////////////////////////////////////////////////////////////
	
	protected override void AddMessageListener()
	{
		m_rOwner.AddMessageListener( "CompCombat.Assaulted",	new GObject.Callback(Assaulted) );
		m_rOwner.AddMessageListener( "CompCombat.AddTarget",	new GObject.Callback(AddTarget) );
		m_rOwner.AddMessageListener( "CompCombat.RemoveTarget",	new GObject.Callback(RemoveTarget) );
		m_rOwner.AddMessageListener( "CompCombat.MoveTarget",	new GObject.Callback(MoveTarget) );
		m_rOwner.AddMessageListener( "CompCombat.CheckTarget",	new GObject.Callback(CheckTarget) );
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// CheckTarget senses any collider on this layer.
		m_iPlayerLayerMask	= 1 << LayerMask.NameToLayer("PlayerBody");
		
		switch ( m_rOwner.Type )
		{
		case GObjectType.GOT_NPC:
			// An NPC's list starts as two null slots so index 0 exists; the target methods only
			// touch slot 0 for an NPC. Other owner types start with an empty list.
			for ( int iNum=0; iNum<2; ++iNum )	m_rTargetList.Add(null);
			break;
		}
	}
	
	
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// Event Handlers
	//////////////////////////////////////////////////////////////////////////////////////////////////
	
	public void Assaulted( object rObject )
	{
		if ( rObject == null )
			return;
		
		// Expects an object array holding the attacker GObject, then the contact point.
		object[]	arrArg	= (object[])rObject;
		
		GObject		rGObject	= (GObject)arrArg[0];
		Vector3		vContactPoint	= (Vector3)arrArg[1];

		
		string	strReaction	= string.Empty;
		float	fAP	= 0;
		float	fDP	= 0;
		float	fDmg	= 0;
		
		// int.MaxValue is what the RPC receives when no attacker view id is found, such as an ammo
		// whose owner is gone.
		int	iAssaulterViewId	= int.MaxValue;

		
		switch( rGObject.Type )
		{
		case GObjectType.GOT_PLAYER:
		case GObjectType.GOT_NPC:
			
			// 피격 방식 결정
			string	strCurrState	= rGObject.GetComponent<CompAnimation>(CompType.CT_ANIMATION).AnimName;
			// The reaction follows the attacker's current animation name; a name missing from
			// ReactionTable uses the Default row.
			if ( Singleton<TableSystem>.Ref.ReactionTable.ContainsKey(strCurrState) == false )
				strCurrState	= "Default";
				
			strReaction	= Singleton<TableSystem>.Ref.ReactionTable[strCurrState].m_strReaction;

			// 가하는 데미지 측정
			GObject rAssaulterItem = rGObject.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT).Item;
			// An equipped item's power replaces the robot's own power.
			if ( rAssaulterItem == null )
			{
				fAP	= rGObject.GetComponent<CompRobot>(CompType.CT_ROBOT).Power;
			}
			else
			{
				fAP	= rAssaulterItem.GetComponent<CompItem>(CompType.CT_ITEM).Power;
			}
			iAssaulterViewId	= rGObject.ViewId;
			break;

		case GObjectType.GOT_AMMO:
			strReaction	= rGObject.GetComponent<CompAmmo>(CompType.CT_AMMO).Reaction;
			fAP	= rGObject.GetComponent<CompAmmo>(CompType.CT_AMMO).Power;
			
			GObject	rOwner	= Singleton<GObjectSystem>.Ref.GetGObjectById( rGObject.GetComponent<CompAmmo>(CompType.CT_AMMO).OwnerId );
			if( rOwner != null )
				iAssaulterViewId	= rOwner.ViewId;
			break;
		}
		
		//방어력 측정
		switch ( m_rOwner.Type )
		{
		case GObjectType.GOT_PLAYER:
		case GObjectType.GOT_OTHERPLAYER:	
		case GObjectType.GOT_NPC:
			fDP	= m_rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT).Armor;
			break;
			
		case GObjectType.GOT_BUILDING:
			// Building armor is found by the local player's village id and this building's table
			// id.
			fDP	= Singleton<TableSystem>.Ref.BuildingTable[ Singleton<PlayerData>.Ref.VillageId ][ m_rOwner.TableId ].m_fArmor;
			break;
		}
		
		// 최종 데미지
		fDmg	= Mathf.Max( Random.Range(fAP-10, fAP) - fDP, DEFAULT_DAMAGE );
		// AllBuffered runs the RPC on every client, including ones that join later, and
		// SendOutgoingCommands sends it at once rather than at the next regular send.
		m_rOwner.PhotonView.RPC( "Assaulted", PhotonTargets.AllBuffered, iAssaulterViewId, vContactPoint, strReaction, fDmg );
		PhotonNetwork.SendOutgoingCommands();
	}
	
	[RPC]
	void Assaulted(int iViewId, Vector3 rContactPoint, string strReaction, float fDamage, PhotonMessageInfo rMessageInfo)
	{
		// If no object matches the view id, this client ignores the hit.
		GObject	rAssaulter	= Singleton<GObjectSystem>.Ref.GetGObjectByViewId( iViewId );
		if ( rAssaulter == null )	return;

		switch ( m_rOwner.Type )
		{
		case GObjectType.GOT_PLAYER:		
		case GObjectType.GOT_OTHERPLAYER:	
		case GObjectType.GOT_NPC:
			// Only the owning client applies gameplay results; other clients just show the hit
			// effect below.
			if ( m_rOwner.PhotonView.isMine == true )
			{
				// 히트 당하는 로봇이 글로벌 좌표계 로컬 공격을 받으면 공격방향으로 회전시켜주어야 한다.
				float fTurnAngle = MathUtil.AngleAroundAxis(  base.transform.forward, ( rAssaulter.transform.position - base.transform.position).normalized, Vector3.up );
				base.transform.rotation *= Quaternion.Euler( Vector3.up * fTurnAngle );
				
				// 피격 액션 상태에 돌입했어야 넉백이 가능하므로 이동액션은 SendMessage로 실행 시킨다.
				if ( m_rOwner.GetComponent<CompFSM>(CompType.CT_FSM).CurState != StateGuard.Ref )
				{
					if ( m_rOwner.Type == GObjectType.GOT_PLAYER )
					{
						// 콤보가 초기화되고 다음 콤보 구간 진입이 금지된다.
						Singleton<MessageSystem>.Ref.SendMessage("CompCombo.Clear", m_rOwner.Id, m_rOwner.Id, null, 0 );
						
						// 화면이 흔들린다.
						Singleton<MessageSystem>.Ref.SendMessage("CompCamera.Shake", Singleton<PlayerData>.Ref.Game.Camera.Id, Singleton<PlayerData>.Ref.Game.Camera.Id, 15.0f, 0 );
					}
					else if( m_rOwner.Type == GObjectType.GOT_NPC )
					{
						// A hit NPC takes its attacker as its single target, replacing any earlier
						// one.
						AddTarget( rAssaulter );
					}
					
					// 하체가 고정된 약한피격
					if ( strReaction == "Damage01" )
					{
						if( m_rOwner.Type != GObjectType.GOT_NPC )
						{
							Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ImmediatelyChangeState", m_rOwner.Id, m_rOwner.Id, StateAssaulted.Ref, 0 );
						}
						else
						{
							// Reinforce/3 is integer division, so levels 0 to 2 read LodTable row
							// 0 and 3 to 5 row 1. Range(0,100) gives 0 to 99, so a percent of 30
							// enters the assaulted state 30 times in 100; otherwise the NPC only
							// shakes and plays a sound.
							if ( Random.Range(0,100) < Singleton<TableSystem>.Ref.LodTable[m_rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT).Reinforce/3].m_fAssaultedPercent )	// 피격에 무반응
								Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ImmediatelyChangeState", m_rOwner.Id, m_rOwner.Id, StateAssaulted.Ref, 0 );
							else
							{
								Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction",  m_rOwner.Id, m_rOwner.Id, ActionShake.Create( new Vector3(0.08f,0,0.08f), 0.2f ), 0 );
								Singleton<MessageSystem>.Ref.SendMessage("CompSound.PlaySound", m_rOwner.Id, m_rOwner.Id, (int)SoundType.TRIGGER_DAMAGED, 0 );
							}
						}
					}

					// 강한피격
					else if 
					( strReaction == "Damage02" )
					{
						// Damage02 knocks out NPCs and players alike; any other reaction leaves
						// the state as it is.
						Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ImmediatelyChangeState", m_rOwner.Id, m_rOwner.Id, StateKnockOut.Ref, 0 );
					}
					
					// HP 소모
					Singleton<MessageSystem>.Ref.SendMessage("CompHealth.Damage", m_rOwner.Id, m_rOwner.Id, fDamage, 0 );

					// 전투 데미지 텍스트
					Singleton<MessageSystem>.Ref.SendMessage("CompCombatText.Display",  m_rOwner.Id, m_rOwner.Id, new object[]{ iViewId, m_rOwner.ViewId, Mathf.FloorToInt(fDamage).ToString() }, 0 );

					// 가한 데미지 만큼 점수 측정
					switch( Singleton<PlayerData>.Ref.VersusType )
					{
					case VersusType.VT_COLISEUM_FFA:
						// 처치
						if( m_rOwner.GetComponent<CompHealth>(CompType.CT_HEALTH).Health <= 0)
						{
							// In free-for-all only a kill scores: 1 point to the attacker when
							// health reads 0 or below at this point.
							Singleton<MessageSystem>.Ref.SendMessage("CompScore.SetScore", m_rOwner.Id, rAssaulter.Id, 1.0f, 0 );
						}
						break;
					case VersusType.VT_DESTRUCTION_1VS1:
					case VersusType.VT_DESTRUCTION_2VS2:
					case VersusType.VT_DESTRUCTION_3VS3:
						// Destruction modes credit the attacker with the full damage of every hit.
						Singleton<MessageSystem>.Ref.SendMessage("CompScore.SetScore", m_rOwner.Id, rAssaulter.Id, fDamage, 0 );
						break;
					}
				}
				else
				{
					// 가드상태에서 피격시 가드 취소
					if ( strReaction == "Damage01" )
					{
						// A hit while guarding applies no HP loss, damage text or score; only the
						// guard state changes.
						Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateGuardCancel.Ref, 0 );
					}
					
					// 가드상태에서 피격시 가드 브레이크
					else if 
					( strReaction == "Damage02" )
					{
						Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateGuardStrikeDown.Ref, 0 );
					}
				}
			}
				
			// 타격 이펙트 생성
			Instantiate( Resources.Load("Objects/Fx/F01"), rContactPoint, Quaternion.LookRotation( -rAssaulter.transform.forward ) );
			break;

		case GObjectType.GOT_BUILDING:
			// Every client shakes the building; HP loss, text and score stay with the owning
			// client.
			Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction",  m_rOwner.Id, m_rOwner.Id, ActionShake.Create( new Vector3(0.08f,0,0.08f), 0.3f ), 0 );
			
			if( m_rOwner.PhotonView.isMine == true )
			{
				// HP 소모
				Singleton<MessageSystem>.Ref.SendMessage("CompHealth.Damage", m_rOwner.Id, m_rOwner.Id, fDamage, 0 );
				
				// 전투 데미지 텍스트
				Singleton<MessageSystem>.Ref.SendMessage("CompCombatText.Display",  m_rOwner.Id, m_rOwner.Id, new object[]{ iViewId, m_rOwner.ViewId, Mathf.FloorToInt(fDamage).ToString() }, 0 );
				
				// 가한 데미지 만큼 점수 측정
				switch( Singleton<PlayerData>.Ref.VersusType )
				{
				case VersusType.VT_DESTRUCTION_1VS1:
				case VersusType.VT_DESTRUCTION_2VS2:
				case VersusType.VT_DESTRUCTION_3VS3:
					Singleton<MessageSystem>.Ref.SendMessage("CompScore.SetScore", m_rOwner.Id, rAssaulter.Id, fDamage, 0 );
					break;
				}
			}
			
			// 타격 이펙트 생성
			Instantiate( Resources.Load("Objects/Fx/F02"), rContactPoint, Quaternion.LookRotation( -rAssaulter.transform.forward ) );

			Singleton<SoundSystem>.Ref.PlaySFX((int)SoundType.BUILDING_HIT, base.transform.position );
			break;
		}
	}
	
	public void AddTarget( object rObject )
	{
		if ( rObject == null )
			return;
		
		GObject	rGObject	= (GObject)rObject;
		
		switch( m_rOwner.Type )
		{
		case GObjectType.GOT_PLAYER:
			// A player collects distinct targets in order; an NPC overwrites slot 0. Other owner
			// types ignore the call.
			if ( m_rTargetList.Contains( rGObject ) == false )
				m_rTargetList.Add( rGObject );
			break;
		
		case GObjectType.GOT_NPC:
			m_rTargetList[0]	= rGObject;
			break;
		}
	}
	
	public void RemoveTarget( object rObject )
	{
		if ( rObject == null )
			return;
		
		GObject	rGObject	= (GObject)rObject;
		
		switch( m_rOwner.Type )
		{
		case GObjectType.GOT_PLAYER:
			if ( m_rTargetList.Contains( rGObject ) == true )
				m_rTargetList.Remove( rGObject );
			break;
		
		case GObjectType.GOT_NPC:
			// An NPC clears slot 0 whatever object was passed.
			m_rTargetList[0]	= null;
			break;
		}
	}
	
	public void MoveTarget( object rObject )
	{
		if ( rObject == null )
			return;
		
		switch ( m_rOwner.Type )
		{
		case GObjectType.GOT_PLAYER:
			if ( m_rTargetList.Count > 0 )
			{
				for ( int iNum=0; iNum<m_rTargetList.Count; ++iNum )
				{
					if( m_rTargetList[iNum] == null )	continue;
					// The argument is unboxed as a Vector3 and sent as CompAI.Move to each
					// non-null target; only a player owner does this.
					Singleton<MessageSystem>.Ref.SendMessage("CompAI.Move", m_rOwner.Id, m_rTargetList[iNum].Id, (Vector3)rObject, 0);
				}
			}
			break;
		}
	}
	
	public void CheckTarget( object rObject )
	{
		switch( m_rOwner.Type )
		{
		case GObjectType.GOT_NPC:
			// 플레이어가 죽었으면 목표 해체
			if( Singleton<PlayerData>.Ref.Player.GetComponent<CompFSM>(CompType.CT_FSM).CurState == StateDestroy.Ref )
			{
				Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateRun.Ref, 0 );
				return;
			}
			
			CompRobot	rRobot	= m_rOwner.GetComponent<CompRobot>(CompType.CT_ROBOT);
			// The assault radius is tested before the chase radius, so a player inside both gets
			// assault. The spheres sense any PlayerBody collider, not only the stored target.
			if( m_rTargetList[0] != null )
			{
				if( Physics.CheckSphere( base.transform.position, rRobot.AssaultRadius, m_iPlayerLayerMask ) )
					Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateAssault.Ref, 0 );
				else if ( Physics.CheckSphere( base.transform.position, rRobot.ChaseRadius, m_iPlayerLayerMask ) )
					Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateChase.Ref, 0 );
				else
				{
					// Out of chase range, the target is dropped through a message to this same
					// object before the switch to run.
					Singleton<MessageSystem>.Ref.SendMessage("CompCombat.RemoveTarget", m_rOwner.Id, m_rOwner.Id, m_rTargetList[0], 0 );
					Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateRun.Ref, 0 );
				}
			}
			else
			{
				if( Physics.CheckSphere( base.transform.position, rRobot.ChaseRadius, m_iPlayerLayerMask ) )
				{
					// The local player becomes the target and CheckTarget runs again; slot 0 is
					// now set, so the second pass takes the branch above and picks assault or
					// chase without recursing further.
					AddTarget( Singleton<PlayerData>.Ref.Player );
					CheckTarget( null );
				}
				else
				{
					Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateRun.Ref, 0 );
				}
			}
			break;
		}
	}
}

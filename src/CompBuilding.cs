/*
 * Drives a destructible building through two owner messages. Awake records the mesh bounds and the
 * child materials whose shader is Diffuse. Transparent fades every child renderer to alpha 0.2 or
 * back to 1, and OnFadeEnd puts the recorded materials back on Diffuse once a fade back completes.
 * Destruction sinks and shakes the building, and its OnActionEnd callback removes the object and,
 * on the master client, spawns a random item for any building other than LM00 and LM01.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompBuilding : CompBase
{
	
	// Private Fields
	Bounds												m_rMeshBounds;
	/// <summary>
	/// Holds only materials whose shader was Diffuse at Awake; only these have their shader
	/// swapped, and all other materials keep theirs.
	/// </summary>
	List<Material>										m_rMaterialList = new List<Material>();
	Shader												m_rDiffuse	= null;
	Shader												m_rVertexLitZ	= null;
	
	//////////////////////////////////////////////////////////////////////////////////////////////////
	// Public Functions
	//////////////////////////////////////////////////////////////////////////////////////////////////
	
	protected override void AddMessageListener()
	{
		m_rOwner.AddMessageListener("CompBuilding.Transparent", new GObject.Callback(Transparent));
		m_rOwner.AddMessageListener("CompBuilding.Destruction", new GObject.Callback(Destruction));
	}
	
	protected override void Awake() 
	{
		base.Awake();
		
		m_rMeshBounds	= FuncUtil.GetMeshBounds( gameObject );
		
		m_rDiffuse	= Shader.Find("Diffuse");
		m_rVertexLitZ	= Shader.Find("Custom/Transparent/VertexLitZ");
		
		Renderer[]	arrRenderers	= gameObject.GetComponentsInChildren<Renderer>();
		foreach( Renderer rRenderer in arrRenderers )
		{
			if( rRenderer == null )			continue;
			if( rRenderer.material == null )	continue;
			if( rRenderer.material.shader == null )	continue;
			if( rRenderer.material.shader.name == "Diffuse" && !m_rMaterialList.Contains(rRenderer.material) )
				m_rMaterialList.Add ( rRenderer.material );
		}
	}
	
	void Start()
	{
		if( gameObject.name == "LM00" || gameObject.name == "LM01" )
		{
			// Only a player on team 1 relabels these two objects, LM00 to HostileLandmark and LM01
			// to FriendlyLandmark; for any other team the existing layers stay.
			if( Singleton<PlayerData>.Ref.TeamId == 1 )
			{
				if( gameObject.name == "LM00" )
				gameObject.layer = LayerMask.NameToLayer("HostileLandmark");
				else 	
				gameObject.layer = LayerMask.NameToLayer("FriendlyLandmark");
			}
		}
	}
	
	public void Transparent( object rObject )
	{
		Renderer[]	arrRenderers	= gameObject.GetComponentsInChildren<Renderer>();
		foreach( Renderer rRenderer in arrRenderers )
		{
			if( rRenderer == null )	continue;
			if( rRenderer.material == null )	continue;
			if( rRenderer.material.shader == null )	continue;
			
			// False fades back to full alpha and then calls OnFadeEnd on this object with the
			// renderer, so Diffuse returns only after the fade ends; Stop first cancels any fade
			// still running.
			if( (bool)rObject == false )
			{
				iTween.Stop( rRenderer.gameObject );
				iTween.FadeTo( rRenderer.gameObject, iTween.Hash( 
						"alpha"			, 1.0f,
						"easetype"		, iTween.EaseType.linear,
						"time"			, 0.3f,
						"oncompletetarget"	, gameObject, 
						"oncomplete"		, "OnFadeEnd",
						"oncompleteparams" 	, rRenderer
					));
			}
			else
			{
				// The transparent shader is set before fading so that alpha 0.2 can show;
				// materials outside the list fade without a shader change.
				if( m_rMaterialList.Contains( rRenderer.material ) )
					rRenderer.material.shader = m_rVertexLitZ;
					
				iTween.Stop( rRenderer.gameObject );
				iTween.FadeTo( rRenderer.gameObject, iTween.Hash( 
						"alpha"		, 0.2f,
						"easetype"	, iTween.EaseType.linear,
						"time"		, 0.3f
					));			
			}
		}
	}
	
	public void OnFadeEnd( Renderer rRenderer )
	{
		if( rRenderer == null )
			return;
		
		if( rRenderer.material == null )
			return;
		
		if( m_rMaterialList.Contains( rRenderer.material ) == false )
			return;			
		
		rRenderer.material.shader = m_rDiffuse;
	}
	
	public void Destruction( object rObject )
	{
		// Sinks the building by its mesh bounds' z size over 1 second; OnActionEnd runs when the
		// move ends.
		ActionMove	rActionMove	= ActionMove.Create( this.transform.position, this.transform.position-Vector3.up*m_rMeshBounds.size.z, 1.0f );
		rActionMove.OnActionEnd	= new ActionBase.Callback(OnActionEnd);
		Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction",  m_rOwner.Id, m_rOwner.Id, rActionMove, 0 );
		Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction",  m_rOwner.Id, m_rOwner.Id, ActionShake.Create( new Vector3(0.02f,0,0.02f), 1.0f ), 0 );

		collider.enabled	= false;
		
		if( gameObject.name == "LM00" || gameObject.name == "LM01" )
		{
			// LM00 falling shows the board for team 1, LM01 for team 0.
			int	iTeamId	= (gameObject.name == "LM00") ? 1 : 0;
			Singleton<PlayerData>.Ref.Game.DisplayScoreBoard( iTeamId );
		}
		
		Instantiate(Resources.Load("Objects/Fx/F03"), this.transform.position+Vector3.up*0.2f, this.transform.rotation);
		Singleton<SoundSystem>.Ref.PlaySFX( (int)SoundType.BUILDING_BREAK, this.transform.position );
	}
	
	public void OnActionEnd( GObject rGObject )
	{
		Singleton<GObjectSystem>.Ref.RemoveGObject( m_rOwner );

		if( gameObject.name == "LM00" || gameObject.name == "LM01" )
			return;
		
		if( PhotonNetwork.isMasterClient == true )
		{
			// The integer range is 0 to 19; 4, 18 and 19 become 17, so 17 comes up 4 times in 20
			// and every other id from 0 to 16 once in 20.
			int	iId	= Random.Range(0, 20);
			if( iId == 4 || iId > 17 )	iId	= 17;
		
			Vector3 vPos = this.transform.position;
			vPos.y = FuncUtil.GetGroundHeight( vPos.x, vPos.z ) + Singleton<TableSystem>.Ref.ItemTable[iId].m_fGroundOffset;
		
			// The item stands at ground height plus its table offset; id 17 gets 40 as the last
			// argument, every other id 1.
			PhotonNetwork.InstantiateSceneObject( "Objects/Item/"+Singleton<TableSystem>.Ref.ItemTable[iId].m_strName, vPos, Quaternion.identity, 0, 
					new object[] { GObjectType.GOT_ITEM, -1, int.MaxValue, (iId==17)?40:1 } );
		}
	}
}

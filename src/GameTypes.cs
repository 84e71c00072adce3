/*
 * Shared enums and small types that the rest of the game keys on: kinds of game object, factions,
 * component kinds, versus modes, lobby battle tabs, touch phases, sound-effect ids, and a flags
 * enum of physics layers. With no explicit values, most members number from 0 in order of
 * declaration, so inserting or reordering a member shifts every later value. LayerMaskType and
 * SoundType fix their values, and LayerNameMask pairs a layer's name with its mask.
 */
using System;

public enum GObjectType
{
	GOT_PLAYER,
	GOT_OTHERPLAYER,
	GOT_NPC,
	GOT_BUILDING,
	GOT_ITEM,
	GOT_AMMO,
	GOT_FX,
	GOT_CAMERA,
}

public enum FactionType
{
	FT_NEUTRAL,
	FT_FRIENDLY,
	FT_HOSTILE,
}

/// <summary>
/// Twenty-three kinds numbered 0 to 22 in the order listed, so a new kind added anywhere but the
/// end renumbers those after it.
/// </summary>
public enum CompType
{
	CT_ACTION,
	CT_AI,
	CT_AMMO,
	CT_ANIMATION,
	CT_BUILDING,
	CT_COMBAT,
	CT_COMBATTEXT,
	CT_COMBO,
	CT_CONTROLLER,
	CT_EQUIPMENT,
	CT_FSM,
	CT_FX,
	CT_HEALTH,
	CT_ITEM,
	CT_NETWORK,
	CT_NPCCOMBO,
	CT_PHYSICS,
	CT_ROBOT,
	CT_SCORE,
	CT_SHADOW,
	CT_SOUND,
	CT_TEAMTAG,
	CT_TRIGGER,
}

// The destruction modes stay consecutive: UIPvPListItem steps through them.
public enum VersusType
{
	/// <summary>
	/// NONE is 0 and so is the default of an unset VersusType field; counting on from it,
	/// VT_DESTRUCTION_1VS1 is 4, 2VS2 is 5 and 3VS3 is 6.
	/// </summary>
	NONE,
	VT_BASIC,
	VT_COLISEUM_1VSAI,
	VT_COLISEUM_FFA,
	VT_DESTRUCTION_1VS1,
	VT_DESTRUCTION_2VS2,
	VT_DESTRUCTION_3VS3,
	VT_BOSS_COOP,
}

// The lobby's battle tabs.
public enum BattleType
{
	BT_COLISEUM,
	BT_DESTRUCTION,
}

public enum InputEventType
{
	IET_BEGAN,
	IET_MOVED,
	IET_ENDED,
}

// One bit for each layer that PhysicsSystem names.
[Flags]
public enum LayerMaskType
{
	LMT_NONE                      = 0,
	LMT_DEFAULT                   = 1 << 0,
	LMT_GROUND                    = 1 << 1,
	LMT_BUILDING                  = 1 << 2,
	LMT_FRIENDLY_LANDMARK         = 1 << 3,
	LMT_HOSTILE_LANDMARK          = 1 << 4,
	LMT_PLAYER_BODY               = 1 << 5,
	LMT_PLAYER_PARTS              = 1 << 6,
	LMT_FRIENDLY_OTHERPLAYER_BODY = 1 << 7,
	LMT_HOSTILE_OTHERPLAYER_BODY  = 1 << 8,
	LMT_NPC_BODY                  = 1 << 9,
	LMT_NPC_PARTS                 = 1 << 10,
	LMT_NPC_TRIGGER               = 1 << 11,
	LMT_ITEM_TRIGGER              = 1 << 12,
	/// <summary>
	/// 1 &lt;&lt; 13 is 8192, so this is 8191: bits 0 through 12 set, every flag above and no
	/// other.
	/// </summary>
	LMT_ALL                       = (1 << 13) - 1,
}

/// <summary>
/// One layer name with the mask bit that goes with it.
/// </summary>
public class LayerNameMask
{
	public string m_strLayerName;
	public LayerMaskType m_eLayerMask;
}

// Sound-effect ids: the SoundIds of the sound table's ST_SFX group.
public enum SoundType
{
	/// <summary>
	/// The values are fixed and have gaps, so they cannot be stepped through by adding one, and
	/// casting an unlisted id such as 5 gives an unnamed value.
	/// </summary>
	DAMAGED                = 4,
	SFX_STANDUP            = 7,
	ST_PLYAER_JUMP         = 8,
	LAND                   = 9,
	ST_NPC_SHIELD_BACK     = 10,
	ST_PLYAER_LIGHTDAMAGED = 11,
	ST_PLYAER_CRUSH        = 12,
	BUILDING_HIT           = 13,
	BUILDING_BREAK         = 14,
	TRIGGER_DAMAGED        = 19,
}

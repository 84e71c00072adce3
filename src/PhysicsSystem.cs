/*
 * Builds the collision matrix from a list of layers, each with a flag and a mask of the layers it
 * should touch. Init registers the layers in a fixed order through AddLayerNameMask. That method
 * compares each new layer only against the ones registered before it, and tells Physics to ignore
 * every pair the new layer's mask leaves out. Because of this the order in Init matters, and only
 * the later layer's mask decides a pair.
 */
using UnityEngine;
using System.Collections.Generic;


public class PhysicsSystem : Singleton<PhysicsSystem>
{
    //------------------------------------------
    private List<LayerNameMask> m_rLayerNameMaskList = new List<LayerNameMask>();


    //------------------------------------------
    public override void Init()
    {
        // Default goes first with an empty aware mask, but the list is empty at that moment, so no
        // pair is ignored here; later layers decide whether they meet Default.
        AddLayerNameMask("Default",                   LayerMaskType.LMT_DEFAULT,                  LayerMaskType.LMT_NONE);
        AddLayerNameMask("Ground",                    LayerMaskType.LMT_GROUND,                   LayerMaskType.LMT_PLAYER_BODY | LayerMaskType.LMT_NPC_BODY);
        AddLayerNameMask("Building",                  LayerMaskType.LMT_BUILDING,                 LayerMaskType.LMT_PLAYER_BODY | LayerMaskType.LMT_PLAYER_PARTS);
        AddLayerNameMask("FriendlyLandmark",          LayerMaskType.LMT_FRIENDLY_LANDMARK,        LayerMaskType.LMT_PLAYER_BODY | LayerMaskType.LMT_NPC_PARTS | LayerMaskType.LMT_NPC_TRIGGER);
        AddLayerNameMask("HostileLandmark",           LayerMaskType.LMT_HOSTILE_LANDMARK,         LayerMaskType.LMT_PLAYER_BODY | LayerMaskType.LMT_PLAYER_PARTS);
        AddLayerNameMask("PlayerBody",                LayerMaskType.LMT_PLAYER_BODY,              LayerMaskType.LMT_GROUND | LayerMaskType.LMT_BUILDING | LayerMaskType.LMT_FRIENDLY_LANDMARK | LayerMaskType.LMT_HOSTILE_LANDMARK | LayerMaskType.LMT_FRIENDLY_OTHERPLAYER_BODY | LayerMaskType.LMT_HOSTILE_OTHERPLAYER_BODY | LayerMaskType.LMT_NPC_BODY | LayerMaskType.LMT_NPC_PARTS | LayerMaskType.LMT_NPC_TRIGGER | LayerMaskType.LMT_ITEM_TRIGGER);
        AddLayerNameMask("PlayerParts",               LayerMaskType.LMT_PLAYER_PARTS,             LayerMaskType.LMT_BUILDING | LayerMaskType.LMT_HOSTILE_LANDMARK | LayerMaskType.LMT_HOSTILE_OTHERPLAYER_BODY | LayerMaskType.LMT_NPC_BODY);
        AddLayerNameMask("FriendlyOtherPlayerBody",   LayerMaskType.LMT_FRIENDLY_OTHERPLAYER_BODY, LayerMaskType.LMT_PLAYER_BODY);
        AddLayerNameMask("HostileOtherPlayerBody",    LayerMaskType.LMT_HOSTILE_OTHERPLAYER_BODY,  LayerMaskType.LMT_PLAYER_BODY | LayerMaskType.LMT_PLAYER_PARTS);
        AddLayerNameMask("NpcBody",                   LayerMaskType.LMT_NPC_BODY,                 LayerMaskType.LMT_GROUND | LayerMaskType.LMT_PLAYER_BODY | LayerMaskType.LMT_PLAYER_PARTS);
        AddLayerNameMask("NpcParts",                  LayerMaskType.LMT_NPC_PARTS,                LayerMaskType.LMT_FRIENDLY_LANDMARK | LayerMaskType.LMT_PLAYER_BODY);
        AddLayerNameMask("NpcTrigger",                LayerMaskType.LMT_NPC_TRIGGER,              LayerMaskType.LMT_PLAYER_BODY);
        AddLayerNameMask("ItemTrigger",               LayerMaskType.LMT_ITEM_TRIGGER,             LayerMaskType.LMT_PLAYER_BODY);
    }

    public override void Clear()
    {
        // Only the list is emptied; collision pairs already ignored in Physics stay ignored.
        m_rLayerNameMaskList.Clear();
    }

    public void AddLayerNameMask(string strLayerName, LayerMaskType eLayerMask, LayerMaskType eAwareLayerMask)
    {
        // Every flag except those the layer should meet; for example Ground's mask keeps
        // PlayerBody and NpcBody, so Default and Building fall in the ignore set.
        LayerMaskType eIgnoreMask = LayerMaskType.LMT_ALL & ~eAwareLayerMask;

        // The new layer is not yet in the list, so its collisions with itself are left unchanged.
        for(int i = 0; i < m_rLayerNameMaskList.Count; i++)
        {
            if((eIgnoreMask & m_rLayerNameMaskList[i].m_eLayerMask) > LayerMaskType.LMT_NONE)
            {
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer(strLayerName), LayerMask.NameToLayer(m_rLayerNameMaskList[i].m_strLayerName), true);
            }
        }

        LayerNameMask rLayerNameMask;
        rLayerNameMask = new LayerNameMask();
        rLayerNameMask.m_strLayerName = strLayerName;
        rLayerNameMask.m_eLayerMask   = eLayerMask;
        m_rLayerNameMaskList.Add(rLayerNameMask);
    }
}

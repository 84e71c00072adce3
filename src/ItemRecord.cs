/*
 * Plain data holder for one item's settings. Nothing in it fills or checks the fields, and the
 * trailing notes name which item kind and table column each value belongs to.
 */
using UnityEngine;


public class ItemRecord
{
    public int                 m_iId;
    public string              m_strName;
    public char                m_chComboKey;
    public float               m_fGroundOffset;
    public CompItem.ItemType   m_eType;
    public float               m_fPower;               // Weapon<Power>, Armor<Power>, Accessory<Power>
    public float               m_fAssaultRadius;       // Weapon<AssaultRadius>
    public float               m_fReloadTime;          // Weapon<ReloadTime>
    public int                 m_iAmmoTid;             // Weapon<AmmoTID>
    public int                 m_iAmmoCount;           // Weapon<MaxAmmoCount>
    public int                 m_iSoundTid;            // Weapon<Sound>
}

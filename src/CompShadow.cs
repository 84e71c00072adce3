/*
 * Keeps a shadow prefab under the object and keeps the object over ground. Start parents the
 * prefab to the object. On each Update where the position moved, a line cast on the Ground layer
 * runs from 1 m above to 10 m below. A hit moves the shadow 0.01 m above the hit point and
 * remembers the position; a miss puts the object back at the last remembered one.
 */
using UnityEngine;

public class CompShadow : CompBase
{
    private GameObject                  m_rShadow = null;
    private Vector3                     m_rMovablePos = Vector3.zero;
    private int                         m_iLayerMask = -1;

    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompShadow.Enable", Enable);
    }

    protected override void Awake()
    {
        base.Awake();

        m_iLayerMask = 1 << LayerMask.NameToLayer("Ground");
    }

    private void Start()
    {
        m_rShadow = (GameObject)Instantiate(Resources.Load("Objects/Misc/P00"), transform.position + Vector3.up * 0.01f, Quaternion.Euler(-90.0f, 0.0f, 0.0f));
        m_rShadow.transform.parent = transform;
    }

    private void Update()
    {
        Vector3 v3CurPos = transform.position;
        if (v3CurPos == m_rMovablePos)
        {
            return;
        }

        RaycastHit rHitInfo;
        if (Physics.Linecast(v3CurPos + Vector3.up, v3CurPos - Vector3.up * 10.0f, out rHitInfo, m_iLayerMask) == true)
        {
            if (m_rOwner.Type == GObjectType.GOT_PLAYER)
            {
                Singleton<MessageSystem>.Ref.SendMessage("CompCombat.MoveTarget", m_rOwner.Id, m_rOwner.Id, v3CurPos);
            }

            m_rShadow.transform.position = rHitInfo.point + Vector3.up * 0.01f;
            m_rMovablePos = v3CurPos;
        }
        else
        {
            // For example, a move past the ground's edge is undone here; Enable(false) stops this
            // check.
            transform.position = m_rMovablePos;
        }
    }

    public void Enable(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        enabled = (bool)rObject;
    }
}

/*
 * Shows floating combat text over a fighter or building. A hit reported through the owner's
 * "CompCombatText.Display" message is sent on by the owning client as a buffered RPC. Each client
 * then shows the text only if its local player dealt or took the hit. Labels come from an object
 * pool parented under the CombatTextPanel, rise and fade over one second, and go back to the pool
 * through an iTween completion callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CompCombatText : CompBase
{
    private List<GameObject> m_rCombatTextList = new List<GameObject>();
    /// <summary>
    /// Anchor that the label follows on screen; owner types not handled in Awake leave it null.
    /// </summary>
    private Transform m_rTarget;
    private ObjectPool m_rObjectPool;

    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompCombatText.Display", Display);
    }

    protected override void Awake()
    {
        base.Awake();

        // Create combat text to attacher's transform
        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_OTHERPLAYER:
            case GObjectType.GOT_NPC:
                m_rTarget = FuncUtil.GetTransformByName(gameObject, "HealthBar");
                break;
            case GObjectType.GOT_BUILDING:
                m_rTarget = transform;
                break;
        }
        
        // Pool factory: each new label starts fully transparent, so it stays hidden until Pop
        // fades it in.
        m_rObjectPool = new ObjectPool(GameObject.Find("CombatTextPanel").transform, delegate(object rUserData)
        { 
            GameObject rObject = (GameObject)GameObject.Instantiate(Resources.Load("UI/Play/C00"));
            TweenAlpha.Begin(rObject, 0f, 0f);
            return rObject;
        });        
    }

    private void OnDestroy()
    {
        for (int i = 0; i < m_rCombatTextList.Count; i++)
        {
            // Skips entries already destroyed elsewhere, which Unity compares equal to null.
            if (m_rCombatTextList[i] == null)
            {
                continue;
            }

            GameObject.Destroy(m_rCombatTextList[i]);
        }        
        m_rCombatTextList.Clear();
    }

    public void Display(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        // { assaulter view id, assaulted view id, text }, passed on as the RPC's arguments.
        object[] rData = (object[])rObject;

        // Only the owning client sends, so each hit is broadcast once; AllBuffered also replays it
        // to players who join later.
        if (m_rOwner.PhotonView.isMine == true)
        {
            m_rOwner.PhotonView.RPC("Display", PhotonTargets.AllBuffered, rData);
        }
    }

    [RPC]
    void Display(int iAssaulterId, int iAssaultedId, string strText, PhotonMessageInfo rMessageInfo)
    {
        if (iAssaulterId == Singleton<PlayerData>.Ref.Player.ViewId ||
            iAssaultedId == Singleton<PlayerData>.Ref.Player.ViewId)
        {
            // White when the local player is the attacker, red when the local player was hit.
            StartCoroutine(Pop(strText, iAssaulterId == Singleton<PlayerData>.Ref.Player.ViewId ? Color.white : new Color(1.0f, 0.0f, 0.0f)));
        }
    }

    public IEnumerator Pop(string strText, Color rColor)
    {
        // Create combat text game object
        GameObject rCombatText = m_rObjectPool.Pop(null);
        rCombatText.GetComponent<WorldToScreen>().Target = m_rTarget;

        Transform rText = FuncUtil.GetTransformByName(rCombatText, "CombatText");
        // A pooled label keeps the offset left by its last rise, so it is reset before reuse.
        rText.localPosition = Vector3.zero;

        rText.GetComponent<UILabel>().text = strText;
        rText.GetComponent<UILabel>().color = rColor;

        // Send to list for management
        if (!m_rCombatTextList.Contains(rCombatText))
            m_rCombatTextList.Add(rCombatText);

        // Animation
        iTween.MoveBy(rText.gameObject, iTween.Hash("y", 0.2f, "easetype", iTween.EaseType.easeOutCirc,
            "time", 1.0f, "oncompletetarget", gameObject, "oncomplete", "Push", "oncompleteparams", rCombatText));
        // Timing: fade in over 0.2 s, hold, then start fading out at 0.8 s. The label is
        // transparent at 1.0 s, just as the 1 s rise ends and its Push callback returns it to the
        // pool.
        TweenAlpha.Begin(rCombatText, 0.2f, 1f);
        yield return new WaitForSeconds(0.8f);
        TweenAlpha.Begin(rCombatText, 0.2f, 0f);
    }

    public void Push(GameObject rCombatText)
    {
        // Called by name through the iTween "oncomplete" setting, with the label as its parameter.
        m_rObjectPool.Push(rCombatText);
    }
}

/*
 * Holds the queue of combo animation names an NPC will play. AddComboKey picks a group of combos
 * for a key from the table, refills the queue, and plays the first entry at once. Later reads of
 * NextCombo pop the remaining entries in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompNpcCombo : CompBase 
{
    private List<string> m_rNpcComboList = new List<string>();

    /// <summary>
    /// Reading removes the head of the queue, and an empty queue gives an empty string.
    /// </summary>
    public string NextCombo
    {
        get
        {
            string strCombo = string.Empty;
            if (m_rNpcComboList.Count > 0)
            {
                strCombo = m_rNpcComboList[0];
                m_rNpcComboList.RemoveAt(0);
            }
            return strCombo;
        }
    }

    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompNpcCombo.AddComboKey", AddComboKey);
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void AddComboKey(object rObject)
    {
        if (rObject == null)
        {
            return;
        }
        char chComboKey = (char)rObject;

        Dictionary<int, Dictionary<int, NpcComboRecord>> rNpcComboGroup = Singleton<TableSystem>.Ref.NpcComboTable[chComboKey];
        // The upper bound is exclusive, so this rolls 0..Count+1, and both out-of-range rolls fall
        // back to group 0. With 3 groups, group 0 has a 3/5 chance and each other group 1/5. Group
        // keys are expected to be 0..Count-1.
        int iGroupOrder = Random.Range(0, rNpcComboGroup.Count + 2);
        if (iGroupOrder >= rNpcComboGroup.Count)
        {
            iGroupOrder = 0;
        }

        m_rNpcComboList.Clear();
        foreach (KeyValuePair <int, NpcComboRecord> rNpcComboPair in rNpcComboGroup[iGroupOrder])
        {
            m_rNpcComboList.Add(rNpcComboPair.Value.m_strName);
        }

        Singleton<MessageSystem>.Ref.SendMessage("CompAnimation.CrossFade", m_rOwner.Id, m_rOwner.Id, NextCombo);
    }
}

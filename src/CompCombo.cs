/*
 * Turns attack key presses into combo animations. Awake loads every combo string from the combo
 * table into a character trie, and AddComboKey matches the most recent keys against it. Once a
 * combo starts, the owner enters the assault state. While that animation plays, one more key
 * pressed inside its frame window extends the string. OnComboEnd runs when the animation ends and
 * either plays the longer combo or clears back to standing.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompCombo : CompBase
{
    private CompAnimation m_rCompAnimation;
    private bool m_bComboStarted;
    private bool m_bComboAppended;
    private ComboNode m_rRootNode = new ComboNode();

    private string m_strCurCombo = string.Empty;
    private int m_iComboStartFrame = -1;
    /// <summary>
    /// Frame window [start, end) of the current combo animation in which one more key is accepted.
    /// </summary>
    private int m_iComboEndFrame = -1;

    private struct ComboKey
    {
        public char m_chKey;
        public float m_fTime;
    }

    /// <summary>
    /// Timed presses gathered until a combo starts; emptied only by Clear.
    /// </summary>
    private List<ComboKey> m_rComboKeyList = new List<ComboKey>();

    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompCombo.AddComboKey", AddComboKey);
        m_rOwner.AddMessageListener("CompCombo.Clear", Clear);
    }

    protected override void Awake()
    {
        base.Awake();

        // Create combo table
        foreach (var rPair in Singleton<TableSystem>.Ref.ComboTable)
        {
            AddCombo(rPair.Value.m_strName, rPair.Value.m_strCombo);
        }
    }

    void Start()
    {
        // Get component instances
        m_rCompAnimation = m_rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
    }

    public void OnComboEnd(GObject rGObject)
    {
        if (!m_bComboStarted)
        {
            return;
        }

        // When no key was appended the string is unchanged, so the lookup can name the animation
        // already playing, and the combo ends instead of repeating.
        string strAnimName = GetAnimNameByCombo(m_strCurCombo);

        if (strAnimName != m_rCompAnimation.AnimName)
        {
            SetNextAnimation(strAnimName);
        }
        else
        {
            SetNextAnimation("None");
        }
    }

    private void AddCombo(string strName, string strCombo)
    {
        ComboNode rNode = m_rRootNode;

        foreach (char chKey in strCombo)
        {
            rNode = rNode.AddChild(chKey);
        }

        // Two table rows with the same combo string share this node, so the later name wins. A
        // node can be a leaf and still have children, as with "PP" and "PPK".
        rNode.m_strName = strName;
        rNode.m_bLeaf = true;
    }

    private string GetAnimNameByCombo(string strCombo)
    {
        ComboNode rNode = m_rRootNode;

        for (int i = 0; i < strCombo.Length; i++)
        {
            rNode = rNode.FindChild(strCombo[i]);

            if (rNode == null)
            {
                break;
            }
        }

        // Only a full path ending on a leaf counts: a prefix of a combo, an unknown key or the
        // empty string all yield "None".
        return rNode == null ? "None" : rNode.m_bLeaf ? rNode.m_strName : "None";
    }

    private void SetNextAnimation(string strAnimName)
    {
        if (strAnimName != "None")
        {
            m_bComboAppended = false;

            m_rCompAnimation.CrossFade(strAnimName);
            m_iComboStartFrame = m_rCompAnimation.EventStartFrame;
            m_iComboEndFrame = m_rCompAnimation.EndFrame;

            CompAnimation rAnimation = m_rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);

            // Removing before adding keeps exactly one subscription across repeated combo steps.
            rAnimation.OnAnimEnd -= OnComboEnd;
            rAnimation.OnAnimEnd += OnComboEnd;

            // Send to assault component to locomotion animation
            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
                StateAssault.Ref, 0.0f);
        }
        else
        {
            Clear(null);
        }
    }

    public void AddComboKey(object rObject)
    {
        if (!m_bComboStarted)
        {
            ComboKey rComboKey;
            // The message payload must be a boxed char.
            rComboKey.m_chKey = (char)rObject;
            rComboKey.m_fTime = Time.time;
            m_rComboKeyList.Add(rComboKey);

            // Tries suffixes from the oldest in-window key down to the last key alone, and keeps
            // the first one that is a combo. With presses P at 0.0 s, P at 0.6 s and K at 0.8 s,
            // the first press is skipped, then "PK" is tried, then "K".
            for (int i = 0; i < m_rComboKeyList.Count; i++)
            {
                // The string starts at the oldest key within 0.5 s of the last one, so a stale
                // press is left out.
                if (m_rComboKeyList[m_rComboKeyList.Count - 1].m_fTime - m_rComboKeyList[i].m_fTime <
                    0.5f)
                {
                    m_strCurCombo = string.Empty;

                    for (int j = i; j < m_rComboKeyList.Count; j++)
                    {
                        m_strCurCombo += m_rComboKeyList[j].m_chKey;
                    }

                    string strAnimName = GetAnimNameByCombo(m_strCurCombo);

                    if (strAnimName != "None")
                    {
                        m_bComboStarted = true;
                        SetNextAnimation(strAnimName);
                        break;
                    }
                }
            }
        }
        else if(m_rCompAnimation.CurrentFrame >= m_iComboStartFrame && m_rCompAnimation.CurrentFrame < m_iComboEndFrame &&
            !m_bComboAppended)
        {
            // Once a combo has started, at most one key per animation is appended, and only while
            // the current frame is inside the window; other presses are dropped.
            m_bComboAppended = true;
            m_strCurCombo += (char)rObject;
        }
    }

    public void Clear(object rObject)
    {
        // Before a combo starts this returns at once, so presses that matched nothing stay in the
        // key list.
        if (!m_bComboStarted)
        {
            return;
        }

        m_bComboStarted = m_bComboAppended = false;
        m_strCurCombo = string.Empty;
        m_rComboKeyList.Clear();

        CompAnimation rAnimation = m_rOwner.GetComponent<CompAnimation>(CompType.CT_ANIMATION);

        rAnimation.OnAnimEnd -= OnComboEnd;

        Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id,
        StateStand.Ref, 0.0f);
    }

    private class ComboNode : Dictionary<char, ComboNode>
    {
        public string m_strName;
        public bool m_bLeaf;

        public ComboNode()
        {
            // Non-leaf nodes keep "None", the same marker that GetAnimNameByCombo and
            // SetNextAnimation test for.
            m_strName = "None";
            m_bLeaf = false;
        }

        ~ComboNode()
        {
            Clear();
        }

        public ComboNode AddChild(char chKey)
        {
            // Returns the existing child, so shared prefixes reuse one branch.
            if (ContainsKey(chKey))
            {
                return this[chKey];
            }

            ComboNode rNode = new ComboNode();
            Add(chKey, rNode);

            return rNode;
        }

        public ComboNode FindChild(char chKey)
        {
            if (ContainsKey(chKey))
            {
                return this[chKey];
            }

            return null;
        }
    }    
}

/*
 * Forwards Unity trigger enter, stay and exit events to MessageSystem as named messages, passing
 * the configured sender and receiver ids and the other collider.
 */
using UnityEngine;


public class TriggerSender : MonoBehaviour
{
    //----------------------------------
    public string m_strEnterMsg = string.Empty;
    public string m_strStayMsg  = string.Empty;
    public string m_strExitMsg  = string.Empty;

    public int m_iSenderId   = int.MaxValue;
    public int m_iReceiverId = int.MaxValue;


    private void OnTriggerEnter(Collider rCollider)
    {
        // An empty message name turns that event off, so only events given a name are sent.
        if (!m_strEnterMsg.Equals(string.Empty))
        {
            Singleton<MessageSystem>.Ref.SendMessage(m_strEnterMsg, m_iSenderId, m_iReceiverId, rCollider, 0.0f);
        }
    }

    private void OnTriggerStay(Collider rCollider)
    {
        // OnTriggerStay fires on each physics step while the colliders overlap, so this message
        // repeats for as long as they do.
        if (!m_strStayMsg.Equals(string.Empty))
        {
            Singleton<MessageSystem>.Ref.SendMessage(m_strStayMsg, m_iSenderId, m_iReceiverId, rCollider, 0.0f);
        }
    }

    private void OnTriggerExit(Collider rCollider)
    {
        if (!m_strExitMsg.Equals(string.Empty))
        {
            Singleton<MessageSystem>.Ref.SendMessage(m_strExitMsg, m_iSenderId, m_iReceiverId, rCollider, 0.0f);
        }
    }
}

/*
 * Delivers named messages with an optional payload to game objects looked up by receiver id,
 * either at once or after a delay. Delayed messages wait in a list with an absolute due time that
 * Update checks every frame. RouteMessage drops a message whose receiver cannot be found.
 */
using System.Collections.Generic;
using UnityEngine;

public class Message
{
    public string m_strMessage;
    public int m_iSenderId;
    public int m_iReceiverId;
    public object m_rObject;
    public float m_fDelayTime;

    public Message(string strMessage, int iSenderId, int iReceiverId, object rObject, float fDelayTime)
    {
        m_strMessage = strMessage;
        m_iSenderId = iSenderId;
        m_iReceiverId = iReceiverId;
        m_rObject = rObject;
        m_fDelayTime = fDelayTime;
    }
}

public class MessageSystem : Singleton<MessageSystem> 
{
    private List<Message> m_rMessageList = new List<Message>();

    public override void Clear()
    {
        m_rMessageList.Clear();
    }

    private void Update()
    {
        if (m_rMessageList.Count > 0)
        {
            // Walking backwards keeps RemoveAt from shifting entries not yet visited; messages due
            // in the same frame are delivered newest-queued first.
            for (int i = m_rMessageList.Count - 1; i >= 0; --i)
            {
                if (m_rMessageList[i] == null)
                    continue;

                if (Time.time >= m_rMessageList[i].m_fDelayTime)
                {
                    RouteMessage(m_rMessageList[i]);
                    m_rMessageList.RemoveAt(i);
                }
            }
        }
    }

    public void SendMessage(string strMessage, int iSenderId, int iReceiverId, object rObject = null, float fDelayTime = 0.0f)
    {
        // A delay of zero or less routes at once. Otherwise the stored time is Time.time plus the
        // delay, so 2 seconds at time 10 becomes 12.
        if (fDelayTime > 0.0f)
        {
            m_rMessageList.Add(new Message(strMessage, iSenderId, iReceiverId, rObject, Time.time + fDelayTime));
        }
        else
        {
            RouteMessage(new Message(strMessage, iSenderId, iReceiverId, rObject, fDelayTime));
        }
    }

    public void DeleteMessage(string strMessage, int iSenderId, int iReceiverId, object rObject = null)
    {
        for (int i = m_rMessageList.Count - 1; i >= 0; --i)
        {
            // Removes every queued message whose four fields all match, with the payload compared
            // by reference.
            if (m_rMessageList[i].m_strMessage == strMessage && m_rMessageList[i].m_iSenderId == iSenderId && m_rMessageList[i].m_iReceiverId == iReceiverId && m_rMessageList[i].m_rObject == rObject)
                m_rMessageList.RemoveAt(i);
        }
    }

    private void RouteMessage(Message rMessage)
    {
        GObject rGObject = Singleton<GObjectSystem>.Ref.GetGObjectById(rMessage.m_iReceiverId);

        if (rGObject != null)
        {
            rGObject.Invoke(rMessage.m_strMessage, rMessage.m_rObject);
        }
    }
}

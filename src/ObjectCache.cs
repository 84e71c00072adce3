/*
 * Stores references by name: the first object added under a name wins, and looking up an unknown
 * name returns null instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectCache<T> where T : class
{
    public Dictionary<string, T> m_rObjectDic = new Dictionary<string, T>();

    public void AddObject(string strName, T rObject)
    {
        if (m_rObjectDic.ContainsKey(strName))
            return;

        m_rObjectDic.Add(strName, rObject);
    }

    public void RemoveObject(string strName)
    {
        if (!m_rObjectDic.ContainsKey(strName))
            return;

        m_rObjectDic.Remove(strName);   
    }

    public T GetObjectByName(string strName)
    {
        if (m_rObjectDic.ContainsKey(strName))
            return m_rObjectDic[strName];

        return null;
    }
}

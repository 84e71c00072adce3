/*
 * Recycles GameObjects through a stack. Push parks an object inactive under the current game's
 * transform with its local transform reset. Pop moves it under m_rParent, resets it and activates
 * it, first creating one with OnCreate when the stack is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
    public delegate GameObject Create(object rUserData);
    public Transform m_rParent;
    public Create OnCreate;

    public Stack<GameObject> m_rObjectStack = new Stack<GameObject>();

    public ObjectPool(Transform rParent, Create rCreate)
    {
        m_rParent = rParent;
        OnCreate = rCreate;
    }

    public void Allocate(object rUserData)
    {
        // New objects go through Push, so they are parked inactive just like returned ones. If
        // OnCreate returns null, nothing is pushed and Pop then throws on the empty stack.
        Push(OnCreate(rUserData));
    }

    public GameObject Pop(object rUserData = null)
    {
        if (m_rObjectStack.Count <= 0)
        {
            Allocate(rUserData);
        }

        GameObject rObject = m_rObjectStack.Pop();
        rObject.transform.parent = m_rParent;
        rObject.transform.localPosition = Vector3.zero;
        rObject.transform.localRotation = Quaternion.identity;
        rObject.transform.localScale = Vector3.one;
        rObject.SetActive(true);
        return rObject;
    }

    public void Push(GameObject rObject)
    {
        if (rObject == null)
            return;

        // PlayerData.Game must be set before any object is pushed.
        rObject.transform.parent = Singleton<PlayerData>.Ref.Game.transform;
        rObject.transform.localPosition = Vector3.zero;
        rObject.transform.localRotation = Quaternion.identity;
        rObject.transform.localScale = Vector3.one;
        rObject.SetActive(false);
        m_rObjectStack.Push(rObject);
    }
}

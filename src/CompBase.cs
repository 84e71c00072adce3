/*
 * Finds the owner GObject in Awake, then lets subclasses register their message listeners.
 */
using UnityEngine;

public class CompBase : MonoBehaviour {

	protected GObject m_rOwner;

	protected virtual void AddMessageListener () {
	}

	protected virtual void Awake () {
		m_rOwner = (GObject)gameObject.GetComponent("GObject");

		AddMessageListener ();
	}
}

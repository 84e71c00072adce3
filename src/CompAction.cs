/*
 * Runs its owner's actions on every physics step. RunAction starts an action with the owner and
 * adds it to the list. StopAction only queues an action; the queue is applied at the start of the
 * next FixedUpdate, so the list is not shortened during iteration. An action whose Update returns
 * true is queued for removal.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class CompAction : CompBase {

	private ActionBase m_rCurAction;
	public ActionBase CurAction {
		get {
			return m_rCurAction;
		}
		set {
			m_rCurAction = value;
		}
	}

	private List<ActionBase> m_rActionList = new List<ActionBase>();
	private List<ActionBase> m_rActionDelList = new List<ActionBase>();

	protected override void AddMessageListener () {
		m_rOwner.AddMessageListener ("CompAction.RunAction", RunAction); 
		m_rOwner.AddMessageListener ("CompAction.StopAction", StopAction); 
	}

	protected override void Awake () {
		base.Awake ();
	}

	void FixedUpdate () {
		// 실행하지 않을 Action 지우기
		if (m_rActionDelList.Count > 0) {
			for (int i=0; i<m_rActionDelList.Count; ++i) {
				if(m_rActionDelList[i] == null) {
					continue;
				}

				// Each queued entry removes only the first matching occurrence.
				for(int j=0; j<m_rActionList.Count; ++j) {
					if(m_rActionDelList[i] == m_rActionList[j]) {
						m_rActionList.RemoveAt(j);
						break;
					}
				}
			}
			m_rActionDelList.Clear ();
		}

		if (m_rActionList.Count > 0) {
			for(int i=0; i<m_rActionList.Count; ++i){
				if(m_rActionList[i] == null) {
					continue;
				}

				if(m_rActionList[i].Update ()){
					StopAction (m_rActionList[i]);
				}
			}
		}
	}

	public void RunAction (object rObject) {
		if (rObject == null) {
			return;
		}

		ActionBase rActionBase = (ActionBase)rObject;
		rActionBase.StartWithOwner (m_rOwner);
		m_rActionList.Add (rActionBase);
	}

	public void StopAction (object rObject) {
		if (rObject == null) {
			return;
		}
		ActionBase rActionBase = (ActionBase)rObject;
		// Duplicates may be queued; each one removes at most one entry.
		m_rActionDelList.Add (rActionBase);
	}
}

/*
 * Chains actions to run one after another by nesting pairs, so Actions(A, B, C) builds
 * Sequence(Sequence(A, B), C). Each sequence splits its progress at the first child's share of the
 * total duration and rescales it for whichever child is active. When progress first crosses the
 * split, the first child is stepped to 1 and stopped before the second runs.
 */
using System;
using System.Collections.Generic;

public class ActionSequence : ActionBase {

	protected float m_fSplitTime = 0f;			// 시간을 나눌 분기점
	protected int m_iLastActionIndex = 0;		// 이전 프레임 액션 인덱스
	protected ActionBase[] m_rActions = new ActionBase[2];

	public ActionSequence () {
	}

	~ActionSequence () {
		m_rActions [0] = null;
		m_rActions [1] = null;
	}

	public static ActionBase Actions (params ActionBase[] rActionList) {
		// An empty list gives null, and a single action comes back unwrapped.
		if(rActionList.Length <= 0) {
			return null;
		}

		ActionBase rReturn = rActionList[0];
		for(int i=1; i<rActionList.Length; ++i){
			rReturn = Create(rReturn, rActionList[i]);
		}

		return rReturn;
	}

	public static ActionBase Actions (List<ActionBase> rActionList) {
		if(rActionList.Count <= 0) {
			return null;
		}
		
		ActionBase rReturn = rActionList[0];
		for(int i=1; i<rActionList.Count; ++i){
			rReturn = Create(rReturn, rActionList[i]);
		}
		
		return rReturn;
	}
	
	public static ActionSequence Create (ActionBase rAction1, ActionBase rAction2) {
		if(rAction1 == null || rAction2 == null) {
			return null;
		}

		ActionSequence rReturn = new ActionSequence ();
		rReturn.Init (rAction1, rAction2);
		return rReturn;
	}
	
	public void Init (ActionBase rAction1, ActionBase rAction2) {
		base.Init (rAction1.DurationTime+rAction2.DurationTime);
		m_rActions [0] = rAction1;
		m_rActions [1] = rAction2;
		// Split point in progress terms: child durations of 1 and 3 give 0.25.
		m_fSplitTime = rAction1.DurationTime/m_fDurationTime;
		// -1 means no child has run yet, so the first child is still finished off if progress
		// jumps straight past the split.
		m_iLastActionIndex = -1;
	}

	public override void Step (float fStepTime) {
		if (m_rOwner == null) {
			return;
		}

		int iCurrentActionIndex = 0;
		float fNormalizedStepTime = 0f;
		if (fStepTime < m_fSplitTime) {
			iCurrentActionIndex = 0;
			fNormalizedStepTime = MathUtil.Equals (m_fSplitTime, 0f) ? 1f : fStepTime/m_fSplitTime;
		}else {
			iCurrentActionIndex = 1;
			// With a split of 0.25, progress 0.625 maps to (0.625-0.25)/0.75 = 0.5 of the second
			// child. A split of 1 gives 1 instead of dividing by zero.
			fNormalizedStepTime = MathUtil.Equals (m_fSplitTime, 1f) ? 1f : (fStepTime-m_fSplitTime)/(1f-m_fSplitTime);
		}

		if (iCurrentActionIndex == 1) {
			if(m_iLastActionIndex == -1 || 
			   m_iLastActionIndex == 0) {
				m_rActions[0].Step (1f);
				m_rActions[0].Stop();
			}
		}

		m_rActions [iCurrentActionIndex].Step (fNormalizedStepTime);
		m_iLastActionIndex = iCurrentActionIndex;
	}

	public override void StartWithOwner (GObject rOwner) {
		base.StartWithOwner (rOwner);

		m_rActions [0].StartWithOwner (rOwner);
		m_rActions [1].StartWithOwner (rOwner);
	}
}

/*
 * Runs a per-object state machine in which a state change normally waits until the frame's Update.
 * The current state gets OnUpdate first; then any pending state replaces it through OnExit and
 * OnEnter. ImmediatelyChangeState swaps at once and drops any pending change. StateMsg forwards a
 * nudge to the current state.
 */
using UnityEngine;

public class CompFSM : CompBase
{
    // data
    StateBase m_rCurState;

    /// <summary>
    /// This holds the state that the next Update will enter. If ChangeState is called several times
    /// in one frame, only the last call takes effect.
    /// </summary>
    StateBase m_rNextState;

    // propertys
    public StateBase CurState
    {
        get { return m_rCurState; }
    }

    // messages
    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompFSM.ChangeState", new GObject.Callback(ChangeState));
        m_rOwner.AddMessageListener("CompFSM.ImmediatelyChangeState", new GObject.Callback(ImmediatelyChangeState));
        m_rOwner.AddMessageListener("CompFSM.StateMsg", new GObject.Callback(StateMsg));
    }

    // methods
    protected override void Awake()
    {
        base.Awake();

        // The start state is only queued here. The first Update enters it with no OnExit call,
        // because there is no current state yet.
        ChangeState(StateStand.Ref);
    }

    void Update()
    {
        if (m_rCurState != null)
        {
            m_rCurState.OnUpdate(m_rOwner);
        }

        if (m_rNextState != null)
        {
            if (m_rCurState != null)
            {
                m_rCurState.OnExit(m_rOwner);
            }

            m_rCurState = m_rNextState;
            m_rNextState = null;

            m_rCurState.OnEnter(m_rOwner);
        }
    }

    public void ChangeState(object rObject)
    {
        // The change is deferred, so the state running now finishes this frame's OnUpdate before
        // it exits.
        m_rNextState = (StateBase)rObject;
    }

    public void ImmediatelyChangeState(object rObject)
    {
        if (m_rCurState != null)
        {
            m_rCurState.OnExit(m_rOwner);
        }

        m_rCurState = (StateBase)rObject;
        m_rNextState = null;

        m_rCurState.OnEnter(m_rOwner);
    }

    public void StateMsg(object rObject)
    {
        if (m_rCurState == null)
        {
            return;
        }

        m_rCurState.OnMsg(m_rOwner);
    }
}

/// <summary>
/// Runs a timed action for one owner: Init sets the duration, StartWithOwner binds the owner, and
/// each Update adds frame time and passes a 0–1 progress to Step, which fires OnActionEnd once at
/// 1.
/// </summary>
public class ActionBase
{
    protected GObject m_rOwner;
    protected float m_fDurationTime;
    protected float m_fElapsedTime;
    public Callback OnActionEnd;

    public ActionBase()
    {
    }

    public float DurationTime { get { return m_fDurationTime; } }

    public void Init(float fDurationTime)
    {
        m_fDurationTime = fDurationTime;
    }

    public bool Update()
    {
        m_fElapsedTime += UnityEngine.Time.deltaTime;
        // Progress is clamped to 0–1. The 0.0001 floor stops a zero duration from dividing by
        // zero, so such an action completes on its first Update with nonzero frame time.
        float fStepTime = UnityEngine.Mathf.Max(0, UnityEngine.Mathf.Min(1, m_fElapsedTime / UnityEngine.Mathf.Max(m_fDurationTime, 0.0001f)));
        Step(fStepTime);
        return fStepTime >= 1;
    }

    public virtual void StartWithOwner(GObject rOwner)
    {
        m_rOwner = rOwner;
    }

    public void Stop()
    {
        m_rOwner = null;
    }

    public virtual void Step(float fStepTime)
    {
        if (OnActionEnd != null && fStepTime >= 1)
        {
            OnActionEnd(m_rOwner);
            OnActionEnd = null;
        }
    }

    public delegate void Callback(GObject rGObject);
}

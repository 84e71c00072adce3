/*
 * Gives an effect object a table-driven lifetime after which it removes its owner. A lifetime of
 * zero or less keeps it forever. The Resume message restarts the countdown from the full lifetime,
 * which keeps a reused effect alive.
 */
using UnityEngine;
using System.Collections;

public class CompFx : CompBase
{
    // etc
    float m_fLifeTime;

    // messages
    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompFx.Resume", new GObject.Callback(Resume));
    }

    // methods
    protected override void Awake()
    {
        base.Awake();

        m_fLifeTime = Singleton<TableSystem>.Ref.FxTable[m_rOwner.TableId].m_fLifeTime;
    }

    void Start()
    {
        StartCoroutine("Play");
    }

    public IEnumerator Play()
    {
        // With a lifetime of zero or less, the coroutine ends at once and the effect is never
        // removed here.
        if (m_fLifeTime > 0.0f)
        {
            yield return new WaitForSeconds(m_fLifeTime);

            Singleton<GObjectSystem>.Ref.RemoveGObject(m_rOwner);
        }
    }

    public void Resume(object rObject)
    {
        StopCoroutine("Play");
        StartCoroutine("Play");
    }
}

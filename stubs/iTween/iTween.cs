// Stand-in for iTween: Hash, AudioTo, FadeTo, MoveBy (linear or easeOutCirc) over time, and Stop;
// when a tween ends, oncomplete is sent to its oncompletetarget with oncompleteparams.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutCirc, easeInOutSine, easeOutQuad }

	Hashtable m_rArgs;
	Action<float> m_rApply;
	float m_fStart, m_fTime;
	EaseType m_eEase;

	public static Hashtable Hash(params object[] rArgs)
	{
		Hashtable h = new Hashtable();
		// An odd count drops the last key in this stub, whereas iTween logs an error and returns
		// null.
		for (int i = 0; i + 1 < rArgs.Length; i += 2) h[rArgs[i]] = rArgs[i + 1];
		return h;
	}

	static float Float(Hashtable h, string strKey, float fDefault) { return h.ContainsKey(strKey) ? Convert.ToSingle(h[strKey]) : fDefault; }

	static void Launch(GameObject go, Hashtable h, Func<Action<float>> rMake)
	{
		iTween t = go.AddComponent<iTween>();
		t.m_rArgs = h;
		t.m_fStart = Time.time;
		t.m_fTime = Float(h, "time", 1);
		// With no easetype this stub eases with easeOutQuad, whereas iTween's default is
		// easeOutExpo.
		t.m_eEase = h.ContainsKey("easetype") ? (EaseType)h["easetype"] : EaseType.easeOutQuad;
		t.m_rApply = rMake();
	}

	public static void AudioTo(GameObject go, Hashtable h)
	{
		AudioSource a = (h["audiosource"] as AudioSource) ?? go.GetComponent<AudioSource>();
		Launch(go, h, () => { float from = a.volume, to = Float(h, "volume", from); return f => a.volume = from + (to - from) * f; });
	}

	public static void FadeTo(GameObject go, Hashtable h)
	{
		Renderer[] rs = go.GetComponentsInChildren<Renderer>(true);
		Launch(go, h, () =>
		{
			float to = Float(h, "alpha", 0);
			float[] from = Array.ConvertAll(rs, r => r.material.color.a);
			return f => { for (int i = 0; i < rs.Length; ++i) { Color c = rs[i].material.color; c.a = from[i] + (to - from[i]) * f; rs[i].material.color = c; } };
		});
	}

	public static void MoveBy(GameObject go, Hashtable h)
	{
		Vector3 d = new Vector3(Float(h, "x", 0), Float(h, "y", 0), Float(h, "z", 0));
		Launch(go, h, () =>
		{
			Vector3 from = go.transform.localPosition;
			return f => go.transform.localPosition = from + go.transform.localRotation * d * f;
		});
	}

	public static void Stop(GameObject go)
	{
		foreach (iTween t in go.GetComponents<iTween>()) { t.m_rApply = null; Destroy(t); }
	}

	float Ease(float f)
	{
		switch (m_eEase)
		{
			case EaseType.linear: return f;
			case EaseType.easeOutCirc: f -= 1; return Mathf.Sqrt(1 - f * f);
			case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * f) - 1);
			default: return -f * (f - 2);
		}
	}

	void Update()
	{
		if (m_rApply == null) return;
		float f = m_fTime <= 0 ? 1 : Mathf.Clamp01((Time.time - m_fStart) / m_fTime);
		m_rApply(Ease(f));
		if (f < 1) return;
		m_rApply = null;
		Destroy(this);
		if (m_rArgs.ContainsKey("oncomplete"))
		{
			GameObject rTarget = (m_rArgs["oncompletetarget"] as GameObject) ?? gameObject;
			rTarget.SendMessage((string)m_rArgs["oncomplete"], m_rArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}
}

/*
 * Counts a remaining time down each frame and shows whole seconds, truncated by FloorToInt,
 * stopping at zero. SetRemainTime starts the count and caps its input at 3600 seconds.
 */
using UnityEngine;

public class UICountdown : MonoBehaviour
{
	public UILabel m_rTime;

	private float m_fRemainTime;


	void Update()
	{
		if (m_fRemainTime <= 0f)
			return;

		m_fRemainTime -= Time.deltaTime;

		if (m_fRemainTime <= 0f)
		{
			m_fRemainTime = 0f;
		}

		m_rTime.text = Mathf.FloorToInt(m_fRemainTime).ToString();
	}

	public void SetRemainTime(float fRemainTime)
	{
		if(fRemainTime > 3600f)
		{
			fRemainTime = 3600f;
		}

		m_fRemainTime = fRemainTime;
	}
}

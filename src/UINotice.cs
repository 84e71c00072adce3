/*
 * Flashes a text notice: the background and label fade in over 0.1 seconds, stay for 2 seconds,
 * then fade out.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UINotice : MonoBehaviour
{
	public UISlicedSprite m_rBg;
	public UILabel m_rText;

	void Awake()
	{
		TweenAlpha.Begin(m_rBg.gameObject, 0, 0);
		TweenAlpha.Begin(m_rText.gameObject, 0, 0);
	}

	public void Display(string strText)
	{
		// Stopping the running coroutine first restarts the 2 second display for a new notice, so
		// an earlier notice cannot fade the new one out early.
		StopCoroutine("SetText");
		StartCoroutine("SetText", strText);
	}

	public IEnumerator SetText(string strText)
	{
		m_rText.text = strText;

		TweenAlpha.Begin(m_rBg.gameObject, 0.1f, 1);
		TweenAlpha.Begin(m_rText.gameObject, 0.1f, 1);

		yield return new WaitForSeconds(2f);

		TweenAlpha.Begin(m_rBg.gameObject, 0.1f, 0);
		TweenAlpha.Begin(m_rText.gameObject, 0.1f, 0);
	}
}

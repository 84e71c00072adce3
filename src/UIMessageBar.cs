/*
 * Shows one line of text; UILobby.MessageBar activates the bar and then calls SetMessage.
 */
using UnityEngine;

public class UIMessageBar : MonoBehaviour
{
	public UILabel m_rMessage;


	void Awake()
	{

	}

	public void SetMessage(string strMessage)
	{
		m_rMessage.text = strMessage;
	}
}

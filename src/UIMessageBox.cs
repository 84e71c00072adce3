/*
 * A modal box that shows a message and, optionally, a Cancel button. On Ok it hides itself and
 * sends a stored method name to a stored target object.
 */
using UnityEngine;

public class UIMessageBox : MonoBehaviour
{
	public UILabel m_rMessage;
	public GameObject m_rOk;
	public GameObject m_rCancel;

	private GameObject m_rTarget;
	private string m_strFuncName = string.Empty;

	void Awake()
	{

	}
	
	public void SetMessage(object rObject)
	{
		// Expects the array built by UILobby.MessageBox: message, target, method name and
		// cancelable flag, in that order.
		object[] rObjects = (object[])rObject;

		// Literal backslash-n sequences in table text become real line breaks.
		m_rMessage.text = ((string)rObjects[0]).Replace("\\n", "\n");
		m_rTarget = (GameObject)rObjects[1];
		m_strFuncName = (string)rObjects[2];

		if((bool)rObjects[3])
		{
			m_rCancel.SetActive(true);
			// With Cancel shown, Ok moves to the mirrored x of Cancel; without it, Ok is centred
			// at x 0.
			m_rOk.transform.position = new Vector3(-m_rCancel.transform.position.x, m_rOk.transform.position.y, m_rOk.transform.position.z);
		}
		else
		{
			m_rCancel.SetActive(false);
			m_rOk.transform.position = new Vector3(0f, m_rOk.transform.position.y, m_rOk.transform.position.z);
		}
	}

	public void OnOk()
	{
		gameObject.SetActive(false);

		if (m_rTarget != null && !string.IsNullOrEmpty(m_strFuncName))
		{
			m_rTarget.SendMessage(m_strFuncName, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnCancel()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Fills the battle screen's two scrollable lists and shows the stored nickname. One list has an
 * entry per owned robot from the GameData robot map, and the other has an entry per paint owned by
 * the chosen robot. Each rebuild destroys the old entries and instantiates prefabs under the
 * list's UIGrid. It wires each entry to the list's drag panel and button target, then sends
 * OnSelectItem for the entry matching the stored ROBOT or PAINT value. OnEnable runs both rebuilds
 * only when at least one robot is owned, and the robot list scrolls to its selected entry one
 * frame after the grid is repositioned.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class UIBattle : MonoBehaviour
{
	public GameObject m_rOwnRobotList;
	public GameObject m_rOwnPaintList;

	public UILabel m_rNickname;


	void Start()
	{
		m_rNickname.text = Singleton<GameData>.Ref.GetGVar("NICKNAME").Val;
	}

	void OnEnable()
	{
		// With no owned robots both lists are left as they are, but the input system is still
		// cleared.
		if (Singleton<GameData>.Ref.GetRVar.Count > 0)
		{
			StartCoroutine("ReloadOwnRobot");
			ReloadOwnPaint();
		}

		Singleton<InputSystem>.Ref.Clear();
	}

	public IEnumerator ReloadOwnRobot()
	{
		if (Singleton<GameData>.Ref.GetRVar.Count > 0)
		{
			UIOwnRobotListItem[] rOwnRobotListItems = m_rOwnRobotList.GetComponentsInChildren<UIOwnRobotListItem>();

			foreach (UIOwnRobotListItem rOwnRobotListItem in rOwnRobotListItems)
			{
				// Destroy is deferred until the frame ends, so detaching first keeps the old entry
				// out of the grid's children during this frame.
				rOwnRobotListItem.transform.parent = null;
				Destroy(rOwnRobotListItem.gameObject);
			}

			UIGrid rGrid = m_rOwnRobotList.GetComponentInChildren<UIGrid>();
			UIDraggablePanel rDraggablePanel = m_rOwnRobotList.GetComponentInChildren<UIDraggablePanel>();

			// ROBOT holds the selected robot id, and the entry whose key equals it gets the
			// selection message.
			int iRobotTid = Singleton<GameData>.Ref.GetGVar("ROBOT").IVal;
			GameObject rOwnRobot = null;

			foreach (KeyValuePair<int, RVar> rPair in Singleton<GameData>.Ref.GetRVar)
			{
				rOwnRobot = (GameObject)Instantiate(Resources.Load("UI/Lobby/OwnRobotListItem"));
				rOwnRobot.transform.parent = rGrid.transform;
				rOwnRobot.transform.localPosition = Vector3.zero;
				rOwnRobot.transform.localRotation = Quaternion.identity;
				rOwnRobot.transform.localScale = Vector3.one;
				rOwnRobot.GetComponent<UIDragPanelContents>().draggablePanel = rDraggablePanel;
				rOwnRobot.GetComponent<UIButtonMessage>().target = m_rOwnRobotList;
				rOwnRobot.GetComponent<UIOwnRobotListItem>().SetRobot(rPair.Key);
				rOwnRobot.GetComponent<UIOwnRobotListItem>().SetReinforce(rPair.Value.Reinforce);

				if(rPair.Key == iRobotTid)
				{
					m_rOwnRobotList.SendMessage("OnSelectItem", rOwnRobot, SendMessageOptions.DontRequireReceiver);
				}
			}

			rGrid.Reposition();

			// The scroll amount is set one frame after Reposition, once the new entries have been
			// placed.
			yield return 0;

			// USUX : 스크롤
			int iOwnRobotCount = Singleton<GameData>.Ref.GetRVar.Count - 1;

			if(iOwnRobotCount > 0)
			{
				int iOwnRobotIndex = 0;

				foreach (KeyValuePair<int, RVar> rPair in Singleton<GameData>.Ref.GetRVar)
				{
					if(rPair.Key == iRobotTid)
						break;
					else
						iOwnRobotIndex++;
				}

				// A selection in the first three positions (index 0 to 2) leaves the scroll
				// position untouched.
				if(iOwnRobotIndex > 2)
				{
					rDraggablePanel.SetDragAmount(0f, (float)iOwnRobotIndex / iOwnRobotCount, false);
				}
			}
		}
	}

	public void ReloadOwnPaint()
	{
		int iRobotTid = Singleton<GameData>.Ref.GetGVar("ROBOT").IVal;

		// A negative ROBOT value means no robot is chosen. In that case, or when the robot has no
		// paints, the existing paint entries stay as they are.
		if (iRobotTid < 0)
			return;

		if (Singleton<GameData>.Ref.GetRVar[iRobotTid].PaintList.Count <= 0)
			return;

		UIOwnPaintListItem[] rOwnPaintListItems = m_rOwnPaintList.GetComponentsInChildren<UIOwnPaintListItem>();

		foreach (UIOwnPaintListItem rOwnPaintListItem in rOwnPaintListItems)
		{
			rOwnPaintListItem.transform.parent = null;
			Destroy(rOwnPaintListItem.gameObject);
		}

		UIGrid rGrid = m_rOwnPaintList.GetComponentInChildren<UIGrid>();
		UIDraggablePanel rDraggablePanel = m_rOwnPaintList.GetComponentInChildren<UIDraggablePanel>();

		int iPaintTid = Singleton<GameData>.Ref.GetGVar("PAINT").IVal;
		GameObject rOwnPaint = null;

		for (int i = 0; i < Singleton<GameData>.Ref.GetRVar[iRobotTid].PaintList.Count; i++)
		{
			rOwnPaint = (GameObject)Instantiate(Resources.Load("UI/Lobby/OwnPaintListItem"));
			rOwnPaint.transform.parent = rGrid.transform;
			rOwnPaint.transform.localPosition = Vector3.zero;
			rOwnPaint.transform.localRotation = Quaternion.identity;
			rOwnPaint.transform.localScale = Vector3.one;
			rOwnPaint.GetComponent<UIDragPanelContents>().draggablePanel = rDraggablePanel;
			rOwnPaint.GetComponent<UIButtonMessage>().target = m_rOwnPaintList;
			rOwnPaint.GetComponent<UIOwnPaintListItem>().SetRobot(iRobotTid);
			rOwnPaint.GetComponent<UIOwnPaintListItem>().SetPaint(Singleton<GameData>.Ref.GetRVar[iRobotTid].PaintList[i]);

			// The entry matching the stored PAINT id is selected; if none matches, no paint entry
			// is highlighted.
			if (Singleton<GameData>.Ref.GetRVar[iRobotTid].PaintList[i] == iPaintTid)
			{
				m_rOwnPaintList.SendMessage("OnSelectItem", rOwnPaint, SendMessageOptions.DontRequireReceiver);
			}
		}

		rGrid.Reposition();
	}

	public void OnSubmitNickname(string strNickname)
	{
		// Only the in-memory value changes here; this method does not save it.
		Singleton<GameData>.Ref.GetGVar("NICKNAME").Val = strNickname;
	}
}

/*
 * Scroll list of owned robots that offers reinforcement. Each time it is enabled it rebuilds one
 * item per entry in the game data's robot table and makes the first item the default selection.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIReinforce : UIScrollList
{
    protected override void OnEnable()
    {
        // With no owned robots, the previous items are kept and nothing is rebuilt.
        if (Singleton<GameData>.Ref.GetRVar.Count > 0)
        {
            ReloadReinforce();
        }
        base.OnEnable();
    }

    public void ReloadReinforce()
    {
        int iRobot = Singleton<GameData>.Ref.GetGVar("ROBOT").IVal;
        // A negative ROBOT value leaves the list untouched.
        if (iRobot < 0) { return; }

        m_rDefaultSelectedItem = null;
        UIReinforceListItem[] rReinforceListItems =
            gameObject.GetComponentsInChildren<UIReinforceListItem>();
        foreach (UIReinforceListItem rReinforceListItem in rReinforceListItems)
        {
            rReinforceListItem.transform.parent = null;
            Destroy(rReinforceListItem.gameObject);
        }

        UIGrid rGrid = gameObject.GetComponentInChildren<UIGrid>();
        UIDraggablePanel rDraggablePanel =
            gameObject.GetComponentInChildren<UIDraggablePanel>();
        GameObject rListItem = null;
        
        foreach (KeyValuePair<int, RVar> rPair in Singleton<GameData>.Ref.GetRVar)
        {
            rListItem = (GameObject)
                Instantiate(Resources.Load("UI/Lobby/ReinforceListItem"));
            rListItem.transform.parent = rGrid.transform;
            rListItem.transform.localPosition = Vector3.zero;
            rListItem.transform.localRotation = Quaternion.identity;
            rListItem.transform.localScale = Vector3.one;
             rListItem.GetComponent<UIDragPanelContents>().
                draggablePanel = rDraggablePanel;
            // Button messages from the item are routed to this list.
            rListItem.GetComponent<UIButtonMessage>().target = gameObject;
            rListItem.GetComponent<UIReinforceListItem>().m_rScrollList = this;
            rListItem.GetComponent<UIReinforceListItem>().SetRobot(rPair.Key);
            // The item shows the next level to buy, one above the stored level, e.g. a stored 2
            // displays 3.
            rListItem.GetComponent<UIReinforceListItem>().
                SetReinforce(rPair.Value.Reinforce + 1);
            // The first robot enumerated becomes the default selection.
            if(m_rDefaultSelectedItem == null)
                m_rDefaultSelectedItem = rListItem;
        }
        rGrid.Reposition();
    }
}

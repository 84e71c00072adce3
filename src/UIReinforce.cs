using System.Collections.Generic;
using UnityEngine;

public class UIReinforce : UIScrollList
{
    protected override void OnEnable()
    {
        if (Singleton<GameData>.Ref.GetRVar.Count > 0)
        {
            ReloadReinforce();
        }
        base.OnEnable();
    }

    public void ReloadReinforce()
    {
        int iRobot = Singleton<GameData>.Ref.GetGVar("ROBOT").IVal;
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
        GameObject rReinforceListItem2 = null;
        
        foreach (KeyValuePair<int, RVar> rPair in Singleton<GameData>.Ref.GetRVar)
        {
            rReinforceListItem2 = (GameObject)
                Instantiate(Resources.Load("UI/Lobby/ReinforceListItem"));
            rReinforceListItem2.transform.parent = rGrid.transform;
            rReinforceListItem2.transform.localPosition = Vector3.zero;
            rReinforceListItem2.transform.localRotation = Quaternion.identity;
            rReinforceListItem2.transform.localScale = Vector3.one;
             rReinforceListItem2.GetComponent<UIDragPanelContents>().
                draggablePanel = rDraggablePanel;
            rReinforceListItem2.GetComponent<UIButtonMessage>().target = gameObject;
            rReinforceListItem2.GetComponent<UIReinforceListItem>().m_rScrollList = this;
            rReinforceListItem2.GetComponent<UIReinforceListItem>().SetRobot(rPair.Key);
            rReinforceListItem2.GetComponent<UIReinforceListItem>().
                SetReinforce(rPair.Value.Reinforce + 1);
            if(m_rDefaultSelectedItem == null)
                m_rDefaultSelectedItem = rReinforceListItem2;
        }
        rGrid.Reposition();
    }
}

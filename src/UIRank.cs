/*
 * Fetches the ranking for one game mode from a score server and rebuilds the rank list from the
 * reply. Choosing an entry in the mode popup stops any running fetch and starts a new one with
 * mode 0, 1 or 2. Enabling the screen resets the popup to the solo entry. The reply is split into
 * rows on '&' and into fields on '?', and each row becomes an instantiated list item.
 */
using System.Collections;
using UnityEngine;

public class UIRank : MonoBehaviour
{
    private string m_strUrl = "http://scores.example/scoreboard.php";

    public GameObject m_rRankList;
    public UIScrollBar m_rScrollBar;
    public UIPopupList m_rModeList;

    private void OnEnable()
    {
        if (m_rModeList != null)
            m_rModeList.selection = "Coliseum (Solo)";
    }

    private IEnumerator GetScore(int iMode)
    {
        WWWForm rForm = new WWWForm();
        rForm.AddField("select", "get");
        rForm.AddField("mode", iMode);
        rForm.AddField("id", SystemInfo.deviceUniqueIdentifier);
        WWW rWWW = new WWW(m_strUrl, rForm);
        // Waits for the request; the old rows are cleared only after it returns, whether it
        // succeeded or not.
        yield return rWWW;

        UIRankListItem[] rRankListItems =
            m_rRankList.GetComponentsInChildren<UIRankListItem>();
        foreach (UIRankListItem rRankListItem in rRankListItems)
        {
            // The row is detached before Destroy because Destroy takes effect later in the frame;
            // otherwise the grid would still count these children when it repositions.
            rRankListItem.transform.parent = null;
            Destroy(rRankListItem.gameObject);
        }

        if (rWWW.isDone && rWWW.error == null)
        {
            string[] strRankTable = rWWW.text.Split('&');
            if (strRankTable.Length > 0)
            {
                string[][] strRankList = new string[strRankTable.Length][];
                for (int i = 0; i < strRankTable.Length; i++)
                {
                    strRankList[i] = strRankTable[i].Split('?');
                }

                // The last '&' piece never becomes a row, e.g. a reply that splits into 4 pieces
                // gives 3 rows, and a single piece gives none.
                int iRankCount = strRankList.Length - 1;
                if (iRankCount > 0)
                {
                    UIGrid rGrid = m_rRankList.GetComponentInChildren<UIGrid>();
                    UIDraggablePanel rDraggablePanel =
                        m_rRankList.GetComponentInChildren<UIDraggablePanel>();
                    GameObject rRank = null;
                    for (int i = 0; i < iRankCount; i++)
                    {
                        rRank = (GameObject)
                            Instantiate(Resources.Load("UI/Lobby/RankListItem"));
                        rRank.transform.parent = rGrid.transform;
                        rRank.transform.localPosition = Vector3.zero;
                        rRank.transform.localRotation = Quaternion.identity;
                        rRank.transform.localScale = Vector3.one;
                        rRank.GetComponent<UIDragPanelContents>().
                            draggablePanel = rDraggablePanel;
                        rRank.GetComponent<UIRankListItem>().
                            SetRank(strRankList[i][0]);
                        // Field 1 holds a device id; rows that match this device get the
                        // highlighted background.
                        rRank.GetComponent<UIRankListItem>().
                            SetMine(SystemInfo.deviceUniqueIdentifier == strRankList[i][1]);
                        rRank.GetComponent<UIRankListItem>().
                            SetNickname(strRankList[i][2]);
                        rRank.GetComponent<UIRankListItem>().
                            SetRobot(strRankList[i][6]);
                        // Each mode reads its score from a different field: mode 0 from field 5,
                        // mode 1 from field 4, mode 2 from field 3. int.Parse throws on
                        // non-numeric text.
                        switch (iMode)
                        {
                            case 0: rRank.GetComponent<UIRankListItem>().
                                        SetScore(int.Parse(strRankList[i][5])); break;
                            case 1: rRank.GetComponent<UIRankListItem>().
                                        SetScore(int.Parse(strRankList[i][4])); break;
                            case 2: rRank.GetComponent<UIRankListItem>().
                                        SetScore(int.Parse(strRankList[i][3])); break;
                        }
                    }
                    rGrid.Reposition();
                }
            }
        }

    }

    public void OnSelectionChange(string strSelectedItem)
    {
        if (m_rScrollBar != null)
            m_rScrollBar.scrollValue = 0.0f;
        // Stopping by name works because the coroutine is also started by name, so only one fetch
        // runs at a time.
        StopCoroutine("GetScore");
        // Labels not listed here start no fetch.
        if (strSelectedItem == "Coliseum (Solo)")
        {
            StartCoroutine("GetScore", 0); 
        }
        else if (strSelectedItem == "Coliseum (PvP)")
        {
            StartCoroutine("GetScore", 1); 
        }
        else if (strSelectedItem == "Destruction (PvP)")
        {
            StartCoroutine("GetScore", 2); 
        }
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }
}

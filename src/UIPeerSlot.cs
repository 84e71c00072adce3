/*
 * Displays one room slot as a robot icon, a nickname and a check mark, each set by a separate
 * call.
 */
using UnityEngine;
public class UIPeerSlot : MonoBehaviour
{
    public UISprite m_rIcon;
    public UILabel m_rNickname;
    public GameObject m_rCheck;
    private void Awake()
    {
           

    }
    public void SetIcon(int iRobotTid)
    {
        // A negative id hides the icon; otherwise the sprite name is built from the id, e.g. 2
        // gives "Robot2".
        if(iRobotTid >= 0)
        {
            m_rIcon.spriteName = "Robot" + iRobotTid;
            m_rIcon.gameObject.SetActive(true);
        }
        else
        {
            m_rIcon.gameObject.SetActive(false);
        }

    }
    public void SetNickname(string strNickname)
    {
        m_rNickname.text = strNickname;
    }
    public void SetCheck(bool bCheck)
    {
        m_rCheck.SetActive(bCheck);
    }
}

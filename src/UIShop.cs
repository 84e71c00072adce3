/*
 * Drives the shop screen. It shows the selected robot model with its paint and stats, displays the
 * GOLD and SILVER balances, and lets one finger spin the model. Selecting a robot reuses cached
 * robot objects and paint textures by name, so each prefab and texture is loaded only once. Stats
 * are the class base values plus the bonus for the reinforce level. SetSpanner writes new GOLD and
 * SILVER values, saves them and refreshes the labels. OnEnable registers this screen's input
 * handler, which tracks one finger at a time.
 */
using UnityEngine;

public class UIShop : MonoBehaviour
{
    /// <summary>
    /// Degrees of yaw per unit of horizontal input per second.
    /// </summary>
    private const float               ROTATE_SCALE = 20f;

    public UIScrollList               m_rRobotList;
    public GameObject[]               m_rStatList;
    public UILabel                    m_rGold;
    public UILabel                    m_rSilver;

    GameObject                        m_rRobot;
    ObjectCache< GameObject >         m_rRobotCache = new ObjectCache< GameObject >();
    ObjectCache< Texture >            m_rPaintCache = new ObjectCache< Texture >();

    /// <summary>
    /// Id of the finger currently rotating the model; -1 means no finger is tracked.
    /// </summary>
    int                               m_iFingerId = -1;

//---------------------------------------------------------------------------------------------------

    void OnEnable()
    {
        // Plain assignment replaces whatever input handler was registered before, so the shop gets
        // input only while it is the last one set.
        Singleton<InputSystem>.Ref.OnInputEvent = OnInputEvent;
    }

	void Start()
    {
        // Sends OnSelectItem to the robot list so UIScrollList marks its default item as selected
        // when the shop first starts.
        m_rRobotList.SendMessage("OnSelectItem", m_rRobotList.m_rDefaultSelectedItem, SendMessageOptions.DontRequireReceiver);
        m_rGold.text   = Singleton<GameData>.Ref.GetGVar("GOLD").IVal.ToString("N0");
        m_rSilver.text = Singleton<GameData>.Ref.GetGVar("SILVER").IVal.ToString("N0");
	}

    /// <summary>
    /// rParams holds class tid, paint tid and reinforce count as boxed ints, in that order.
    /// </summary>
    public void OnSelectRobot(object[] rParams)
    {
        int iClassTid       = (int)rParams[0];
        int iPaintTid       = (int)rParams[1];
        int iReinforceCount = (int)rParams[2];

        // The previous model is only deactivated because it stays in the cache for reuse.
        if(m_rRobot != null)
        {
            m_rRobot.SetActive(false);
        }

        string strRobotName = Singleton<TableSystem>.Ref.RobotTable[iClassTid].m_strName;
        
        m_rRobot = m_rRobotCache.GetObjectByName(strRobotName);
        // On a cache miss the prefab is created under the lobby at the class's lobby position with
        // gravity off, so it stays in place for display.
        if(m_rRobot == null)
        {
            m_rRobot = (GameObject)Instantiate(Resources.Load("Objects/Robot/" + strRobotName), Vector3.zero, Quaternion.identity);
            m_rRobot.transform.parent        = Singleton<PlayerData>.Ref.Lobby.transform;
            m_rRobot.transform.localPosition = Singleton<TableSystem>.Ref.RobotTable[iClassTid].m_rLobbyPos;
            m_rRobot.transform.localScale    = Vector3.one;
            m_rRobot.rigidbody.useGravity    = false;

            m_rRobotCache.AddObject(strRobotName, m_rRobot);
        }

        m_rRobot.SetActive(true);
        // Rotation is reset on every selection, undoing any spin the player applied earlier.
        m_rRobot.transform.localRotation = Quaternion.identity;
        m_rRobot.animation.CrossFade("Idle");

        string strPaintName = Singleton<TableSystem>.Ref.PaintTable[iClassTid][iPaintTid].m_strName;

        Texture rPaint = m_rPaintCache.GetObjectByName(strPaintName);
        if(rPaint == null)
        {
            rPaint = (Texture)Resources.Load("Objects/Robot/" + strPaintName);
            m_rPaintCache.AddObject(strPaintName, rPaint);
        }

        Renderer[] rRendererList      = m_rRobot.GetComponentsInChildren< Renderer >();
        // Every renderer with a material receives the same paint texture.
        foreach(Renderer rRenderer in rRendererList)
        {
            if(rRenderer == null) continue;
            if(rRenderer.material == null) continue;

            rRenderer.material.mainTexture = rPaint;
        }

        float fPower = Singleton<TableSystem>.Ref.RobotTable[iClassTid].m_fPower + Singleton<TableSystem>.Ref.ReinforceTable[iClassTid][iReinforceCount].m_fPower;
        float fArmor = Singleton<TableSystem>.Ref.RobotTable[iClassTid].m_fArmor + Singleton<TableSystem>.Ref.ReinforceTable[iClassTid][iReinforceCount].m_fArmor;
        float fSpeed = Singleton<TableSystem>.Ref.RobotTable[iClassTid].m_fMoveSpeed * 10f;

        // Power and armor sliders are scaled against 160, so a power of 80 fills half the bar.
        m_rStatList[0].GetComponent< UISlider >().sliderValue = fPower / 160f;
        m_rStatList[1].GetComponent< UILabel >().text         = Mathf.FloorToInt(fPower).ToString();
        m_rStatList[2].GetComponent< UISlider >().sliderValue = fArmor / 160f;
        m_rStatList[3].GetComponent< UILabel >().text         = Mathf.FloorToInt(fArmor).ToString();
        // Speed is the move speed times 10, scaled against 30; for example, a move speed of 1.5
        // shows as 15 with the slider at 0.5.
        m_rStatList[4].GetComponent< UISlider >().sliderValue = fSpeed / 30f;
        m_rStatList[5].GetComponent< UILabel >().text         = Mathf.FloorToInt(fSpeed).ToString();
    }

    /// <summary>
    /// rParams[0] and rParams[1] are the new GOLD and SILVER totals, not amounts to add; labels are
    /// re-read from the saved values after saving.
    /// </summary>
    public void SetSpanner(object[] rParams)
    {
        Singleton<GameData>.Ref.GetGVar("GOLD").Val   = rParams[0].ToString();
        Singleton<GameData>.Ref.GetGVar("SILVER").Val = rParams[1].ToString();
        Singleton<GameData>.Ref.Save();

        m_rGold.text   = Singleton<GameData>.Ref.GetGVar("GOLD").IVal.ToString("N0");
        m_rSilver.text = Singleton<GameData>.Ref.GetGVar("SILVER").IVal.ToString("N0");
    }

    public void OnInputEvent(int iFingerId, InputEventType eType, float fX, float fY)
    {
        switch(eType)
        {
            case InputEventType.IET_BEGAN:
                // A touch starts tracking only when no finger is tracked and the ray hits a
                // collider named "Model" on the UI layer.
                if(m_iFingerId == -1)
                {
                    Ray rRay = UICamera.mainCamera.ScreenPointToRay(new Vector3(fX, fY, 0));

                    RaycastHit rRaycastHit = new RaycastHit();
                    if(Physics.Raycast(rRay.origin, rRay.direction, out rRaycastHit, Mathf.Infinity, 1 << LayerMask.NameToLayer("UI")))
                    {
                        if(rRaycastHit.collider != null && rRaycastHit.collider.name == "Model")
                        {
                            m_iFingerId = iFingerId;
                        }
                    }
                }
                break;

            case InputEventType.IET_MOVED:
                if(m_iFingerId >= 0 && m_iFingerId == iFingerId)
                {
                    if(m_rRobot != null)
                    {
                        Vector3 rRotation = m_rRobot.transform.localRotation.eulerAngles;
                        // Yaw decreases by fX * 20 * deltaTime, so with fX = 5 and a 0.02 s frame
                        // the model turns 2 degrees.
                        rRotation.y -= fX * ROTATE_SCALE * Time.deltaTime;
                        m_rRobot.transform.localRotation = Quaternion.Euler(rRotation);
                    }
                }
                break;

            case InputEventType.IET_ENDED:
                // Only the tracked finger's release frees tracking; releases of other fingers are
                // ignored.
                if(m_iFingerId >= 0 && m_iFingerId == iFingerId)
                {
                    m_iFingerId = -1;
                }
                break;
        }
    }
}

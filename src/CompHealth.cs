/*
 * Tracks health for robots and buildings and shows it on a bar. Start sets the maximum from the
 * tables and creates or finds the bar. Damage requests pass through the Photon view's owner, who
 * broadcasts a buffered Damage RPC. Every client applies that RPC, clamps the result, updates
 * building textures, and runs SetValue. SetValue updates the bar, triggers destruction at zero,
 * and hides the bar again after a delay.
 */
using UnityEngine;
using System.Collections;

public class CompHealth : CompBase
{
    // data
    float m_fHp;
    float m_fMaxHp;

    /// <summary>
    /// On robots this is the team-coloured bar under the model. On ordinary buildings it is a
    /// screen-space bar. On the LM00 and LM01 landmarks it stays null, and they only use
    /// m_rHealthVal.
    /// </summary>
    GameObject m_rHealthBar;
    Transform m_rHealthVal;

    // propertys
    public float Health
    {
        get { return m_fHp; }
    }

    // messages
    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompHealth.Charge", new GObject.Callback(Charge));
        m_rOwner.AddMessageListener("CompHealth.Damage", new GObject.Callback(Damage));
    }

    // methods
    protected override void Awake()
    {
        base.Awake();
    }

    void OnDestroy()
    {
        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_OTHERPLAYER:
            case GObjectType.GOT_NPC:
                {
                }
                break;
            case GObjectType.GOT_BUILDING:
                {
                    // A building's bar is parented to the HealthPanel and not to the building, so
                    // it must be destroyed explicitly. A robot's bar is a child of the robot and
                    // goes with it.
                    Destroy(m_rHealthBar);
                }
                break;
        }
    }

    void Start()
    {
        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_OTHERPLAYER:
            case GObjectType.GOT_NPC:
                {
                    m_fHp = m_fMaxHp = Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId].m_iHp;

					if(m_rOwner.Type==GObjectType.GOT_PLAYER||m_rOwner.Type==GObjectType.GOT_OTHERPLAYER)
					   if(Singleton<PlayerData>.Ref.VersusType==VersusType.VT_BASIC ||
						  Singleton<PlayerData>.Ref.VersusType==VersusType.VT_COLISEUM_FFA)
					{
						// Player robots get double HP in these two versus types. A table HP of 500
						// becomes 1000 for both current and max.
						m_fHp = m_fMaxHp *= 2.0f;
					}
					
                    string strPath = "Objects/Misc/P01";
                    int iTeamId = m_rOwner.GetComponent<CompRobot>().TeamId;
                    // A team id selects the bar prefab, so team 0 uses P01 and team 1 uses P02.
                    // With no team, another player's robot uses P02 and all others keep P01.
                    if (iTeamId >= 0)
                    {
                        strPath = "Objects/Misc/P0" + (iTeamId+1);
                    }
                    else if (m_rOwner.Type == GObjectType.GOT_OTHERPLAYER)
                    {
                        strPath = "Objects/Misc/P02";
                    }

                    m_rHealthBar = (GameObject)Instantiate(Resources.Load(strPath), Vector3.zero, Quaternion.identity);

                    m_rHealthBar.transform.parent = FuncUtil.GetTransformByName(gameObject, "HealthBar");
                    m_rHealthBar.transform.localPosition = Vector3.zero;
                    m_rHealthBar.transform.localRotation = Quaternion.identity;
                    m_rHealthBar.transform.localScale = Vector3.one;

                    m_rHealthVal = FuncUtil.GetTransformByName(m_rHealthBar, "HealthVal");
                }
                break;
            case GObjectType.GOT_BUILDING:
                {
                    m_fHp = m_fMaxHp = Singleton<TableSystem>.Ref.BuildingTable[Singleton<PlayerData>.Ref.VillageId][m_rOwner.TableId].m_iHp;

                    if (gameObject.name == "LM00" || gameObject.name == "LM01")
                    {
                        if (gameObject.name == "LM00")
                        {
                            m_rHealthVal = GameObject.Find("BlueHealthVal").transform;
                        }
                        else
                        {
                            m_rHealthVal = GameObject.Find("RedHealthVal").transform;
                        }

                        m_rHealthVal.GetComponent<UISlider>().sliderValue = 1.0f;

                        // A landmark's HP scales with the match size. With a table HP of 1000 and
                        // 8 max players, it becomes 1000 × 8 × 0.5 = 4000.
                        m_fHp = m_fMaxHp = m_fMaxHp * FuncUtil.GetMaxPlayersByVersusType(Singleton<PlayerData>.Ref.VersusType) * 0.5f;
                    }
                    else
                    {
                        m_rHealthBar = (GameObject)Instantiate(Resources.Load("UI/Play/H00"), Vector3.zero, Quaternion.identity);

                        m_rHealthBar.transform.parent = GameObject.Find("HealthPanel").transform;
                        m_rHealthBar.transform.localPosition = Vector3.zero;
                        m_rHealthBar.transform.localRotation = Quaternion.identity;
                        m_rHealthBar.transform.localScale = Vector3.one;

                        m_rHealthBar.GetComponent<WorldToScreen>().Target = transform;
                        m_rHealthBar.GetComponent<WorldToScreen>().UseScale = true;

                        m_rHealthVal = FuncUtil.GetTransformByName(m_rHealthBar, "HealthVal");
                        m_rHealthVal.GetComponent<UISlider>().sliderValue = 1.0f;
                    }
                }
                break;
        }

        // Bars start hidden, and the Damage RPC shows them.
        if (m_rHealthBar != null)
        {
            m_rHealthBar.SetActive(false);
        }
    }

    public void Charge(object rObject)
    {
        m_fHp = m_fMaxHp;
    }

    /// <summary>
    /// Only the client that owns the Photon view broadcasts. Every client receives the buffered RPC
    /// and applies the same change, so all copies stay in step.
    /// </summary>
    public void Damage(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        float fValue = (float)rObject;

        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_NPC:
                {
                    if (m_rOwner.PhotonView.isMine == true)
                    {
                        m_rOwner.PhotonView.RPC("Damage", PhotonTargets.AllBuffered, fValue);
                    }
                }
                break;
            case GObjectType.GOT_BUILDING:
                {
                    if (m_rOwner.PhotonView.isMine == true)
                    {
                        m_rOwner.PhotonView.RPC("Damage", PhotonTargets.AllBuffered, fValue);
                    }
                }
                break;
        }
    }

    [RPC]
    void Damage(float fValue, PhotonMessageInfo rMessageInfo)
    {
        // A negative value heals. The clamp keeps HP between 0 and max, so 100 HP with a value of
        // 250 ends at 0, not at -150.
        m_fHp -= fValue;

        m_fHp = Mathf.Min(Mathf.Max(m_fHp, 0.0f), m_fMaxHp);
        // fVal is the remaining fraction. It drives the bar, the building damage bands and the
        // destruction checks.
        float fVal = m_fHp / m_fMaxHp;

        if (m_rHealthBar != null)
        {
            m_rHealthBar.SetActive(true);
        }

        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_OTHERPLAYER:
            case GObjectType.GOT_NPC:
                {
                    StopCoroutine("SetValue");
                    StartCoroutine("SetValue", fVal);
                }
                break;
            case GObjectType.GOT_BUILDING:
                {
                    Transform[] rAllTransforms =  base.gameObject.GetComponentsInChildren<Transform>();
                    // Building textures change by band of remaining health: above 0.5 up to 0.75,
                    // above 0.25 up to 0.5, and 0.25 or below. Each band uses its own texture
                    // offset. Above 0.75 the textures are left unchanged.
                    if(fVal <= 0.75f)
                    {
                        foreach (Transform rTransform in rAllTransforms)
                        {
                            // Transforms without a renderer are skipped, and so are those tagged
                            // "Shadow", so shadow meshes keep their texture.
                            if (rTransform.renderer == null)
                            {
                                continue;
                            }
                            else if (rTransform.tag == "Shadow")
                            {
                                continue;
                            }
                          
                            if (fVal > 0.5f && fVal <= 0.75f)
                            {
                                rTransform.renderer.material.mainTextureOffset = new Vector2(0.5f, 0);
                            }
                            else if (fVal > 0.25f && fVal <= 0.5f)
                            {
                                rTransform.renderer.material.mainTextureOffset = new Vector2(0, 0.5f);
                            }
                            else if (fVal <= 0.25f)
                            {
                                rTransform.renderer.material.mainTextureOffset = new Vector2(0.5f, 0.5f);
                            }
                        }
                    }
                    // Restarting SetValue cancels the previous hide timer, so the bar stays
                    // visible while damage keeps arriving.
                    StopCoroutine("SetValue");
                    StartCoroutine("SetValue", fVal);
                }
                break;
        }
    }

    /// <summary>
    /// The destruction checks sit inside the m_rHealthVal check, so they only run when a value
    /// display exists.
    /// </summary>
    public IEnumerator SetValue(float fValue)
    {
        if (m_rHealthVal != null)
        {
            switch (m_rOwner.Type)
            {
                case GObjectType.GOT_PLAYER:
                case GObjectType.GOT_OTHERPLAYER:
                case GObjectType.GOT_NPC:
                    {
                        Vector3 rLocalScale = m_rHealthVal.localScale;
                        rLocalScale.x = fValue;
                        m_rHealthVal.localScale = rLocalScale;

                        if (fValue <= 0.0f)
                        {
                            // A robot at zero is switched to the destroy state. ChangeState
                            // applies it on the robot's next FSM Update.
                            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateDestroy.Ref);
                        }
                    }
                    break;

                case GObjectType.GOT_BUILDING:
                    {
                        m_rHealthVal.GetComponent<UISlider>().sliderValue = fValue;

                        if (fValue <= 0.0f)
                        {
                            Singleton<MessageSystem>.Ref.SendMessage("CompBuilding.Destruction", m_rOwner.Id, m_rOwner.Id);
                        }
                    }
                    break;
            }
        }

        if (m_rHealthBar != null)
        {
            // The bar stays up for 5 seconds while health remains, and for 0.5 seconds once health
            // is zero.
            yield return new WaitForSeconds(fValue > 0.0f ? 5.0f : 0.5f);

            m_rHealthBar.SetActive(false);
        }
    }
}

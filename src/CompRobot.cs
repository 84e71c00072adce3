/*
 * Holds a robot's stats and runs its destruction and respawn on every client. Awake loads the
 * stats from the robot table, and message listeners can overwrite them. Power and Armor add a
 * reinforce bonus on each read. The beatable flag, destruction and respawn start on the owning
 * client, which broadcasts a buffered Photon RPC that every client applies. On destruction the
 * local player's robot is parked below the map, and Countdown either returns to the lobby or
 * requests Respawn. An NPC may drop an item, goes back to the wave system and may start the next
 * wave.
 */
using System;
using System.Collections;
using UnityEngine;

public class CompRobot : CompBase
{
    public const float                  RESPAWN_TIME = 5.0f;                // 基礎復活時間(可變)

    private float                       m_fPower = 0.0f;                    // 攻擊力
    private float                       m_fArmor = 0.0f;                    // 防禦力
    private float                       m_fMoveSpeed = 0.0f;                // 移動速度[m/s]
    private float                       m_fTurnSpeed = 0.0f;                // 旋轉速度[rad/s]
    private float                       m_fJumpSpeed = 0.0f;                // 跳躍速度[m/s]
    private float                       m_fChaseRadius = 0.0f;              // 追擊範圍[m]
    private float                       m_fAssaultRadius = 0.0f;            // 攻擊範圍[m]

    /// <summary>
    /// Counts how often the local player's robot was wrecked in destruction modes. Destroy
    /// pre-increments it before computing the wait, so the first wreck waits 5 s, the second 10 s
    /// and the third 15 s.
    /// </summary>
    private int                         m_iRepairs = 0;                     // 修理次數(修理費用用)

    private int                         m_iTeamId = -1;                     // 隊伍Id
    private int                         m_iSpawnId = -1;                    // 起始點Id
    private String                      m_strNickname = String.Empty;       // 暱稱
    /// <summary>
    /// Index into the reinforce table for Power and Armor, and the level that sizes an NPC's
    /// default drop. It stays -1 until SetReinforce supplies a value.
    /// </summary>
    private int                         m_iReinforce = -1;                  // 強化次數
    private bool                        m_bSteerable = true;                // 是否可以動
    private bool                        m_bBeatable = true;                 // 是否可以攻擊

    /// <summary>
    /// Looked up on every read, so a new reinforce level counts at once. SetPower replaces only the
    /// base part, never the bonus, and Armor below works the same way.
    /// </summary>
    public float Power { get { return m_fPower + Singleton<TableSystem>.Ref.ReinforceTable[m_rOwner.TableId][m_iReinforce].m_fPower; } }
    public float Armor { get { return m_fArmor + Singleton<TableSystem>.Ref.ReinforceTable[m_rOwner.TableId][m_iReinforce].m_fArmor; } }
    public float MoveSpeed { get { return m_fMoveSpeed; } }
    public float TurnSpeed { get { return m_fTurnSpeed; } }
    public float JumpSpeed { get { return m_fJumpSpeed; } }
    public float ChaseRadius { get { return m_fChaseRadius; } }
    public float AssaultRadius { get { return m_fAssaultRadius; } }

    public int TeamId { get { return m_iTeamId; } }
    public int SpawnId { get { return m_iSpawnId; } }
    public String Nickname { get { return m_strNickname; } }
    public int Reinforce { get { return m_iReinforce; } }
    public bool Steerable { get { return m_bSteerable; } }
    public bool Beatable { get { return m_bBeatable; } }

    /// <summary>
    /// Payloads arrive boxed as object. Every setter here returns on null. The unboxing casts need
    /// the exact type, so a boxed double sent to SetPower, for example, throws
    /// InvalidCastException. Destroy ignores its payload.
    /// </summary>
    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompRobot.SetPower", SetPower);
        m_rOwner.AddMessageListener("CompRobot.SetArmor", SetArmor);
        m_rOwner.AddMessageListener("CompRobot.SetMoveSpeed", SetMoveSpeed);
        m_rOwner.AddMessageListener("CompRobot.SetAssaultRadius", SetAssaultRadius);
        m_rOwner.AddMessageListener("CompRobot.SetTeamId", SetTeamId);
        m_rOwner.AddMessageListener("CompRobot.SetSpawnId", SetSpawnId);
        m_rOwner.AddMessageListener("CompRobot.SetNickname", SetNickname);
        m_rOwner.AddMessageListener("CompRobot.SetReinforce", SetReinforce);
        m_rOwner.AddMessageListener("CompRobot.SetPaint", SetPaint);
        m_rOwner.AddMessageListener("CompRobot.SetSteerable", SetSteerable);
        m_rOwner.AddMessageListener("CompRobot.SetBeatable", SetBeatable);
        m_rOwner.AddMessageListener("CompRobot.Destroy", Destroy);
    }

    protected override void Awake()
    {
        base.Awake();

        RobotRecord rRobotRecord = Singleton<TableSystem>.Ref.RobotTable[m_rOwner.TableId];
        m_fPower = rRobotRecord.m_fPower;
        m_fArmor = rRobotRecord.m_fArmor;
        // NPCs get five sixths of the table speed, so 6 m/s becomes 5 m/s. Every other type uses
        // the table value unchanged.
        m_fMoveSpeed = (m_rOwner.Type == GObjectType.GOT_NPC) ? rRobotRecord.m_fMoveSpeed * 5.0f / 6.0f : rRobotRecord.m_fMoveSpeed;
        m_fTurnSpeed = rRobotRecord.m_fTurnSpeed;
        m_fJumpSpeed = rRobotRecord.m_fJumpSpeed;
        m_fChaseRadius = rRobotRecord.m_fChaseRadius;
        m_fAssaultRadius = rRobotRecord.m_fAssaultRadius;
    }

    public void SetPower(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_fPower = (float)rObject;
    }

    public void SetArmor(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_fArmor = (float)rObject;
    }

    public void SetMoveSpeed(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_fMoveSpeed = (float)rObject;
    }

    public void SetAssaultRadius(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_fAssaultRadius = (float)rObject;
    }

    public void SetTeamId(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_iTeamId = (int)rObject;
    }

    public void SetSpawnId(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_iSpawnId = (int)rObject;
    }

    public void SetNickname(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_strNickname = (String)rObject;
    }

    public void SetReinforce(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_iReinforce = (int)rObject;
    }

    /// <summary>
    /// A paint id of 0 or below leaves the textures as they are. Any other id picks a texture name
    /// from the paint table row for this robot's table id and loads it from Resources under
    /// Objects/Robot/.
    /// </summary>
    public void SetPaint(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        int iPaintTid = (int)rObject;
        if (iPaintTid <= 0)
        {
            return;
        }

        Texture rTexture = (Texture)Resources.Load("Objects/Robot/" + Singleton<TableSystem>.Ref.PaintTable[m_rOwner.TableId][iPaintTid].m_strName);
        Renderer[] rRendererList = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer rRenderer in rRendererList)
        {
            if (rRenderer == null)
            {
                continue;
            }

            if (rRenderer.material == null)
            {
                continue;
            }

            // Child renderers tagged Shadow are skipped so they keep their own texture.
            if (rRenderer.tag == "Shadow")
            {
                continue;
            }

            // Reading material gives each renderer its own material instance, so only this robot's
            // renderers change and the shared material does not.
            rRenderer.material.mainTexture = rTexture;
        }
    }

    /// <summary>
    /// Only changes the local field. Unlike SetBeatable, it is not sent to other clients.
    /// </summary>
    public void SetSteerable(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        m_bSteerable = (bool)rObject;
    }

    /// <summary>
    /// Does not set the field here. The owning client broadcasts a buffered RPC, so all clients,
    /// including ones that join later, apply the value. On other clients this call has no effect.
    /// </summary>
    public void SetBeatable(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        bool bBeatable = (bool)rObject;
        if (m_rOwner.PhotonView.isMine == true)
        {
            m_rOwner.PhotonView.RPC("SetBeatable", PhotonTargets.AllBuffered, bBeatable);
        }
    }

    /// <summary>
    /// RPC receiver matched by name and parameters; it is the only place m_bBeatable changes.
    /// </summary>
    [RPC]
    private void SetBeatable(bool bBeatable, PhotonMessageInfo rMessageInfo)
    {
        m_bBeatable = bBeatable;
    }

    /// <summary>
    /// Only the owner starts the buffered Destroy RPC, so the wreck sequence runs once on each
    /// client.
    /// </summary>
    public void Destroy(object rObject)
    {
        if (m_rOwner.PhotonView.isMine == true)
        {
            m_rOwner.PhotonView.RPC("Destroy", PhotonTargets.AllBuffered);
        }
    }

    /// <summary>
    /// Runs on every client. Physics is switched off first so the wreck neither collides nor falls,
    /// and effects use the position captured before the local player's robot is moved away.
    /// </summary>
    [RPC]
    private void Destroy(PhotonMessageInfo rMessageInfo)
    {
        // 開始休止
        collider.enabled = rigidbody.useGravity = false;

        // 摧毀處理
        Vector3 v3CurPos = transform.position;
        Quaternion qCurRot = transform.rotation;
        // CompShadow must be off while the robot sits below the map. Its Update puts the object
        // back at its last grounded position whenever its downward line cast finds no ground,
        // which would undo the move to y -1000.
        Singleton<MessageSystem>.Ref.SendMessage("CompShadow.Enable", m_rOwner.Id, m_rOwner.Id, false, 0.0f);

        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
            case GObjectType.GOT_OTHERPLAYER:
                {
                    // 本機玩家專用處理
                    if (m_rOwner.Type == GObjectType.GOT_PLAYER)
                    {
                        // The camera drops its target so it does not follow the robot below the
                        // map; Respawn sets it back.
                        Singleton<PlayerData>.Ref.Game.Camera.GetComponent<CompCamera>().Target = null;
                        // Parks the local robot far under the map instead of destroying it,
                        // keeping its rotation, so Respawn can reuse the same object.
                        transform.position = new Vector3(v3CurPos.x, -1000.0f, v3CurPos.z);
                        transform.rotation = qCurRot;

                        switch (Singleton<PlayerData>.Ref.VersusType)
                        {
                            case VersusType.VT_COLISEUM_1VSAI:
                            case VersusType.VT_COLISEUM_FFA:
                                {
                                    // Coliseum modes have no respawn. Countdown waits 1 s, shows
                                    // You Lose, waits these 3 s and returns to the lobby.
                                    StartCoroutine("Countdown", 3);
                                }
                                break;
                            case VersusType.VT_DESTRUCTION_1VS1:
                            case VersusType.VT_DESTRUCTION_2VS2:
                            case VersusType.VT_DESTRUCTION_3VS3:
                                {
                                    StartCoroutine("Countdown", ++m_iRepairs * 5.0f);
                                }
                                break;
                        }
                    }

                    // 所有人的處理
                    if (PhotonNetwork.isMasterClient == true)
                    {
                        // Only the master client spawns drops, so each wreck creates one scene
                        // object for all clients.
                        Vector3 v3ItemPos;
                        switch (Singleton<PlayerData>.Ref.VersusType)
                        {
                            case VersusType.VT_COLISEUM_FFA:
                                {
                                    // Range with ints excludes its maximum, so it returns 0 to 19.
                                    // The values 4, 17, 18 and 19 all become item 17, giving it a
                                    // 4 in 20 chance and each other id 1 in 20.
                                    int iGiftTid = UnityEngine.Random.Range(0, 20);
                                    if (iGiftTid == 4 || iGiftTid > 17)
                                    {
                                        iGiftTid = 17;
                                    }

                                    v3ItemPos = v3CurPos;
                                    // The item rests on the ground height at the wreck's x and z,
                                    // plus the item's own ground offset from the item table.
                                    v3ItemPos.y = FuncUtil.GetGroundHeight(v3ItemPos.x, v3ItemPos.z) + Singleton<TableSystem>.Ref.ItemTable[iGiftTid].m_fGroundOffset;
                                    // The last entry is the quantity: 40 for item 17, otherwise 1.
                                    object[] rInstanceData = { GObjectType.GOT_ITEM, -1, int.MaxValue, (iGiftTid != 17) ? 1 : 40 };
                                    PhotonNetwork.InstantiateSceneObject("Objects/Item/" + Singleton<TableSystem>.Ref.ItemTable[iGiftTid].m_strName, v3ItemPos, Quaternion.identity, 0, rInstanceData);
                                }
                                break;
                        }
                    }
                }
                break;
            case GObjectType.GOT_NPC:
                {
                    int iGiftTid = 17;
                    switch (m_rOwner.TableId)
                    {
                        case 12:
                        case 13:
                            {
                                // Table ids 12 and 13 roll 6 to 19 and drop only on 10 to 16, a 7
                                // in 14 chance; otherwise nothing drops.
                                iGiftTid = UnityEngine.Random.Range(6, 20);
                                if (iGiftTid >= 10 && iGiftTid <= 16)
                                {
                                    Vector3 v3ItemPos = v3CurPos;
                                    v3ItemPos.y = FuncUtil.GetGroundHeight(v3ItemPos.x, v3ItemPos.z) + Singleton<TableSystem>.Ref.ItemTable[iGiftTid].m_fGroundOffset;
                                    object[] rInstanceData = { GObjectType.GOT_ITEM, -1, int.MaxValue, 1 };
                                    PhotonNetwork.InstantiateSceneObject("Objects/Item/" + Singleton<TableSystem>.Ref.ItemTable[iGiftTid].m_strName, v3ItemPos, Quaternion.identity, 0, rInstanceData);
                                }
                            }
                            break;
                        default:
                            {
                                Vector3 v3ItemPos = v3CurPos;
                                v3ItemPos.y = FuncUtil.GetGroundHeight(v3ItemPos.x, v3ItemPos.z) + Singleton<TableSystem>.Ref.ItemTable[iGiftTid].m_fGroundOffset;
                                // Quantity grows by 10 every three reinforce levels. Levels 0 to 2
                                // give 10, 3 to 5 give 20, and level 7 gives (7 / 3 + 1) * 10 =
                                // 30. The default -1 also gives 10, because integer division
                                // truncates toward zero.
                                object[] rInstanceData = { GObjectType.GOT_ITEM, -1, int.MaxValue, (m_iReinforce / 3 + 1) * 10 };
                                GameObject rItemRef = PhotonNetwork.InstantiateSceneObject("Objects/Item/" + Singleton<TableSystem>.Ref.ItemTable[iGiftTid].m_strName, v3ItemPos, Quaternion.identity, 0, rInstanceData);
                                // The quantity is also sent to the spawned item by instance id.
                                // When no object came back, the message is skipped.
                                if (rItemRef != null)
                                    Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetQuantity", m_rOwner.Id, rItemRef.GetInstanceID(), (m_iReinforce / 3 + 1) * 10);
                            }
                            break;
                    }

                    // 開始休止
                    Singleton<MessageSystem>.Ref.SendMessage("CompAI.Enable", m_rOwner.Id, m_rOwner.Id, false);
                    // The NPC's object is handed to the wave system under its table id.
                    Singleton<WaveSystem>.Ref.Push(m_rOwner.TableId, gameObject);
                    // The Contains check means a repeated Destroy for the same NPC cannot advance
                    // the wave twice. When the last listed NPC goes, the next wave is WAVE + 1, or
                    // the current WAVE again if the wave table has no such row; for example, WAVE
                    // 5 with no row 6 starts Next(5).
                    if (Singleton<WaveSystem>.Ref.NpcList.Contains(m_rOwner) == true)
                    {
                        Singleton<WaveSystem>.Ref.NpcList.Remove(m_rOwner);
                        if (Singleton<WaveSystem>.Ref.NpcList.Count <= 0)
                        {
                            int iNextWaveTid = Singleton<GameData>.Ref.GetGVar("WAVE").IVal + 1;
                            if (Singleton<TableSystem>.Ref.WaveTable.ContainsKey(iNextWaveTid) == false)
                            {
                                Singleton<WaveSystem>.Ref.StartCoroutine("Next", Singleton<GameData>.Ref.GetGVar("WAVE").IVal);
                            }
                            else
                            {
                                Singleton<WaveSystem>.Ref.StartCoroutine("Next", iNextWaveTid);
                            }
                        }
                    }
                }
                break;
        }

        // 播放爆炸特效
        Instantiate(Resources.Load("Objects/Fx/F00"), v3CurPos + Vector3.up * 0.3f, qCurRot);

        // 播放爆炸聲音
        Singleton<SoundSystem>.Ref.PlaySFX(15, v3CurPos);
    }

    /// <summary>
    /// Does anything only for the local player's robot. Coliseum modes announce the loss and return
    /// to the lobby after fRemainTime. Other modes show the countdown, wait, and let the owning
    /// client broadcast a buffered Respawn.
    /// </summary>
    public System.Collections.IEnumerator Countdown(float fRemainTime)
    {
        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
                {
                    switch (Singleton<PlayerData>.Ref.VersusType)
                    {
                        case VersusType.VT_COLISEUM_1VSAI:
                        case VersusType.VT_COLISEUM_FFA:
                            {
                                yield return new WaitForSeconds(1.0f);
                                Singleton<PlayerData>.Ref.Game.DisplayNotice("You Lose");
                                yield return new WaitForSeconds(fRemainTime);
                                Singleton<PlayerData>.Ref.Game.GotoLobby();
                            }
                            break;
                        default:
                            {
                                Singleton<PlayerData>.Ref.Game.DisplayCountdown(fRemainTime);
                                yield return new WaitForSeconds(fRemainTime);
                                if (m_rOwner.PhotonView.isMine == true)
                                {
                                    m_rOwner.PhotonView.RPC("Respawn", PhotonTargets.AllBuffered);
                                }
                            }
                            break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Runs on every client. When the score board is already shown, the robot stays down with
    /// physics and shadow off.
    /// </summary>
    [RPC]
    private void Respawn(PhotonMessageInfo rMessageInfo)
    {
        if (Singleton<PlayerData>.Ref.Game.m_rScoreBoard.activeSelf == true)
        {
            return;
        }

        // 開始作動
        collider.enabled = rigidbody.useGravity = true;

        // 復活處理
        Vector3 v3SpawnPos = new Vector3(Singleton<PlayerData>.Ref.Game.SpawnPointList[m_iSpawnId].position.x, FuncUtil.GetGroundHeight(Singleton<PlayerData>.Ref.Game.SpawnPointList[m_iSpawnId].position.x, Singleton<PlayerData>.Ref.Game.SpawnPointList[m_iSpawnId].position.z), Singleton<PlayerData>.Ref.Game.SpawnPointList[m_iSpawnId].position.z);
        // The spawn position above takes x and z from SpawnPointList[m_iSpawnId] and y from the
        // ground there, ignoring the spawn point's own height, so SetSpawnId must have supplied a
        // valid index.
        Quaternion qSpawnRot = Singleton<PlayerData>.Ref.Game.SpawnPointList[m_iSpawnId].rotation;
        // Turns CompShadow back on after Destroy switched it off.
        Singleton<MessageSystem>.Ref.SendMessage("CompShadow.Enable", m_rOwner.Id, m_rOwner.Id, true);

        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_PLAYER:
                {
                    // Only the local player's robot is moved back here, and its camera, countdown
                    // display, health and state are restored. Other types only get the effect and
                    // sound below.
                    transform.position = v3SpawnPos;
                    transform.rotation = qSpawnRot;
                    Singleton<PlayerData>.Ref.Game.Camera.GetComponent<CompCamera>().Target = transform;
                    Singleton<PlayerData>.Ref.Game.m_rCountdown.SetActive(false);
                    Singleton<MessageSystem>.Ref.SendMessage("CompHealth.Charge", m_rOwner.Id, m_rOwner.Id);
                    Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", m_rOwner.Id, m_rOwner.Id, StateStandup.Ref);
                }
                break;
        }

        // 播放復活特效
        Instantiate(Resources.Load("Objects/Fx/F07"), v3SpawnPos, qSpawnRot);

        // 播放復活聲音
        Singleton<SoundSystem>.Ref.PlaySFX((int)SoundType.SFX_STANDUP, v3SpawnPos);
    }
}

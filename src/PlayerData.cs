/*
 * Session-wide holder, reached through Singleton<PlayerData>.Ref, for the current lobby, game and
 * player objects, the chosen battle and versus types, and the village, team and spawn ids. Every
 * property is a plain get and set with no checks; until assigned, values are null references, zero
 * ids and zero enum values.
 */
using UnityEngine;

public class PlayerData : Singleton<PlayerData>
{
    private UILobby m_rLobby;
    private Game m_rGame;
    private GObject m_rPlayer;

    private BattleType m_eBattleType;
    private VersusType m_eVersusType;
    private int m_iVillageId;
    private int m_iTeamId;
    private int m_iSpawnId;

    public UILobby Lobby
    {
        get { return m_rLobby; }
        set { m_rLobby = value; }
    }

    /// <summary>
    /// ObjectPool parks idle objects under this Game's transform, so it must be set before anything
    /// is pushed into a pool.
    /// </summary>
    public Game Game
    {
        get { return m_rGame; }
        set{ m_rGame = value; }
    }

    public GObject Player
    {
        get { return m_rPlayer; }
        set { m_rPlayer = value; }
    }

    public BattleType BattleType
    {
        get { return m_eBattleType; }
        set { m_eBattleType = value; }
    }

    public VersusType VersusType
    {
        get { return m_eVersusType; }
        set { m_eVersusType = value; }
    }

    public int VillageId
    {
        get { return m_iVillageId; }
        set { m_iVillageId = value; }
    }

    public int TeamId
    {
        get { return m_iTeamId; }
        set { m_iTeamId = value; }
    }

    public int SpawnId
    {
        get { return m_iSpawnId; }
        set { m_iSpawnId = value; }
    }
}

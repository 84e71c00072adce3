/// <summary>
/// Accumulates a player's score and shares it across clients. SetScore adds the payload to the
/// score held on the calling client and broadcasts the sum through a buffered RPC, so every client,
/// including later joiners, stores the same total. In free-for-all coliseum matches, the owning
/// client also shows a kill notice and adds 40 to the saved SILVER value on each update.
/// </summary>
public class CompScore : CompBase
{
    private float                       m_fScore = 0.0f;                    // 積分

    public float Score { get { return m_fScore; } }
    
    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompScore.SetScore", SetScore);
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void SetScore(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        float fScore = m_fScore + (float)rObject;
        m_rOwner.PhotonView.RPC("SetScore", PhotonTargets.AllBuffered, fScore);
    }

    [RPC]
    private void SetScore(float fScore, PhotonMessageInfo rMessageInfo)
    {
        m_fScore = fScore;

        if (m_rOwner.PhotonView.isMine == true)
        {
            switch (Singleton<PlayerData>.Ref.VersusType)
            {
                case VersusType.VT_COLISEUM_FFA:
                    {
                        Singleton<PlayerData>.Ref.Game.DisplayNotice(((int)m_fScore).ToString() + " Kills (Spanner x40)");

                        // 獎勵銀板手
                        Singleton<GameData>.Ref.GetGVar("SILVER").Val = (Singleton<GameData>.Ref.GetGVar("SILVER").IVal + 40).ToString();
                        Singleton<GameData>.Ref.Save();
                    }
                    break;
            }
        }
    }
}

/*
 * Solo-mode list entry that shows the next wave to play and offers a reset once enough waves are
 * cleared. Reset is not called directly: OnReset asks the lobby message box for confirmation and
 * passes this object and the method name "Reset".
 */
using UnityEngine;

public class UISoloListItem : UIBattleListItem
{
    public UIImageButton m_rReset;
    public UILabel       m_rWave;

    protected override void Start()
    {
        base.Start();

        // The reset button is enabled only once the saved wave index reaches 10.
        m_rReset.enabled = Singleton<GameData>.Ref.GetGVar("WAVE").IVal >= 10;

        // The saved wave index starts at 0, so the label shows it plus one.
        m_rWave.text = "Wave " + (Singleton<GameData>.Ref.GetGVar("WAVE").IVal + 1).ToString();
    }

    public void OnReset()
    {
        Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[21][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, gameObject, "Reset", true);
    }

    public void Reset()
    {
        Singleton<GameData>.Ref.GetGVar("WAVE").Val = "0";
        Singleton<GameData>.Ref.Save();

        m_rWave.text = "Wave 1";
    }
}

/// <summary>
/// Plays a sound by id at the object's position on every client. The owning client sends a buffered
/// RPC, null payloads and negative ids are ignored, and on other clients the request does nothing.
/// </summary>
public class CompSound : CompBase
{
    protected override void AddMessageListener()
    {
        m_rOwner.AddMessageListener("CompSound.PlaySound", PlaySound);
    }

    public void PlaySound(object rObject)
    {
        if (rObject == null)
        {
            return;
        }

        int iSoundTid = (int)rObject;
        if (iSoundTid < 0)
        {
            return;
        }

        if (m_rOwner.PhotonView.isMine == true)
        {
            m_rOwner.PhotonView.RPC("PlaySound", PhotonTargets.AllBuffered, iSoundTid);
        }
    }

    [RPC]
    private void PlaySound(int iSoundTid, PhotonMessageInfo rMessageInfo)
    {
        Singleton<SoundSystem>.Ref.PlaySFX(iSoundTid, transform.position);
    }
}

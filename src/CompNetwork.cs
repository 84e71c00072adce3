/*
 * Keeps a networked object's transform in step across clients. The owner writes position and
 * rotation each serialize tick. Other clients store these as targets and ease toward them in
 * Update, or snap straight to them when the object has moved 4 units or more. Start disables the
 * component offline and on the owner.
 */
using UnityEngine;

public class CompNetwork : CompBase 
{
    private Vector3 m_rAimPos = Vector3.zero;
    private Quaternion m_rAimRot = Quaternion.identity;

    /// <summary>
    /// Lerp rate per second; Start raises it to 30 for ammo. At 60 fps the default 10 moves about
    /// 17% of the remaining gap each frame.
    /// </summary>
    private float m_fSpeed = 10.0f;

    protected override void AddMessageListener()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        if (!PhotonNetwork.connected)
        {
            enabled = false;
        }
        else if (m_rOwner.PhotonView.isMine)
        {
            enabled = false;
        }

		m_rAimPos = transform.position;
        m_rAimRot = transform.rotation;

        if (m_rOwner.Type == GObjectType.GOT_AMMO)
        {
            m_fSpeed = 30.0f;
        }
    }

    private void Update()
    {
    	if (Vector3.Distance(m_rAimPos, transform.position) < 4.0f)
		{
            transform.position = Vector3.Lerp(transform.position, m_rAimPos, Time.deltaTime * m_fSpeed);
            transform.rotation = Quaternion.Lerp(transform.rotation, m_rAimRot, Time.deltaTime * m_fSpeed);
        }
        else
        {
            // A gap of 4 units or more is treated as a jump and applied at once instead of being
            // smoothed.
            transform.position = m_rAimPos;
            transform.rotation = m_rAimRot;
        }
    }

    private void OnPhotonSerializeView(PhotonStream rStream, PhotonMessageInfo rMessageInfo)
    {
        if (rStream.isWriting)
        {
            rStream.SendNext(transform.position);
            rStream.SendNext(transform.rotation);
        }
        else
        {
            m_rAimPos = (Vector3)rStream.ReceiveNext();
            m_rAimRot = (Quaternion)rStream.ReceiveNext();
        }
    }
}

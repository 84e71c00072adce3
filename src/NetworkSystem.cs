/*
 * Wraps Photon connection setup in a singleton. Init sets the send rates and turns off automatic
 * lobby joining, while Connect and Disconnect act only when the current connection state calls for
 * it. A one-shot OnCallback fires once Photon reports either a master-server connection or a
 * failure.
 */
using UnityEngine;


public class NetworkSystem : Singleton<NetworkSystem>
{
    //---------------------------------
    public delegate void Callback();

    /// <summary>
    /// Set this before Connect. It runs once and is then cleared, and it gets no argument, so
    /// success and failure look alike to it.
    /// </summary>
    public Callback OnCallback = null;


    //---------------------------------
    public override void Init()
    {
        PhotonNetwork.sendRate           = 30;
        PhotonNetwork.sendRateOnSerialize= 20;
        PhotonNetwork.autoJoinLobby      = false;
    }

    public override void Clear()
    {
        OnCallback = null;
    }

    public void Connect()
    {
        if(!PhotonNetwork.connected)
        {
            //연결 요청
            PhotonNetwork.ConnectToBestCloudServer("1.3");
        }
    }

    public void Disconnect()
    {
        if(PhotonNetwork.connected)
        {
            //연결 해제
            PhotonNetwork.Disconnect();
        }
    }

    private void OnConnectedToMaster()
    {
        if(OnCallback != null)
        {
            OnCallback();
            OnCallback = null;
        }
    }

    private void OnConnectionFail(DisconnectCause rCause)
    {
        if(OnCallback != null)
        {
            OnCallback();
            OnCallback = null;
        }
    }

    private void OnFailedToConnectToPhoton(DisconnectCause rCause)
    {
        OnConnectionFail(rCause);
    }
}

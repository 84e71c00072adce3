/*
 * Splash scene that initialises the game's singleton systems in a fixed order, waits two seconds,
 * fades in the loading panels, and then loads scene index 1.
 */
using UnityEngine;
using System.Collections;

public class UISplash : MonoBehaviour
{
    public GameObject m_rLoading;

	void Awake()
    {
	}

    /// <summary>
    /// Start is a coroutine so the two-second wait runs after all Init calls.
    /// </summary>
    IEnumerator Start()
    {
        Singleton<TableSystem>.Ref.Init();
        Singleton<InputSystem>.Ref.Init();
        Singleton<MessageSystem>.Ref.Init();
        Singleton<GObjectSystem>.Ref.Init();
        Singleton<NetworkSystem>.Ref.Init();
        Singleton<PhysicsSystem>.Ref.Init();
        Singleton<SoundSystem>.Ref.Init();
        Singleton<PlayerData>.Ref.Init();
        Singleton<GameData>.Ref.Init();
        Singleton<BillingSystem>.Ref.Init();
        Singleton<AdSystem>.Ref.Init();
        yield return new WaitForSeconds(2.0f);

        StartCoroutine("FadeOut");
    }

    IEnumerator FadeOut()
    {
        m_rLoading.SetActive(true);
        UIPanel[] rPanels = m_rLoading.GetComponentsInChildren< UIPanel >();
        foreach(UIPanel rPanel in rPanels)
        {
            // Each panel under the loading object tweens its alpha to 1 over 0.3 s, matching the
            // wait below before the scene switch.
            TweenAlpha.Begin(rPanel.gameObject, 0.3f, 1.0f);
        }
        yield return new WaitForSeconds(0.3f);

        Application.LoadLevel(1);
    }
}

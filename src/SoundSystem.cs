/*
 * Plays background music, positional effects and UI sounds using clips named in the sound table.
 * Awake loads every clip and builds three child AudioSources: two looping music sources that start
 * silent, and one for UI. PlayBGM swaps between the two music sources with one-second volume
 * fades, while each effect gets a short-lived object of its own. The BGM and SFX game settings
 * gate playback.
 */
using UnityEngine;
using System.Collections;


public class SoundSystem : Singleton<SoundSystem>
{
    //------------------------------------
    private AudioSource   m_rCurAudioSrc = null;
    private AudioSource[] m_rAudioSrcList= new AudioSource[3];   //BGM *2, UI *1

    
    //------------------------------------
    void Awake()
    {
        // The sound table must be loaded before Awake runs; each record's clip comes from
        // Resources under Sound/ plus its name.
        foreach(var rGroup in Singleton<TableSystem>.Ref.SoundTable)
        {
            foreach(var rItem in rGroup.Value)
            {
                rItem.Value.m_rClip = (AudioClip)Resources.Load("Sound/" + rItem.Value.m_strName);
            }
        }

        for(int i = 0; i < 3; i++)
        {
            m_rAudioSrcList[i] = new GameObject("AudioSource").AddComponent<AudioSource>();
            m_rAudioSrcList[i].transform.parent = transform;

            // Sources 0 and 1 are the music pair, muted so the first fade starts from silence;
            // source 2 keeps default settings for UI one-shots.
            if(i < 2)
            {
                m_rAudioSrcList[i].volume = 0.0f;
                m_rAudioSrcList[i].loop   = true;
            }
        }
    }

    public void PlayBGM(int iSoundTid)
    {
        if(!Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_BGM].ContainsKey(iSoundTid))
        {
            return;
        }

        if(m_rCurAudioSrc != null)
        {
            // The old track fades to zero over one second, and iTween then calls OnAudioEnd by
            // name with that source so it stops.
            Hashtable rHashTable = iTween.Hash(
                "audiosource", m_rCurAudioSrc,
                "volume", 0.0f,
                "time", 1.0f,
                "oncompletetarget", gameObject,
                "oncomplete", "OnAudioEnd",
                "oncompleteparams", m_rCurAudioSrc);

            iTween.AudioTo(m_rCurAudioSrc.gameObject, rHashTable);
        }

        // Alternates the two music sources: with none playing yet, source 0 is used, then 1, then
        // 0 again.
        AudioSource rNewAudioSource = m_rCurAudioSrc == m_rAudioSrcList[0] ? m_rAudioSrcList[1] : m_rAudioSrcList[0];
        rNewAudioSource.clip = Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_BGM][iSoundTid].m_rClip;

        Hashtable rAudioToHashTable = iTween.Hash(
            "audiosource", rNewAudioSource,
            "volume", Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_BGM][iSoundTid].m_fVolume,
            "time", 1.0f);

        iTween.AudioTo(rNewAudioSource.gameObject, rAudioToHashTable);

        m_rCurAudioSrc = rNewAudioSource;

        // With BGM turned off, the new track is stopped but stays set up, so a later
        // ToggleBGM(true) can start it.
        if(Singleton<GameData>.Ref.GetGVar("BGM").IVal > 0)
        {
            m_rCurAudioSrc.Play();
        }
        else
        {
            m_rCurAudioSrc.Stop();
        }
    }

    public void OnAudioEnd(AudioSource rAudioSource)
    {
        rAudioSource.Stop();
    }

    public void ToggleBGM(bool bToggle)
    {
        if(m_rCurAudioSrc == null)
        {
            return;
        }

        // Play or Stop is called only on a change of state; Play after Stop starts the clip from
        // its beginning.
        if(bToggle)
        {
            if(!m_rCurAudioSrc.isPlaying)
            {
                m_rCurAudioSrc.Play();
            }
        }
        else
        {
            if(m_rCurAudioSrc.isPlaying)
            {
                m_rCurAudioSrc.Stop();
            }
        }
    }

    public void PlaySFX(int iSoundTid, Vector3 rPoint)
    {
        if(Singleton<GameData>.Ref.GetGVar("SFX").IVal <= 0)
        {
            return;
        }

        if(!Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_SFX].ContainsKey(iSoundTid))
        {
            return;
        }

        // Each effect gets its own object under the game root at the given point, so several can
        // sound at once.
        GameObject rGameObject = new GameObject("AudioSource");
        rGameObject.transform.parent   = Singleton<PlayerData>.Ref.Game.transform;
        rGameObject.transform.position = rPoint;
        rGameObject.transform.rotation = Quaternion.identity;
        rGameObject.transform.localScale = Vector3.one;

        AudioSource rAudioSource = rGameObject.AddComponent<AudioSource>();
        rAudioSource.clip        = Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_SFX][iSoundTid].m_rClip;
        rAudioSource.volume      = Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_SFX][iSoundTid].m_fVolume;
        rAudioSource.minDistance = 5.0f;
        rAudioSource.maxDistance = 500.0f;
        rAudioSource.Play();
        // The clip must be loaded, because its length sets when the object is destroyed.
        Object.Destroy(rGameObject, rAudioSource.clip.length);
    }

    public void PlayUI(int iSoundTid)
    {
        if(!Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_UI].ContainsKey(iSoundTid))
        {
            return;
        }

        PlayUI(Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_UI][iSoundTid].m_rClip,
                Singleton<TableSystem>.Ref.SoundTable[(int)SoundRecord.SoundType.ST_UI][iSoundTid].m_fVolume);
    }

    public void PlayUI(AudioClip rClip, float fVolume)
    {
        if(Singleton<GameData>.Ref.GetGVar("SFX").IVal <= 0)
        {
            return;
        }

        // PlayOneShot lets UI sounds overlap on the shared source; UI sounds follow the SFX
        // setting, not a separate one.
        m_rAudioSrcList[2].PlayOneShot(rClip, fVolume);
    }
}

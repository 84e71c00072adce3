/*
 * Runs solo waves. It keeps one object pool per robot class and creates pooled robots over the
 * network. Each wave stores its index, shows a notice and shuffles the spawn points. It then
 * spawns the wave's robots one at a time with an effect, a sound and delays. Each robot is
 * configured through messages for AI, shadow, reinforce, paint, team, health and state, and may
 * drop an item. Spawned NPCs collect in NpcList. Pop and Push route to the pool for a robot tid
 * and do nothing for unknown tids.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaveSystem : Singleton<WaveSystem>
{
    List<GObject>                      m_rNpcList = new List<GObject>();
    Dictionary<int, ObjectPool>        m_rObjectPoolDic = new Dictionary<int, ObjectPool>();

    public List< GObject > NpcList
    {
        get { return m_rNpcList; }
    }

//---------------------------------------------------------------------------------------------------

    void Awake()
    {
        foreach(KeyValuePair< int, RobotRecord > rPair in Singleton<TableSystem>.Ref.RobotTable)
        {
            // The pool's factory receives the robot tid as user data and instantiates that class's
            // prefab as an NPC.
            m_rObjectPoolDic.Add(rPair.Key, new ObjectPool(Singleton<PlayerData>.Ref.Game.transform, delegate(object rUserData)
            {
                return PhotonNetwork.Instantiate("Objects/Robot/" + Singleton<TableSystem>.Ref.RobotTable[(int)rUserData].m_strName, Vector3.zero, Quaternion.identity, 0, new object[]{GObjectType.GOT_NPC, 1});
            }));
        }
    }

//---------------------------------------------------------------------------------------------------

	void Start()
    {
        // Resumes from the saved wave index.
        StartCoroutine("Next", Singleton<GameData>.Ref.GetGVar("WAVE").IVal);
	}

    public IEnumerator Next(int iWaveId)
    {
        // The index is saved before anything spawns, so restarting resumes at this wave.
        Singleton<GameData>.Ref.GetGVar("WAVE").Val = iWaveId.ToString();
        Singleton<GameData>.Ref.Save();

        yield return new WaitForSeconds(1.0f);

        Singleton<PlayerData>.Ref.Game.DisplayNotice("Wave " + (iWaveId + 1).ToString());

        yield return new WaitForSeconds(3.0f);

        List<Transform> rSpawnList = new List<Transform>();
        // Spawn point 0 is excluded from the list.
        for(int i = 1; i < Singleton<PlayerData>.Ref.Game.SpawnPointList.Length; ++i)
        {
            rSpawnList.Add(Singleton<PlayerData>.Ref.Game.SpawnPointList[i]);
        }

        // The swap starts at index 1, so element 0 of the copied list (spawn point 1) never moves
        // and always takes the first NPC; the other elements are shuffled. Random.Range with ints
        // excludes the maximum.
        for(int i = 1; i < rSpawnList.Count; ++i)
        {
            Transform rTemp = rSpawnList[i];
            int       iRand = Random.Range(i, rSpawnList.Count);
            rSpawnList[i]   = rSpawnList[iRand];
            rSpawnList[iRand] = rTemp;
        }

        WaveRecord rRecord = Singleton<TableSystem>.Ref.WaveTable[iWaveId];

        // The wave needs no more robots than there are entries in rSpawnList, and its reinforce
        // and item lists must be at least as long as its robot list.
        int iNpcCount = rRecord.m_rRobotList.Count;
        for(int i = 0; i < iNpcCount; ++i)
        {
            Vector3 rPosition = new Vector3(rSpawnList[i].position.x, FuncUtil.GetGroundHeight(rSpawnList[i].position.x, rSpawnList[i].position.z), rSpawnList[i].position.z);
            Quaternion rRotation = rSpawnList[i].rotation;

            Instantiate(Resources.Load("Objects/Fx/F07"), rPosition, rRotation);
            Singleton<SoundSystem>.Ref.PlaySFX((int)SoundType.SFX_STANDUP, rPosition);
            yield return new WaitForSeconds(0.5f);

            // Pop returns null when no pool exists for the tid.
            GameObject rObject      = Pop(rRecord.m_rRobotList[i]);
            rObject.transform.position = rPosition;
            rObject.transform.rotation = rRotation;

            m_rNpcList.Add(rObject.GetComponent< GObject >());

            rObject.rigidbody.useGravity = rObject.collider.enabled = true;

            // Messages are addressed by the Unity instance id of the spawned object.
            int iId = rObject.GetInstanceID();
            Singleton<MessageSystem>.Ref.SendMessage("CompAI.Enable", iId, iId, true, 0);
            Singleton<MessageSystem>.Ref.SendMessage("CompShadow.Enable", iId, iId, true, 0);  
            Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetReinforce", iId, iId, rRecord.m_rReinforceList[i], 0);
            // Paint is the reinforce level divided by 3 with integer division, e.g. 7 gives paint
            // 2.
            Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetPaint", iId, iId, rRecord.m_rReinforceList[i] / 3, 0);
            Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetTeamId", iId, iId, 1, 0);
            Singleton<MessageSystem>.Ref.SendMessage("CompHealth.Charge", iId, iId, null, 0);
            Singleton<MessageSystem>.Ref.SendMessage("CompFSM.ChangeState", iId, iId, StateStandup.Ref, 0);

            // A negative item id means this robot drops nothing; otherwise the item is created as
            // a scene object that carries the robot's instance id.
            if(rRecord.m_rItemList[i] >= 0)
            {
                PhotonNetwork.InstantiateSceneObject("Objects/Item/" + Singleton<TableSystem>.Ref.ItemTable[rRecord.m_rItemList[i]].m_strName, rPosition, rRotation, 0, new object[]{GObjectType.GOT_ITEM, -1, iId, 1});
            }

            // A random gap of 1 to 2 seconds separates robots.
            yield return new WaitForSeconds(Random.Range(1.0f, 2.0f));
        }
    }

    public GameObject Pop(int iRobotTid)
    {
        if(m_rObjectPoolDic.ContainsKey(iRobotTid) == false) return null;
        return m_rObjectPoolDic[iRobotTid].Pop(iRobotTid);
    }

    public void Push(int iRobotTid, GameObject rObject)           
    {
        if(m_rObjectPoolDic.ContainsKey(iRobotTid) == false) return;
        m_rObjectPoolDic[iRobotTid].Push(rObject);
    }
}

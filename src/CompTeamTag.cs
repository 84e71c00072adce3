/*
 * Attaches a team tag to other players' robots. In Start, a robot with team id 0 or more gets the
 * prefab Objects/Misc/T0 followed by that id, such as T01 for team 1. The tag is parented under
 * the robot's HealthBar child, with local position, rotation and scale reset.
 */
using UnityEngine;

public class CompTeamTag : CompBase
{
    protected override void AddMessageListener()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        switch (m_rOwner.Type)
        {
            case GObjectType.GOT_OTHERPLAYER:
                {
                    // TeamId is read once here, so it must be set before Start; later changes
                    // leave the tag as it is.
                    int iTeamId = m_rOwner.GetComponent<CompRobot>().TeamId;
                    if (iTeamId >= 0)
                    {
                        GameObject rTagRef = (GameObject)Instantiate(Resources.Load("Objects/Misc/T0" + iTeamId.ToString()), Vector3.zero, Quaternion.identity);
                        rTagRef.transform.parent = FuncUtil.GetTransformByName(gameObject, "HealthBar");
                        rTagRef.transform.localPosition = Vector3.zero;
                        rTagRef.transform.localRotation = Quaternion.identity;
                        rTagRef.transform.localScale = Vector3.one;
                    }
                }
                break;
        }
    }
}

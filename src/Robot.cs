/*
 * Record of one robot's id, team, nickname, score and spanners; sorting by CompareTo puts the
 * highest score first.
 */
using System;

public class Robot : IComparable
{
    public int m_iId;
    public int m_iTeamId;
    public string m_strNickname;
    public float m_fScore;
    public int m_iSpanner;

    public int CompareTo(object rObject)
    {
        return m_fScore.CompareTo(((Robot)rObject).m_fScore) * -1;
    }
}

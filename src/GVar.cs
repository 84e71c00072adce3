/*
 * Holds one setting as a string and parses it as an int or float on every read.
 */
using UnityEngine;

public class GVar
{
	#region Variables
	private string m_strVal = string.Empty;
	#endregion

	#region Properties
	public string Val
	{
		get { return m_strVal; }
		set { m_strVal = value; }
	}

	public int IVal
	{
		get { return int.Parse(m_strVal); }
	}

	public float FVal
	{
		get { return float.Parse(m_strVal); }
	}
	#endregion
}

using UnityEngine;

/// <summary>
/// The weapon trail of a swung item; CompItem switches it on for the swing and off after it.
/// </summary>
public class Swoosh : MonoBehaviour
{
	public bool Emit = false;
}

/*
 * Holds whether sound is on, as a plain property only.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public bool SoundEnabled { get; set; }
}

/*
 * Holds the music settings as plain properties, with no playing logic.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
	public bool MusicEnabled { get; set; }
	public float MusicVolume { get; set; }
}

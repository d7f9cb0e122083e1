using UnityEngine;

/// <summary>
/// The game's music. There is no audio behind it, so it only keeps whether the music is paused (while an ad
/// plays).
/// </summary>
public class MusicBehaviour : SingletonMonoBehaviour<MusicBehaviour>
{
	public bool paused { get; private set; }

	public void PauseMusic(bool pPause)
	{
		paused = pPause;
		Debug.Log("[Music] " + (pPause ? "paused" : "playing"));
	}
}

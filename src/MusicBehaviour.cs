using UnityEngine;

/// <summary>
/// The game's music. There is no audio behind it, so it only keeps whether the music is paused (while an ad
/// plays), and the track and ambience chosen.
/// </summary>
public class MusicBehaviour : SingletonMonoBehaviour<MusicBehaviour>
{
	public enum Music
	{
		Menu,
		Game
	}

	public enum eAmbient
	{
		None,
		Theatre
	}

	public bool paused { get; private set; }

	public Music playing { get; set; }

	public eAmbient PlayingAmbient { get; set; }

	public void PauseMusic(bool pPause)
	{
		paused = pPause;
		Debug.Log("[Music] " + (pPause ? "paused" : "playing"));
	}
}

using UnityEngine;

/// <summary>
/// A respawn trigger of the track (layer 17): in the tutorial a hit puts the runner back where it stands.
/// </summary>
public class RespawnTriggerTrackView : MonoBehaviour
{
	public Vector3 GetRespawnPoint()
	{
		return transform.position;
	}
}

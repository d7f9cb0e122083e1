using UnityEngine;

/// <summary>
/// The root of a track piece: how long it is along z from where it is laid. Its lane items sit under TrackLayers.
/// </summary>
public class TrackNodeLayerMgr : MonoBehaviour
{
	/// <summary>
	/// Why lane items are taken off the track.
	/// </summary>
	public enum DestroyType
	{
		SkateboardCollision
	}

	public float m_Length = 60f;
}

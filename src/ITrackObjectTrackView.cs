using UnityEngine;

/// <summary>
/// A track object as it stands on the track.
/// </summary>
public interface ITrackObjectTrackView
{
	GameObject gameObject { get; }
}

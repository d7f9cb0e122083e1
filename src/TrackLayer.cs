using UnityEngine;

/// <summary>
/// A layer of a track piece; its children are the lane items (obstacles, rails, triggers, pickups).
/// </summary>
public class TrackLayer : MonoBehaviour
{
	/// <summary>
	/// Which items a range takes: Whole those lying wholly inside it, Partial also those reaching into it.
	/// </summary>
	public enum RangeType
	{
		Whole,
		Partial
	}
}

using UnityEngine;

/// <summary>
/// An obstacle of the track: the name a death on it is logged under and the cutscene it calls for. Each one is its
/// own grind group, so the rails of a combo are told apart.
/// </summary>
public class TrackObjectCollision : MonoBehaviour, ITrackObjectTrackView
{
	public string metricDeathName;

	public eCollisionCutsceneType m_CutsceneType = eCollisionCutsceneType.None;

	/// <summary>
	/// The id of the rail the collider belongs to; empty when it belongs to none.
	/// </summary>
	public static string FindGrindGroup(Collider pCollider)
	{
		TrackObjectCollision lObject = pCollider == null ? null : pCollider.GetComponentInParent<TrackObjectCollision>();
		return lObject == null ? string.Empty : lObject.GetInstanceID().ToString();
	}
}

using UnityEngine;

public static class TrackSystemHelper
{
	/// <summary>
	/// The cutscene the collider's obstacle names; false (and None) when it names none.
	/// </summary>
	public static bool TryGetCutsceneType(Collider pCollider, out eCollisionCutsceneType pType)
	{
		TrackObjectCollision lObject = pCollider == null ? null : pCollider.GetComponentInParent<TrackObjectCollision>();
		pType = lObject == null ? eCollisionCutsceneType.None : lObject.m_CutsceneType;
		return pType != eCollisionCutsceneType.None;
	}
}

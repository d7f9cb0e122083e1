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

	/// <summary>
	/// A copy of the obstacle the collider belongs to, at that pose, for a death cutscene; null (and the type None)
	/// when the obstacle calls for no cutscene.
	/// </summary>
	public static ITrackObjectTrackView TryCreateCutsceneObject(Collider pCollider, Vector3 pPosition, Quaternion pRotation, out eCollisionCutsceneType pType)
	{
		if (!TryGetCutsceneType(pCollider, out pType))
		{
			return null;
		}
		GameObject lCopy = Object.Instantiate(pCollider.GetComponentInParent<TrackObjectCollision>().gameObject);
		lCopy.transform.position = pPosition;
		lCopy.transform.rotation = pRotation;
		return lCopy.GetComponent<TrackObjectCollision>();
	}
}

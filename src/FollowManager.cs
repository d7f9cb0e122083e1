using UnityEngine;

/// <summary>
/// The objects below it that follow another (FollowGameObject); ResetMovement puts them back in place at once.
/// </summary>
public class FollowManager : SingletonMonoBehaviour<FollowManager>
{
	public void ResetMovement()
	{
		foreach (FollowGameObject lFollower in GetComponentsInChildren<FollowGameObject>(true))
		{
			lFollower.SetInitialPositionAndOrientation();
		}
	}
}

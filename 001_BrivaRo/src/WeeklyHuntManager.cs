using UnityEngine;

/// <summary>
/// The weekly token hunt: the tokens collected this week are kept in the "WeeklyHuntTokens" setting.
/// </summary>
public class WeeklyHuntManager : SingletonMonoBehaviour<WeeklyHuntManager>
{
	public void TokenCollected()
	{
		Debug.Log("[WeeklyHuntManager] Tokens this week: " + User.Instance.IncrementSetting("WeeklyHuntTokens", 1));
	}
}

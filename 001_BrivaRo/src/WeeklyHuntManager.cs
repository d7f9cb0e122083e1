/// <summary>
/// The weekly token hunt: the tokens collected this week are kept in the "WeeklyHuntTokens" setting.
/// </summary>
public class WeeklyHuntManager : SingletonMonoBehaviour<WeeklyHuntManager>
{
	public void TokenCollected()
	{
		User.Instance.IncrementSetting("WeeklyHuntTokens", 1);
	}
}

/// <summary>
/// The daily word's page, opened from the main menu: the word, how far it is spelled, the day's reward (coins, or
/// a mystery box) and the time left; once the word is spelled and its reward not given, a button collects it.
/// </summary>
public class DailyChallengePage : UIScreen
{
	public override void OnEnable()
	{
		base.OnEnable();
		SetupDailyChallengeMenu();
	}

	public void SetupDailyChallengeMenu()
	{
		LetterPickupManager lLetters = LetterPickupManager.Instance;
		LocalisationManager lText = LocalisationManager.Instance;
		if (lLetters.CurrentWord != null)
		{
			GetLabel("ManagedLabel DailyWord").text = lLetters.CurrentWord;
			GetLabel("ManagedLabel DailyProgress").text = lLetters.Progress + "/" + lLetters.CurrentWord.Length;
		}
		int lCoins = lLetters.GetRewardValue();
		GetLabel("ManagedLabel DailyReward").text = lCoins == -1 ? lText.GetLocalisation("DailyChallenge_RewardMysteryBox")
			: string.Format(lText.GetLocalisation("DailyChallenge_RewardCoins"), lCoins);
		GetLabel("ManagedLabel DailyTime").text = lLetters.GetDailyChallengeTimeRemain();
		GetButton("ManagedButton DailyCollect").gameObject.SetActive(lLetters.TodayComplete && !lLetters.HasRewardBeenGiven);
	}

	public void ShowMenu()
	{
		DisplayPanel("MainMenu", false);
		DisplayPanel("DailyChallenge", true);
	}

	public void CollectCallback()
	{
		LetterPickupManager.Instance.ApplyDailyReward(false);
		SetupDailyChallengeMenu();
	}

	public void CloseCallback()
	{
		DisplayPanel("DailyChallenge", false);
		DisplayPanel("MainMenu", true);
	}
}

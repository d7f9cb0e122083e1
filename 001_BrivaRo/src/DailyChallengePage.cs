/// <summary>
/// The daily word's page: the word and how far it is spelled.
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
		if (lLetters.CurrentWord != null)
		{
			GetLabel("ManagedLabel DailyWord").text = lLetters.CurrentWord;
			GetLabel("ManagedLabel DailyProgress").text = lLetters.Progress + "/" + lLetters.CurrentWord.Length;
		}
	}
}

using UnityEngine;

/// <summary>
/// Offered when the runner dies, over the end-of-run cover: save me to run on from where it fell, before the
/// countdown runs out; skipping it or letting it run out ends the run.
/// </summary>
public class SaveMeScreen : UISingletonScreen<SaveMeScreen>
{
	public float m_CountdownTime = 5f;

	private float m_TimeLeft;

	public void ShowMenu()
	{
		gameObject.SetActive(true);
		ResetTime();
	}

	/// <summary>
	/// Starts the countdown again.
	/// </summary>
	public void ResetTime()
	{
		m_TimeLeft = m_CountdownTime;
		ShowTime();
	}

	void Update()
	{
		m_TimeLeft -= Time.deltaTime;
		ShowTime();
		if (m_TimeLeft <= 0f)
		{
			SaveMeSkipCallback();
		}
	}

	private void ShowTime()
	{
		GetLabel("ManagedLabel SaveMeTime").text = Mathf.CeilToInt(Mathf.Max(0f, m_TimeLeft)).ToString();
	}

	public void SaveMeCallback()
	{
		gameObject.SetActive(false);
		DisplayPanel("Magazine", false);
		SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_triggerRevivals, 1);
		HugoController.Instance.SaveMeResumeGame();
	}

	/// <summary>
	/// The run ends: the results follow, or first the weekly hunt's prize while one is ready.
	/// </summary>
	public void SaveMeSkipCallback()
	{
		gameObject.SetActive(false);
		DisplayPanel("Magazine", false);
		GameController.Instance.state = GameController.State.Result;
		if (WeeklyHuntManager.Instance.PrizeReady)
		{
			WeeklyHuntPrizePage.OpenMenu();
		}
		else
		{
			ResultsPage.OpenMenu();
		}
	}
}

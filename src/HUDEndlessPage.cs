using System.Collections;
using UnityEngine;

/// <summary>
/// The run's heads-up display on panel HUDEndless: score and distance (UI.UpdateValues writes them), the
/// tutorial text, the grind combo and its score, the manual bar, bonus scores and notices.
/// </summary>
public class HUDEndlessPage : UISingletonScreen<HUDEndlessPage>
{
	public UIProgressBar m_ManualBar;

	[Tooltip("Seconds a bonus score, a distance milestone or a notice stays up")]
	public float m_MessageTime = 2f;

	private bool m_GrindCombo;

	public void ShowMenu()
	{
		gameObject.SetActive(true);
		UiInstance.UpdateValues();
	}

	public void HideMenu()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (m_GrindCombo)
		{
			GetLabel("ManagedLabel GrindScore").text = HugoController.Instance.SubGrindComboScore.ToString();
		}
	}

	/// <summary>
	/// The tutorial's last text stays up for a while.
	/// </summary>
	public void TutorialComplete()
	{
		UILabel lLabel = GetLabel("ManagedLabel Tutorial");
		Show("ManagedLabel Tutorial", lLabel.text);
	}

	/// <summary>
	/// Shows a bonus score and adds it to the run's score.
	/// </summary>
	public void SpawnSubScore(int pScore)
	{
		UiInstance.m_Score += pScore;
		UiInstance.UpdateValues();
		Show("ManagedLabel SubScore", "+" + pScore);
	}

	public void ShowDistance(float pDistance)
	{
		Show("ManagedLabel Milestone", pDistance.ToString("0") + "m");
	}

	public void ShowNoSkateboards()
	{
		Show("ManagedLabel NoSkateboards", SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("HUD_NoSkateboards"));
	}

	public void GrindComboStart()
	{
		m_GrindCombo = true;
	}

	public void GrindComboMultiplier(int pCombo)
	{
		GetLabel("ManagedLabel GrindCombo").text = "x" + pCombo;
	}

	public void GrindNewRail()
	{
		GetLabel("ManagedLabel GrindScore").text = HugoController.Instance.SubGrindComboScore.ToString();
	}

	public void GrindReset()
	{
		GetLabel("ManagedLabel GrindCombo").text = string.Empty;
		GetLabel("ManagedLabel GrindScore").text = string.Empty;
	}

	/// <summary>
	/// The combo is over: unless it failed, its score counts.
	/// </summary>
	public void GrindComboEnd(bool pFail)
	{
		if (!pFail)
		{
			SpawnSubScore(HugoController.Instance.SubGrindComboScore);
		}
		m_GrindCombo = false;
		GrindReset();
		GrindManualEnabled(false);
	}

	public void GrindEnd()
	{
		GrindManualProgress(0f);
	}

	public void GrindManualEnabled(bool pEnabled)
	{
		m_ManualBar.gameObject.SetActive(pEnabled);
	}

	public void GrindManualProgress(float pProgress)
	{
		m_ManualBar.value = pProgress;
	}

	public void EndGame()
	{
		m_GrindCombo = false;
		GrindReset();
		GrindManualEnabled(false);
		StopAllMessages();
	}

	private void Show(string pLabel, string pText)
	{
		UILabel lLabel = GetLabel(pLabel);
		lLabel.text = pText;
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Clear(lLabel, pText));
		}
	}

	private IEnumerator Clear(UILabel pLabel, string pText)
	{
		yield return new WaitForSeconds(m_MessageTime);
		if (pLabel.text == pText)
		{
			pLabel.text = string.Empty;
		}
	}

	private void StopAllMessages()
	{
		GetLabel("ManagedLabel SubScore").text = string.Empty;
		GetLabel("ManagedLabel Milestone").text = string.Empty;
		GetLabel("ManagedLabel NoSkateboards").text = string.Empty;
	}
}

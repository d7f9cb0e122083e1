/*
 * Runs the weekly hunt prize reveal. Enabling the panel disables the back button and switches to
 * the cutscene camera, with only the token child of the mystery box visible. WeeklyHuntCollect
 * swaps the token for an instance of the reward model and starts a two-second count-up. Update
 * drives that animation while a target quantity is pending, then reveals the continue button.
 * Tapping continue fades to black, destroys the model, restores the main camera and opens the
 * results page.
 */
using UnityEngine;

public class WeeklyHuntPrizePage : UIScreen {

    private const float kWeeklyHuntAnimDuration = 2.0f;
    /// <summary>
    /// Also acts as the animation flag. Update only animates while this is above zero, and it is
    /// reset to zero when the animation ends, so a reward quantity of zero or less never animates
    /// and never shows the continue button.
    /// </summary>
    private int weeklyHuntTarget = 0;
    private string weeklyHuntType;
    private float weeklyHuntAnimRemain = 0.0f;
    private Transform weeklyHuntPrize;
	private WeeklyHuntData weeklyHuntReward;

    public override void OnEnable()
    {
        base.OnEnable();

        WeeklyHuntCallback();
        GameController.Instance.BackButtonEnabled = false;
    }

/// <summary>
/// Pairs with OnEnable so the back button is usable again once the panel goes away.
/// </summary>
void OnDisable() {
	GameController.Instance.BackButtonEnabled = true;
}

    public static void OpenMenu()
    {
        UI.Instance.DisplayPanel("WeeklyHuntReward", true);
    }

    public void HideMenu()
    {
        UI.Instance.DisplayPanel("WeeklyHuntReward", false);
    }

    public void WeeklyHuntCallback()
    {
        UILabel label = GetLabel("ManagedLabel WeeklyHuntReward");
		label.text = LocalisationManager.Instance.GetLocalisation("WeeklyHuntCollectPrompt");

        // Hide the continue button until the animation has completed
        UISprite continueButton = GetSprite("ManagedSprite WeeklyHunt TapContinue");
		continueButton.gameObject.SetActive(false);

        DisplayPanel("SaveMe", false);
        DisplayPanel("Resume", false);

        UISprite prize = GetSprite("ManagedSprite HuntCollect Reward");
		prize.gameObject.SetActive(true);

        UiInstance.m_MainCameraGO.SetActive(false);

		CutsceneManager.Instance.StopCutscene();

        // Turn on the token for the collection section
		CutsceneManager.Instance.CutsceneCameraGameObject = true;
		CutsceneManager.Instance.CutsceneCamera.depth = 15;
        HugoController.Instance.m_CutsceneMysteryBox.SetActive(true);

        // Hides every child of the mystery box so the token enabled just below is the only one
        // left showing.
        for (int i = 0; i < HugoController.Instance.m_CutsceneMysteryBox.transform.childCount; ++i)
            HugoController.Instance.m_CutsceneMysteryBox.transform.GetChild(i).gameObject.SetActive(false);

        Transform hugoToken = HugoController.Instance.m_CutsceneMysteryBox.transform.FindChild("Hugo_Token");
        hugoToken.gameObject.SetActive(true);
    }

    public void WeeklyHuntCollect()
    {
        // OPEN THE WEEKLY HUNT PRIZE.
        UISprite prize = GetSprite("ManagedSprite HuntCollect Reward");
        prize.gameObject.SetActive(false);

		// The prize is read before CollectPrize is called, and this reference is kept for the
		// plural lookup in WeeklyHuntUpdate.
		weeklyHuntReward = WeeklyHuntManager.Instance.GetCurrentHuntPrize();
		WeeklyHuntManager.Instance.CollectPrize();

        Transform hugoToken = HugoController.Instance.m_CutsceneMysteryBox.transform.FindChild("Hugo_Token");
        GameObject prizeObject = Instantiate(weeklyHuntReward.m_rewardModel);
        weeklyHuntPrize = prizeObject.transform;

        // The instance is parented under the mystery box, so it is seen through the cutscene
        // camera set up in WeeklyHuntCallback.
        Generic.ObjectAttach(weeklyHuntPrize, HugoController.Instance.m_CutsceneMysteryBox.transform);
        hugoToken.gameObject.SetActive(false);
        weeklyHuntPrize.gameObject.SetActive(true);

        weeklyHuntTarget = weeklyHuntReward.m_rewardQuantity;
        weeklyHuntType = LocalisationManager.Instance.GetLocalisation("MysteryBox_Prize");
        weeklyHuntAnimRemain = kWeeklyHuntAnimDuration;

        Transform sparkles = HugoController.Instance.m_CutsceneMysteryBox.transform.FindChild("OpenEffect");
        sparkles.gameObject.SetActive(true);
        ParticleSystem part = sparkles.GetComponent<ParticleSystem>();
        part.Play();
    }

    public void WeeklyHuntTapToContinue()
    {
        CutsceneManager.Instance.StopCutscene();
        UiInstance.FadeScreen(true, Color.black, WeeklyHuntFadeToBlackComplete);
    }

    private void WeeklyHuntFadeToBlackComplete()
    {
        UiInstance.FadeScreen(false, Color.black, null);
        // weeklyHuntPrize is only assigned in WeeklyHuntCollect, so this path expects the prize to
        // have been collected first.
        Destroy(weeklyHuntPrize.gameObject);

        WeeklyHuntExitCallback();
    }

    public void WeeklyHuntExitCallback()
    {
        base.CancelInvoke();
        CutsceneManager.Instance.StopCutscene();
        UiInstance.m_MainCameraGO.SetActive(true);
        DisplayPanel("WeeklyHuntReward", false);
        Resources.UnloadUnusedAssets();

        ResultsPage.OpenMenu();
    }

    private void WeeklyHuntUpdate()
    {
        UILabel label = GetLabel("ManagedLabel WeeklyHuntReward");

        weeklyHuntAnimRemain -= Time.deltaTime;
        // Progress runs from 0 to 1 over the duration. For example, with 0.5 seconds remaining, 1
        // - 0.5/2 gives 0.75, so the model is drawn at three-quarters scale.
        float percentage = Mathf.Lerp(0.0f, 1.0f, (1.0f - (weeklyHuntAnimRemain / kWeeklyHuntAnimDuration)));
        weeklyHuntPrize.localScale = new Vector3(percentage, percentage, percentage);

        if (weeklyHuntAnimRemain <= 0.0f)
        {
            // The last frame can overshoot below zero, so the value is clamped to leave the model
            // at full scale on later frames.
            weeklyHuntAnimRemain = 0.0f;

            // refresh the label text to get the correct plural at the end of the animation
            label.text = string.Format(weeklyHuntType, weeklyHuntTarget, LocalisationManager.Instance.GetLocalisationPlural(weeklyHuntReward.m_Id, weeklyHuntTarget));

            // disable the interim effect;
            weeklyHuntTarget = 0;

            // show the tap to continue sprite
            UISprite continueButton = GetSprite("ManagedSprite WeeklyHunt TapContinue");
			continueButton.gameObject.SetActive(true);
        }
        else
        {
            // The cast truncates. For a target of 10 with 0.1 seconds left, t is 0.95 and the
            // label shows 9, so the full amount only appears in the final branch.
            int interimValue = (int)Mathf.Lerp(0.0f, weeklyHuntTarget, (1.0f - (weeklyHuntAnimRemain / kWeeklyHuntAnimDuration)));
            label.text = string.Format(weeklyHuntType, interimValue, LocalisationManager.Instance.GetLocalisationPlural(weeklyHuntReward.m_Id, interimValue));
        }
    }

    public void Update()
    {
        if (weeklyHuntTarget > 0)
            WeeklyHuntUpdate();
    }
}

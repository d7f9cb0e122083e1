/*
 * End-of-run results screen. On enable it awards the finished run: it checks local bests, queues
 * leaderboard submissions, fires achievements and challenge stats, banks the run's coins and logs
 * metrics. All of this is guarded by m_awarded, so re-enabling the panel does not count the run
 * again until restart or exit clears the flag. It then builds the UI, picking signed-in or
 * signed-out leaderboard tabs and placing the character for the cutscene camera. Facebook login,
 * photo upload and the coin, boost and shop popups re-enter this flow through callbacks that
 * resubmit scores, rebuild the UI or toggle the cutscene manager.
 */
using MiniJSON;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FuzzNetClient;
using HugoTrollRace2 = FuzzNetClient.HugoTrollRace2;

public class ResultsPage : LeaderboardBase<ResultsPage> {

    /// <summary>
    /// PrepareCutsceneCharacter passes this to CutsceneManager.CameraCenterFocalPosition each time
    /// the UI is built.
    /// </summary>
    public Vector2 m_CameraFocalPostion = new Vector2(-140f, 282f);

    [Header("-Misc-")]
	public UILabel	m_runScore;
    public UILabel	m_runCoins;
	public UISprite	m_doubleCoinsButton;
    /// <summary>
    /// ChangeCharacter indexes this with CharacterManager.m_CharacterIndex, so it needs an entry
    /// for every character index that can be selected.
    /// </summary>
    public Transform[] m_CharacterPosition;
    public UITexture m_character;

    [Header("-Tabs-")]
    public GameObject m_HighScoresSignedIn;
    public GameObject m_HighScoresSignedOut;
    public GameObject m_TopRunSignedIn;
    public GameObject m_TopRunSignedOut;
    
	private enum ELeaderboardTab {
		kHighScores,
		kTopRun
	};

    /// <summary>
    /// Texture that is shown as the action shot and later uploaded. This page destroys it in
    /// OnDisable.
    /// </summary>
    private Texture2D m_HugoPhoto;
	/// <summary>
	/// True once the current run's rewards and stats have been applied. It is set at the end of
	/// OnEnable and cleared only by ResultRestartCallback and ResultExitCallback.
	/// </summary>
	private bool m_awarded = false;


    public override void OnEnable() {
        base.OnEnable();
        // The handler is added on every enable and removed in OnDisable, so it is attached at most
        // once while the page is shown.
        FacebookLoginManager.Singleton.FacebookLoginComplete += Singleton_FacebookLoginComplete;
        // This must run before m_awarded is set below, because it and StorePlayerStats apply the
        // run only while the flag is still false.
        ResultInitCallbackOld();
        m_doubleCoinsButton.gameObject.SetActive(!SingletonMonoBehaviour<UI>.Instance.m_DoubleCoinIAP);
		SingletonMonoBehaviour<PickupManager>.Instance.ClearPickups();
        SingletonMonoBehaviour<HugoController>.Instance.AnimationPrefix = HugoController.eAnimationPrefix.Outfits;
        SingletonMonoBehaviour<CharacterManager>.Instance.Begin_Twitch();
        
        if (!m_awarded) {
            int lSessions = 0;
            SingletonMonoBehaviour<User>.Instance.GetSetting("ResultsPageCounter", out lSessions);
            // The counter counts results visits between upsells. Visits store 1, 2, then 3. On the
            // fourth visit the stored 3 gives 3 + 1 >= 4, so the counter resets to 0 and the
            // upsell is created if the player is not logged in to Facebook.
            if (lSessions + 1 >= 4) {
                SingletonMonoBehaviour<User>.Instance.SetSetting("ResultsPageCounter", 0);
                bool lLoggedIn = false;
                SingletonMonoBehaviour<User>.Instance.GetSetting("FacebookLoggedIn", out lLoggedIn);
                if (!lLoggedIn)
                {
                    SingletonMonoBehaviour<MessageManager>.Instance.CreateMessage("FacebookUpsell");
                }
            } else {
                SingletonMonoBehaviour<User>.Instance.SetSetting("ResultsPageCounter", ++lSessions);
            }
        }
        SetTabHighScores();
		// The back button runs ResultExitCallback while this page is up, and ResultExitCallback
		// puts back the exit-application mapping.
		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN = ResultExitCallback;

        m_awarded = true;
    }

    public override void OnDisable() {
        base.OnDisable();
        // The isPlaying guard keeps this teardown from running when the component is disabled
        // outside play mode.
        if (Application.isPlaying) {
            FacebookLoginManager.Singleton.FacebookLoginComplete -= Singleton_FacebookLoginComplete;
            if (m_HugoPhoto != null) {
                // This page owns the photo texture and frees it here. Setting it to null makes
                // UploadFacebookPhotoAsync take its missing-photo path until a new photo is
                // captured.
                Object.DestroyObject(m_HugoPhoto);
                m_HugoPhoto = null;
            }
            if (SingletonMonoBehaviour<HugoController>.Instance != null) {
                SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationTransform.gameObject.SetActive(false);
            }
            SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
            SingletonMonoBehaviour<CharacterManager>.Instance.End_Twitch();
        }
    }

    /// <summary>
    /// Static, so callers need no instance; it only asks the UI to display the panel named
    /// "Result".
    /// </summary>
    public static void OpenMenu(){
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Result");
	}

	public void HideMenu(){
        UiInstance.DisplayPanel("Result", false);
	}
	
	void Update(){
		// Polled every frame, so the double-coins button hides as soon as the IAP flag becomes
		// true, for example after a purchase in the popup from OpenDoubleCoinsPopup.
		m_doubleCoinsButton.gameObject.SetActive(!SingletonMonoBehaviour<UI>.Instance.m_DoubleCoinIAP);
	}

    public void ChangeCharacter() {
        // Resetting the parent's local position and rotation first means the world pose copied
        // from the marker lands the character exactly on it.
        SingletonMonoBehaviour<HugoController>.Instance.m_HugoTransform.parent.localPosition = Vector3.zero;
        SingletonMonoBehaviour<HugoController>.Instance.m_HugoTransform.parent.localRotation = Quaternion.identity;
        SingletonMonoBehaviour<HugoController>.Instance.m_HugoTransform.position = m_CharacterPosition[SingletonMonoBehaviour<CharacterManager>.Instance.m_CharacterIndex].position;
        SingletonMonoBehaviour<HugoController>.Instance.m_HugoTransform.rotation = m_CharacterPosition[SingletonMonoBehaviour<CharacterManager>.Instance.m_CharacterIndex].rotation;

        SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationTransform.localRotation = Quaternion.identity;
        if (SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationTransform != null) {
            SingletonMonoBehaviour<HugoController>.Instance.AnimationPrefix = HugoController.eAnimationPrefix.Outfits;
            SingletonMonoBehaviour<HugoController>.Instance.m_HugoAnimationTransform.gameObject.SetActive(true);
            SingletonMonoBehaviour<HugoController>.Instance.PlayAnimationInstant("Idle");
        }
    }
    /// <summary>
    /// Called on every enable. The leaderboard, achievement, currency and analytics block runs only
    /// while m_awarded is false, but ResultInitCallbackUI runs in every case.
    /// </summary>
    public void ResultInitCallbackOld() {
        SingletonMonoBehaviour<LetterPickupManager>.Instance.GetWordFromServer();

        SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
        SingletonMonoBehaviour<HugoVideoRecorder>.Instance.StopRecording();
        SingletonMonoBehaviour<MusicBehaviour>.Instance.playing = MusicBehaviour.Music.Menu;
        SingletonMonoBehaviour<MusicBehaviour>.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Theatre;

        if (!m_awarded) {
            List<FuzzNetRequest> lLeaderboardRequests = new List<FuzzNetRequest>();
            // A submit request is queued for every stat, even when it is not a new local best. The
            // achievement only fires when CheckBests reports a new best, and only for
            // character Hugo or Ronaldo.
            if (CheckBestsAndSubmitToServer(HugoTrollRace2.Leaderboard.LeaderboardType.BestScore, UiInstance.m_Score, lLeaderboardRequests)) {
                switch (SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex) {
                    case (int)eAvatar.Hugo:
                        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("TravelledTroll", UiInstance.m_Score);
                        break;
                    case (int)eAvatar.Ronaldo:
                        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("FlyingFootballer", UiInstance.m_Score);
                        break;
                }
            }
            if (CheckBestsAndSubmitToServer(HugoTrollRace2.Leaderboard.LeaderboardType.BestDistance, UiInstance.m_Distance, lLeaderboardRequests)) {
                switch (SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex) {
                    case (int)eAvatar.Hugo:
                        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("RunHugoRun", UiInstance.m_Distance);
                        break;
                    case (int)eAvatar.Ronaldo:
                        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("RunRonaldoRun", UiInstance.m_Distance);
                        break;
                }
            }
            if (CheckBestsAndSubmitToServer(HugoTrollRace2.Leaderboard.LeaderboardType.BestCoins, UiInstance.m_Coins, lLeaderboardRequests)) {
                switch (SingletonMonoBehaviour<CharacterManager>.Instance.CharacterIndex) {
                    case (int)eAvatar.Hugo:
                        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("HugosFortune", UiInstance.m_Coins);
                        break;
                    case (int)eAvatar.Ronaldo:
                        SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("RonaldosFortune", UiInstance.m_Coins);
                        break;
                }
            }
            // RunCount goes up once per awarded run. All three queued submissions are sent in one
            // call, and only when GameController reports internet.
            SingletonMonoBehaviour<GameController>.Instance.RunCount++;
            if (SingletonMonoBehaviour<GameController>.Instance.HasInternet && lLeaderboardRequests.Count > 0) {
                SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lLeaderboardRequests.ToArray(), new BasicFuzzNetter.Options() {errorMode = BasicFuzzNetter.ErrorMode.REPORT_ERROR});
            }
            // Metrics are logged once per awarded run: one event named after the character, then
            // one Google event for each run value.
            MetricsManager.LogEvent("Run_Complete_" + SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName);
            // submit metrics events
            MetricsManager.LogGoogleEvent("Run_Distance", "Distance", UiInstance.m_Distance);
            MetricsManager.LogGoogleEvent("Run_Coins", "Coins", UiInstance.m_Coins);
            MetricsManager.LogGoogleEvent("Run_Score", "Score", UiInstance.m_Score);
            MetricsManager.LogGoogleEvent("Run_SkateboardsUsed", "Skateboards", UiInstance.UsedSkateboards);
            MetricsManager.LogGoogleEvent("Run_MaxGrindCombo", "Combo", SingletonMonoBehaviour<HugoController>.Instance.GrindComboSessionMax);

            // This is where the run's coins are banked into the spendable currency setting, once
            // per awarded run.
            SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Coins", UiInstance.m_Coins);

            // Each lifetime stat is incremented by this run's amount, and the value
            // IncrementSetting returns is passed straight to the matching achievement.
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("Millionaire", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_Coins", UiInstance.m_Coins));
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("Dynamo", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_Score", UiInstance.m_Score));
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("FallingWithStyle", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_AirTime", SingletonMonoBehaviour<HugoController>.Instance.AirTime));
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("Boardslider", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_GrindTime", SingletonMonoBehaviour<HugoController>.Instance.GrindTime));
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("FastMoney", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_BoostCoins", UiInstance.BoostCoins));
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("MagneticPersonality", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_MagneticCoins", UiInstance.MagnetCoins));
            SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("GreatResponsibility", SingletonMonoBehaviour<User>.Instance.IncrementSetting("Stat_Pickups", UiInstance.PickupCounter));
            // facebook analytics
            Dictionary<string, string> lFacebookParams = new Dictionary<string, string>();
            lFacebookParams.Add("Game", "1");
            // Integer division rounds the value down to a multiple of 100, then 100 is added. For
            // example, 1234 becomes 1200 + 100 = 1300, 1200 also becomes 1300, and 0 becomes 100.
            lFacebookParams.Add("Score", ((UiInstance.m_Score / 100 * 100) + 100).ToString());
            lFacebookParams.Add("Distance", (((UiInstance.m_Distance / 100 * 100) + 100)).ToString());
            lFacebookParams.Add("Coins", (((UiInstance.m_Coins / 100 * 100) + 100)).ToString());
            lFacebookParams.Add("Skateboards", UiInstance.UsedSkateboards.ToString());
            MetricsManager.LogEventWithParameters("Results", lFacebookParams, false);
            // Challenge stats are added only when ChallengeManager allows rewards and has a Stats
            // object. Each key is the goal type name, an underscore and the current character, so
            // every character builds its own totals.
            if ((SingletonMonoBehaviour<ChallengeManager>.Instance.m_CanShowRewards) && (SingletonMonoBehaviour<ChallengeManager>.Instance.Stats != null)) {
                Debug.Log("Adding challenge stats for character: " + SingletonMonoBehaviour<GameController>.Instance.CurrentCharacter);
                var lCharacterSuffix = "_" + SingletonMonoBehaviour<GameController>.Instance.CurrentCharacter;
                SingletonMonoBehaviour<ChallengeManager>.Instance.Stats.AddToStats(ChallengeManager.ChallengeGoalType.Coins + lCharacterSuffix, UiInstance.m_Coins);
                SingletonMonoBehaviour<ChallengeManager>.Instance.Stats.AddToStats(ChallengeManager.ChallengeGoalType.Distance + lCharacterSuffix, UiInstance.m_Distance);
                SingletonMonoBehaviour<ChallengeManager>.Instance.Stats.AddToStats(ChallengeManager.ChallengeGoalType.Grind + lCharacterSuffix, UiInstance.m_GrindDistance);
                SingletonMonoBehaviour<ChallengeManager>.Instance.Stats.AddToStats(ChallengeManager.ChallengeGoalType.Score + lCharacterSuffix, UiInstance.m_Score);
            }
            // This runs even when the stats above were not added.
            SingletonMonoBehaviour<ChallengeManager>.Instance.CheckStatsForRewards();
        }
        ResultInitCallbackUI(true);
    }
    /// <summary>
    /// This also runs again after a Facebook login completes, with m_awarded already true.
    /// StorePlayerStats then skips, so nothing is counted twice.
    /// </summary>
    private void ResultInitCallbackUI(bool firstTime = false) {
        UiInstance.MainCameraGO = false;

        DisplayPanel("SaveMe", false);
        DisplayPanel("Resume", false);
        // The replay button appears only when the recorder's IsEveryplaySupported is true.
        GetButton("ManagedButton EveryPlayResult").gameObject.SetActive(SingletonMonoBehaviour<HugoVideoRecorder>.Instance.IsEveryplaySupported);

        DisplayPanel("Result");
        // The signed-out tabs show when offline or not logged in to Facebook. Leaderboard data is
        // requested only in the signed-in case.
        if (!ConnectivityMonitor.Primary.CurrentlyOnline || !FacebookLoginManager.Singleton.IsLoggedIn()) {
            m_HighScoresSignedOut.SetActive(true);
            m_HighScoresSignedIn.SetActive(false);
            m_TopRunSignedOut.SetActive(true);
            m_TopRunSignedIn.SetActive(false);
        } else {
            m_HighScoresSignedOut.SetActive(false);
            m_HighScoresSignedIn.SetActive(true);
            m_TopRunSignedOut.SetActive(false);
            m_TopRunSignedIn.SetActive(true);
            SetupLeaderboardData();
        }

        StorePlayerStats();
        PrepareCutsceneCharacter();
    }
    /// <summary>
    /// Stops any running cutscene, then turns on the cutscene camera at depth 15 with this page's
    /// focal position and places the character through ChangeCharacter.
    /// </summary>
    public void PrepareCutsceneCharacter() {
        SingletonMonoBehaviour<CutsceneManager>.Instance.StopCutscene();
        SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCameraGameObject = true;
        SingletonMonoBehaviour<CutsceneManager>.Instance.CutsceneCamera.depth = 15;
        SingletonMonoBehaviour<CutsceneManager>.Instance.CameraCenterFocalPosition = m_CameraFocalPostion;
        
        ChangeCharacter();
    }
    private bool ResultsFriendsDisplayFacebookLoginMessage() {
        return true;
    }
    void InvokeActionShot() {
    }
    /// <summary>
    /// Keeps the captured image in m_HugoPhoto for a later upload and shows it on the action shot
    /// texture.
    /// </summary>
    private void ActionShotCallback(Texture2D lImage) {
        m_HugoPhoto = lImage;
        GetTexture("ManagedTexture ActionShot").mainTexture = m_HugoPhoto;
        GetTexture("ManagedTexture ActionShot").gameObject.SetActive(true);
    }
    /// <summary>
    /// Always queues a submit request for the stat and updates the achievement leaderboard, then
    /// returns whether the score beat the stored local best. The leaderboard type name is the
    /// setting key, so BestScore is compared against the setting named "BestScore".
    /// </summary>
    private bool CheckBestsAndSubmitToServer(HugoTrollRace2.Leaderboard.LeaderboardType lLeaderboardType, int lScore, List<FuzzNetRequest> lLeaderboardRequests) {
        lLeaderboardRequests.Add(
            new HugoTrollRace2.LeaderboardOverride.SubmitScore() {
                LeaderboardKey = lLeaderboardType.ToString(),
                Score = lScore
            }
        );
        SingletonMonoBehaviour<FFAchievementManager>.Instance.UpdateLeaderboard(lLeaderboardType.ToString(), lScore);
        return CheckBests(lLeaderboardType.ToString(), lScore);
    }
    public void SetTabHighScores() {
		ResultSetLeaderboardTab(ELeaderboardTab.kHighScores);
    }
    public void SetTabTopRun() {
		ResultSetLeaderboardTab(ELeaderboardTab.kTopRun);
	}
    /// <summary>
    /// The high scores tab shows the sprite named "FastestRun Tab" and hides "TopRun Tab"; the top
    /// run tab does the reverse. Both grids are flagged to reposition so their layout refreshes.
    /// </summary>
    private void ResultSetLeaderboardTab(ELeaderboardTab pTab) {
		switch (pTab) {
		case ELeaderboardTab.kHighScores:
			GetSprite("ManagedSprite TopRun Tab").gameObject.SetActive(false);
			GetSprite("ManagedSprite FastestRun Tab").gameObject.SetActive(true);
            break;
		case ELeaderboardTab.kTopRun:
			GetSprite("ManagedSprite TopRun Tab").gameObject.SetActive(true);
			GetSprite("ManagedSprite FastestRun Tab").gameObject.SetActive(false);
			break;
		}
		TopRunGrid.repositionNow = true;
		FriendsGrid.repositionNow = true;
	}
	
	public void ResultRestartCallback() {
		// Clearing m_awarded lets the next results visit award the new run.
		MoonBug.Log("ResultRestartCallback", true);
		m_awarded = false;
        UiInstance.PauseMenuRestartYesCallback();
	}
	
	public void ResultExitCallback() {
		// Same reset as restart, then it leaves through the pause menu exit path and stops
		// recording.
		m_awarded = false;
        UiInstance.PauseMenuExitYesCallback();
		SingletonMonoBehaviour<HugoVideoRecorder>.Instance.StopRecording();
		// reset the back button mapping fn
		SingletonMonoBehaviour<GameController>.Instance.BackButtonFN = SingletonMonoBehaviour<UI>.Instance.ExitApplicationCallback;
    }
    public void ResultFacebookCallback() {
        UiInstance.MainMenuFacebookCallback();
	}

    /// <summary>
    /// After a Facebook login, the run's three values are submitted again whatever the local bests
    /// are. The UI is then rebuilt so the signed-in tabs and leaderboard data replace the
    /// signed-out ones.
    /// </summary>
    void Singleton_FacebookLoginComplete(FuzzNetClient.Facebook.SignIn.ConnectFacebook request) {
        // Resubmit all 3 attempts to leaderboard
        SingletonMonoBehaviour<ChallengeManager>.Instance.ResubmitLeaderboardEntries();
        var lLeaderboardRequests = new List<FuzzNetRequest>();
        lLeaderboardRequests.Add(
            new HugoTrollRace2.LeaderboardOverride.SubmitScore() {
                LeaderboardKey = HugoTrollRace2.Leaderboard.LeaderboardType.BestScore.ToString(),
                Score = UiInstance.m_Score
            }
        );
        lLeaderboardRequests.Add(
            new HugoTrollRace2.LeaderboardOverride.SubmitScore() {
                LeaderboardKey = HugoTrollRace2.Leaderboard.LeaderboardType.BestDistance.ToString(),
                Score = UiInstance.m_Distance
            }
        );
        lLeaderboardRequests.Add(
            new HugoTrollRace2.LeaderboardOverride.SubmitScore() {
                LeaderboardKey = HugoTrollRace2.Leaderboard.LeaderboardType.BestCoins.ToString(),
                Score = UiInstance.m_Coins
            }
        );

        // Once complete, re-do the result logic
        lLeaderboardRequests[0].fuzznetRequestCompleteCallback = (a) => {
            // Only the first request, the BestScore submission, carries this callback, so the
            // rebuild follows its completion.
            ResultInitCallbackUI();
        };
        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lLeaderboardRequests.ToArray(), new BasicFuzzNetter.Options() { errorMode = BasicFuzzNetter.ErrorMode.REPORT_ERROR });
    }
	/// <summary>
	/// Coroutine that posts m_HugoPhoto as a PNG to the Facebook Graph photos endpoint using the
	/// stored access token, with the Wait panel shown meanwhile. Both failure paths run Facebook
	/// login again and restart this coroutine once login succeeds.
	/// </summary>
	public IEnumerator UploadFacebookPhotoAsync() {
        DisplayPanel("Wait");
        // A null photo ends the coroutine without any request: Wait is hidden and an error message
        // is shown.
        if (m_HugoPhoto == null) {
            DisplayPanel("Wait", false);
            SingletonUIPanel<Message>.Instance.DisplaySimpleMessage(
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString()),
                "PROGRAMMER ERROR: NO PHOTO. THIS SHOULD NEVER HAPPEN ON RELEASE BUILD. "
            );
            MoonBug.Log("[Facebook] Could not post photo, HugoPhoto is null! Probable error generating photo!");
            yield break;
        }
        
        var lAccessToken = FacebookLoginManager.Singleton.facebookConnectedAuthToken;
        
        WWWForm lPhotoForm = new WWWForm();
        lPhotoForm.AddField("message", "Check out my new score on Hugo Troll Race 2!");
        // The texture is encoded to PNG bytes and sent as multipart form data together with the
        // caption field.
        lPhotoForm.AddBinaryData("file", m_HugoPhoto.EncodeToPNG());
        
        MoonBug.Log("[Facebook]Uploading image to facebook...");
        WWW lPostPhotoToFacebook = new WWW(@"https://graph.facebook.com/me/photos?access_token=" + lAccessToken, lPhotoForm);
        yield return lPostPhotoToFacebook;



        // A non-empty request error is handled by logging in again. Once login succeeds, the
        // scores are resubmitted, and the first request's completion rebuilds the UI and retries
        // the upload.
        if (!string.IsNullOrEmpty(lPostPhotoToFacebook.error)) {
            MoonBug.Log("[Facebook]Error uploading image error: " + lPostPhotoToFacebook.error);
            MoonBug.Log("[Facebook]Error response: " + lPostPhotoToFacebook.text);
            DisplayPanel("Wait", false);
            // Post failed, let's relogin so the next time we can post photo
            UiInstance.MainMenuFacebookCallback((lConnectFacebookRequest) => {
                if (lConnectFacebookRequest.fuzznetError == null) {
                        // Resubmit all 3 attempts to leaderboard
                        SingletonMonoBehaviour<ChallengeManager>.Instance.ResubmitLeaderboardEntries();
                        var lLeaderboardRequests = new List<FuzzNetRequest>();
                        lLeaderboardRequests.Add(
                            new HugoTrollRace2.LeaderboardOverride.SubmitScore() {
                                LeaderboardKey = HugoTrollRace2.Leaderboard.LeaderboardType.BestScore.ToString(),
                                Score = UiInstance.m_Score
                            }
                        );
                        lLeaderboardRequests.Add(
                            new HugoTrollRace2.LeaderboardOverride.SubmitScore() {
                                LeaderboardKey = HugoTrollRace2.Leaderboard.LeaderboardType.BestDistance.ToString(),
                                Score = UiInstance.m_Distance
                            }
                        );
                        lLeaderboardRequests.Add(
                            new HugoTrollRace2.LeaderboardOverride.SubmitScore() {
                                LeaderboardKey = HugoTrollRace2.Leaderboard.LeaderboardType.BestCoins.ToString(),
                                Score = UiInstance.m_Coins
                            }
                        );

                        // Once complete, re-do the result logic
                        lLeaderboardRequests[0].fuzznetRequestCompleteCallback = (a) => {
                            ResultInitCallbackUI();
                            StartCoroutine(UploadFacebookPhotoAsync());
                        };
                        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lLeaderboardRequests.ToArray(), new BasicFuzzNetter.Options() { errorMode = BasicFuzzNetter.ErrorMode.REPORT_ERROR});
                }
            });
        } else {
            DisplayPanel("Wait", false);
            // The request can succeed and still fail: if the body is not a JSON object or has an
            // "error" key, login starts and the upload is retried once the connect request
            // finishes without error.
            var lResponse = Json.Deserialize(lPostPhotoToFacebook.text) as Dictionary<string, object>;
            if ((lResponse == null) || (lResponse.ContainsKey("error"))) {
                MoonBug.Log("[Facebook]Error uploading to Facebook. Attempting login now. Response:" + lPostPhotoToFacebook.text);
                FacebookLoginManager.Singleton.Login(SingletonMonoBehaviour<GameController>.Instance.fuzzNetter);
                UiInstance.MainMenuFacebookCallback((lConnectFacebookRequest) => {
                    if (lConnectFacebookRequest.fuzznetError == null) {
                        StartCoroutine(UploadFacebookPhotoAsync());
                    }
                });
            } else {
                MoonBug.Log("[Facebook]Successfully uploaded photo to facebook. Response:" + lPostPhotoToFacebook.text);
                // On success the share panel, if set, is hidden before the success message.
                if (UiInstance.m_SharePanel != null) {
                    UiInstance.m_SharePanel.SetActive(false);
                }
                SingletonUIPanel<Message>.Instance.DisplaySimpleMessage(
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Success.ToString()),
                    SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PostedPhoto.ToString())
                );
        }
    }
}
    /// <summary>
    /// Only a strictly greater score wins. For example, with 500 stored, a new 500 returns false
    /// and leaves the setting alone, while 501 stores 501 and returns true.
    /// </summary>
    private bool CheckBests(string lName, int lNewScore) {
		int lOldScore = 0;
        SingletonMonoBehaviour<User>.Instance.GetSetting(lName, out lOldScore);

		if (lNewScore <= lOldScore) {
			// no newer and better score
			return false;
		}
		// save the new best score and return yes
		SingletonMonoBehaviour<User>.Instance.SetSetting(lName, lNewScore);
		return true;
	}
    public void WatchReplayResults() {
        MetricsManager.LogEvent("Watch_Everyplay_Results");
        // The metrics event is logged even when no recorder instance exists; only the replay needs
        // the recorder.
        if (SingletonMonoBehaviour<HugoVideoRecorder>.Instance != null) {
            SingletonMonoBehaviour<HugoVideoRecorder>.Instance.ShowLastReplay();
		}
    }
	
	public void OpenDoubleCoinsPopup(){
		// Each popup opener subscribes a close handler to the popup's OnHidden and disables the
		// cutscene manager object. The handler re-enables it and unsubscribes itself, so reopening
		// does not stack handlers.
		var lPopup = DisplayPanel("DoubleCoinsPopup");
		lPopup.gameObject.GetComponent<DoubleCoinPopup>().OnHidden += OnDoubleCoinsPopupClosed;
		SingletonMonoBehaviour<CutsceneManager>.Instance.gameObject.SetActive(false);
	}

	public void OnDoubleCoinsPopupClosed(DoubleCoinPopup pSender){
		pSender.OnHidden -= OnDoubleCoinsPopupClosed;
		SingletonMonoBehaviour<CutsceneManager>.Instance.gameObject.SetActive(true);
	}

	public void OpenBoostsPopup(){

		var lPopup = DisplayPanel("MiniBoosts");
		// Same pattern as the double-coins popup, but found through the ShopBase component of the
		// boosts panel.
		lPopup.GetComponent<ShopBase>().OnHidden += OnBoostsPopupClosed;
		SingletonMonoBehaviour<CutsceneManager>.Instance.gameObject.SetActive(false);
	}
	
	public void OnBoostsPopupClosed(ShopBase pSender){
		pSender.OnHidden -= OnBoostsPopupClosed;
		SingletonMonoBehaviour<CutsceneManager>.Instance.gameObject.SetActive(true);
	}

	public void OpenShopPopup(){
		// Same pattern again, for the panel named "MiniShop".
		var lPopup = DisplayPanel("MiniShop");
		lPopup.GetComponent<ShopBase>().OnHidden += OnShopPopupClosed;
		SingletonMonoBehaviour<CutsceneManager>.Instance.gameObject.SetActive(false);
	}

	public void OnShopPopupClosed(ShopBase pSender){
		pSender.OnHidden -= OnShopPopupClosed;
		SingletonMonoBehaviour<CutsceneManager>.Instance.gameObject.SetActive(true);
	}

    public void ResultsChallengeButtonPressed() {
    }

    /// <summary>
    /// Records per-character distance and coin totals plus the top run score, under keys built as
    /// "GameStat_" + character name + suffix. Runs only while m_awarded is false, so a rebuild
    /// after login adds nothing.
    /// </summary>
    void StorePlayerStats() {
        if (!m_awarded) {
            // per character stats
            SingletonMonoBehaviour<User>.Instance.IncrementSetting("GameStat_" + SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName + "_TotalDistance", UiInstance.m_Distance);
            SingletonMonoBehaviour<User>.Instance.IncrementSetting("GameStat_" + SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName + "_TotalCoins", UiInstance.m_Coins);
            int lBestScore = 0;
            SingletonMonoBehaviour<User>.Instance.GetSetting("GameStat_" + SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName + "_TopRun", out lBestScore);
            // The top run is replaced only by a strictly higher score: with 800 stored, 800 leaves
            // it and 801 replaces it.
            if (UiInstance.m_Score > lBestScore) {
                SingletonMonoBehaviour<User>.Instance.SetSetting("GameStat_" + SingletonMonoBehaviour<CharacterManager>.Instance.CharacterName + "_TopRun", UiInstance.m_Score);
            }
        }
    }
}

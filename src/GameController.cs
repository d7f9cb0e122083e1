using System;
using System.Collections;
using System.Collections.Generic;
using SelnoRelClient;
using UnityEngine;

/// <summary>
/// Runs the game's states. At start-up it shows the loading page while the start-up steps run, then the main
/// menu. Escape runs BackButtonFN while BackButtonEnabled, and the application pause is handed to PauseCallback.
/// </summary>
public class GameController : SingletonMonoBehaviour<GameController>
{
	public enum State
	{
		Intro,
		MainMenu,
		Endless,
		Result
	}

	/// <summary>
	/// The characters, in CharacterManager's order; Any stands for each of them.
	/// </summary>
	public enum Character
	{
		Hugo,
		Ronaldo,
		Any
	}

	[Tooltip("Seconds the loading page stays up at least, so that its hints can be read")]
	public float m_MinimumLoadingTime = 2f;

	/// <summary>
	/// Raised with the old and the new state: exit before the state changes, begin after.
	/// </summary>
	public event Action<State, State> OnDidExitState;
	public event Action<State, State> OnDidBeginState;

	public AuthenticatedSelnoRelter selnoRelter = new AuthenticatedSelnoRelter();

	public FuzzNetClient.BasicFuzzNetter fuzzNetter = new FuzzNetClient.BasicFuzzNetter();

	public EndlessController endlessController;

	public DailyReward[] dailyRewards = new DailyReward[0];

	public Action BackButtonFN;
	public bool BackButtonEnabled = true;
	public Action<bool> PauseCallback;

	/// <summary>
	/// The runs finished since the game started.
	/// </summary>
	public int RunCount;

	private State m_State = State.Intro;

	/// <summary>
	/// How much track decoration the settings ask for; the optimisation page sets it.
	/// </summary>
	public DecorationLevel decorationLevel = DecorationLevel.Fantastic;

	public State state
	{
		get { return m_State; }
		set
		{
			State lOldState = m_State;
			if (OnDidExitState != null)
			{
				OnDidExitState(lOldState, value);
			}
			m_State = value;
			Debug.Log("[GameController] State " + lOldState + " -> " + value);
			if (OnDidBeginState != null)
			{
				OnDidBeginState(lOldState, value);
			}
		}
	}

	public bool HasInternet
	{
		get { return ConnectivityMonitor.Primary.CurrentlyOnline; }
	}

	public Character CurrentCharacter
	{
		get { return (Character)CharacterManager.Instance.CharacterIndex; }
		set { CharacterManager.Instance.CharacterIndex = (int)value; }
	}

	public bool tutorialComplete
	{
		get
		{
			bool lComplete;
			return User.Instance.GetSetting("TutorialComplete", out lComplete) && lComplete;
		}
		set { User.Instance.SetSetting("TutorialComplete", value); }
	}

	/// <summary>
	/// The run's camera views go to CameraController: the behaviour of that name, blended in when pTransition is set.
	/// </summary>
	public void SetCameraBehaviour(string pName, bool pTransition)
	{
		CameraController.Instance.BeginUse(pName, pTransition);
	}

	void Start()
	{
		StartCoroutine(StartUp());
	}

	void Update()
	{
		if (BackButtonEnabled && BackButtonFN != null && Input.GetKeyDown(KeyCode.Escape))
		{
			BackButtonFN();
		}
	}

	void OnApplicationPause(bool pPaused)
	{
		if (PauseCallback != null)
		{
			PauseCallback(pPaused);
		}
	}

	/// <summary>
	/// The loading bar shows the share of start-up steps done, but moves no faster than m_MinimumLoadingTime
	/// allows.
	/// </summary>
	private IEnumerator StartUp()
	{
		UIProgressBar lLoadingBar = UI.Instance.m_LoadingBar;
		UI.Instance.DisplayPanel("Loading", true);
		lLoadingBar.value = 0f;
		float lStartTime = Time.unscaledTime;

		List<IEnumerator> lSteps = new List<IEnumerator>() { RecordFirstPlay(), MissionManager.Instance.LoadMissions(), LoadAwards() };
		for (int i = 0; i < lSteps.Count; i++)
		{
			yield return StartCoroutine(lSteps[i]);
			lLoadingBar.value = Mathf.Min((i + 1f) / lSteps.Count, (Time.unscaledTime - lStartTime) / m_MinimumLoadingTime);
		}
		while (lLoadingBar.value < 1f)
		{
			yield return null;
			lLoadingBar.value = (Time.unscaledTime - lStartTime) / m_MinimumLoadingTime;
		}

		UI.Instance.DisplayPanel("Loading", false);
		state = State.MainMenu;
		UI.Instance.DisplayPanel("MainMenu", true);
		BackButtonFN = UI.Instance.ExitApplicationCallback;
	}

	/// <summary>
	/// The awards come back with their saved progress, after the missions that they count.
	/// </summary>
	private IEnumerator LoadAwards()
	{
		AwardManager.Instance.Load();
		yield break;
	}

	/// <summary>
	/// The first start stores "FirstPlayedDate" (epoch milliseconds, UTC), which the daily offers and reminders
	/// read back.
	/// </summary>
	private IEnumerator RecordFirstPlay()
	{
		long lFirstPlayed;
		if (!User.Instance.GetSetting("FirstPlayedDate", out lFirstPlayed))
		{
			lFirstPlayed = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			User.Instance.SetSetting("FirstPlayedDate", lFirstPlayed);
		}
		Debug.Log("[GameController] First played " + DateTimeOffset.FromUnixTimeMilliseconds(lFirstPlayed).ToString("u"));
		yield break;
	}

	/// <summary>
	/// A run from the start line: the menu and the last run's values and pickups go, the track is laid again,
	/// and the runner starts at its start with the powers of what the character wears.
	/// </summary>
	public void NewGame()
	{
		UI.Instance.DisplayPanel("MainMenu", false);
		UI.Instance.ResetValues();
		PickupManager.Instance.ClearPickups();
		endlessController.BeginTrack();
		CameraController.Instance.mainCamera.gameObject.SetActive(true);
		HugoController lRunner = HugoController.Instance;
		lRunner.NewGame();
		lRunner.SetPositionAndOrientation(Vector3.zero);
		lRunner.ClearRespawnPoint();
		lRunner.ResetCamera();
		CharacterManager.Instance.RegisterPowers();
		state = State.Endless;
		lRunner.StartRunning();
	}

	/// <summary>
	/// The runner has died: the cover shows the score when it beats the best ("BestScore"), else the death; the
	/// save-me offer follows.
	/// </summary>
	public void Death()
	{
		Debug.Log("[GameController] Death: score " + UI.Instance.m_Score + ", distance " + UI.Instance.m_Distance);
		int lBest;
		User.Instance.GetSetting("BestScore", out lBest);
		UI.Instance.DisplayMagazine(UI.Instance.m_Score > lBest ? UI.eMagazineState.Score : UI.eMagazineState.Death_Generic);
	}

	public void ResetLaneItemsNextFixedUpdate()
	{
		endlessController.ResetLaneItemsNextFixedUpdate();
	}
}

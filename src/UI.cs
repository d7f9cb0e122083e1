using System;
using System.Collections.Generic;
using FuzzNetClient.Facebook.SignIn;
using UnityEngine;

/// <summary>
/// The root of the game's NGUI screens. Each panel is a UIPanel below it, named after the screen, and the
/// managed widgets ("ManagedLabel ...", "ManagedButton ...") are found by their full object name.
/// </summary>
public class UI : SingletonMonoBehaviour<UI>
{
	public UIProgressBar m_LoadingBar;

	public GameObject m_MainCameraGO;

	/// <summary>
	/// The run's totals, kept after it ends for the results.
	/// </summary>
	public int m_Score;
	public int m_Distance;
	public int m_Tokens;
	public int m_Coins;
	public int m_GrindDistance;

	/// <summary>
	/// What the locker's buy buttons play: a real-money, a coin and a gem purchase.
	/// </summary>
	public AudioClip m_StoreAudioIAPSpend;
	public AudioClip m_StoreAudioCoinsSpend;
	public AudioClip m_StoreAudioGemsSpend;

	/// <summary>
	/// The end-of-run cover's sequences.
	/// </summary>
	public enum eMagazineState
	{
		Score,
		Death_Generic,
		Death_Trample,
		Death_Obsticle,
		TopRun
	}

	/// <summary>
	/// Set once the double coins are bought: the offer is not shown again.
	/// </summary>
	public bool m_DoubleCoinIAP;

	public GameObject m_SharePanel;

	private Texture2D m_BlurredBackground;

	/// <summary>
	/// The sequence the cover shows, chosen by DisplayMagazine.
	/// </summary>
	public eMagazineState MagazineState { get; private set; }

	public bool MainCameraGO
	{
		set { m_MainCameraGO.SetActive(value); }
	}

	/// <summary>
	/// Of the run's coins, those collected during a boost and while a magnet ran; the pickups collected and the
	/// boards of the inventory used.
	/// </summary>
	public int BoostCoins { get; set; }
	public int MagnetCoins { get; set; }
	public int PickupCounter { get; set; }
	public int UsedSkateboards { get; set; }

	public HUDEndlessPage GetHUDEndlessPage
	{
		get { return UISingletonScreen<HUDEndlessPage>.Instance; }
	}

	private IAdManager m_AdManager;

	/// <summary>
	/// The top-level panels: those with no other panel between them and the UI.
	/// </summary>
	private List<UIPanel> Panels()
	{
		List<UIPanel> lPanels = new List<UIPanel>();
		foreach (UIPanel lPanel in GetComponentsInChildren<UIPanel>(true))
		{
			Transform lParent = lPanel.transform.parent;
			while (lParent != transform && lParent.GetComponent<UIPanel>() == null)
			{
				lParent = lParent.parent;
			}
			if (lParent == transform)
			{
				lPanels.Add(lPanel);
			}
		}
		return lPanels;
	}

	public UIPanel GetPanel(string pName)
	{
		return Find<UIPanel>(pName);
	}

	public UIPanel DisplayPanel(string pName, bool pShow = true)
	{
		UIPanel lPanel = GetPanel(pName);
		if (lPanel != null)
		{
			lPanel.gameObject.SetActive(pShow);
		}
		return lPanel;
	}

	public void DisableAllPanels()
	{
		foreach (UIPanel lPanel in Panels())
		{
			lPanel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides every shown panel but the one named, and returns them so that they can be shown again.
	/// </summary>
	public List<UIPanel> GetAndDisableActivePanels(string pExcept)
	{
		List<UIPanel> lActive = Panels().FindAll(p => p.gameObject.activeSelf && p.name != pExcept);
		foreach (UIPanel lPanel in lActive)
		{
			lPanel.gameObject.SetActive(false);
		}
		return lActive;
	}

	public UILabel GetLabel(string pName)
	{
		return Find<UILabel>(pName);
	}

	public UIButton GetButton(string pName)
	{
		return Find<UIButton>(pName);
	}

	public UISprite GetSprite(string pName)
	{
		return Find<UISprite>(pName);
	}

	public UITexture GetTexture(string pName)
	{
		return Find<UITexture>(pName);
	}

	void Start()
	{
		m_AdManager = new SelnoRelAdManager();
		GameController.Instance.PauseCallback += m_AdManager.handleActiveStateChange;
	}

	/// <summary>
	/// Shows the interstitial placement's ad, if one is ready and its cooldown has passed.
	/// </summary>
	public void ShowInterstitial()
	{
		m_AdManager.showAd(HugoAdverts.AdSector.INTERSTITIAL, null);
	}

	public void ExitApplicationCallback()
	{
		Application.Quit();
	}

	public void MainMenuPlayCallback()
	{
		GameController.Instance.NewGame();
	}

	/// <summary>
	/// Logs in to Facebook and connects the player's account; pCallback gets the connect request, failed or not.
	/// </summary>
	public void MainMenuFacebookCallback(Action<ConnectFacebook> pCallback = null)
	{
		FacebookLoginManager.Singleton.Login(GameController.Instance.fuzzNetter, pCallback);
	}

	/// <summary>
	/// The cover panel of each sequence, in eMagazineState's order.
	/// </summary>
	private static readonly string[] kMagazineCovers = { "MagazineHeighScore", "MagazineDeath", "MagazineDeath", "MagazineDeath", "MagazineTopRun" };

	/// <summary>
	/// Shows the end-of-run cover of that sequence; pOnShown runs once it is up.
	/// </summary>
	public void DisplayMagazine(eMagazineState pState, Action pOnShown = null)
	{
		MagazineState = pState;
		foreach (string lCover in kMagazineCovers)
		{
			DisplayPanel(lCover, lCover == kMagazineCovers[(int)pState]);
		}
		DisplayPanel("Magazine", true);
		if (pOnShown != null)
		{
			pOnShown();
		}
	}

	/// <summary>
	/// A blurred capture of the game view, kept for the screens drawn over it.
	/// </summary>
	public Texture2D GetBlurredBackground()
	{
		m_BlurredBackground = ScreenCapture.Instance.CaptureScreenshot(m_MainCameraGO.GetComponent<Camera>(), 256, m_BlurredBackground, true);
		return m_BlurredBackground;
	}

	/// <summary>
	/// Takes an item out of its NGUI table or grid at once and destroys it.
	/// </summary>
	public void DestroyItemNGUI(Transform pItem)
	{
		pItem.SetParent(null);
		Destroy(pItem.gameObject);
	}

	/// <summary>
	/// The menu's character is shown again at the origin, in its outfit's idle.
	/// </summary>
	public void FrontendCharacterUpdate()
	{
		HugoController lRunner = HugoController.Instance;
		lRunner.m_HugoAnimationTransform.gameObject.SetActive(true);
		lRunner.m_HugoTransform.position = Vector3.zero;
		lRunner.m_HugoTransform.rotation = Quaternion.identity;
		lRunner.AnimationPrefix = HugoController.eAnimationPrefix.Outfits;
		lRunner.PlayAnimationInstant("Idle");
	}

	/// <summary>
	/// Leaves the finished run for a new one.
	/// </summary>
	public void PauseMenuRestartYesCallback()
	{
		DisableAllPanels();
		FrontendCharacterUpdate();
		GameController.Instance.NewGame();
	}

	/// <summary>
	/// Leaves the run for the main menu; the run's totals stay until the next run begins.
	/// </summary>
	public void PauseMenuExitYesCallback()
	{
		DisableAllPanels();
		SingletonMonoBehaviour<PickupManager>.Instance.ClearPickups();
		GameController.Instance.endlessController.ClearTrack();
		GameController.Instance.state = GameController.State.MainMenu;
		CameraController.Instance.mainCamera.gameObject.SetActive(true);
		CameraController.Instance.BeginUse(CameraController.Instance.defaultBehaviour, false);
		FrontendCharacterUpdate();
		DisplayPanel("MainMenu", true);
	}

	/// <summary>
	/// Scores whole units run: pUnits times the runner's score multiplier.
	/// </summary>
	public void AddScoreMultiplier(int pUnits)
	{
		m_Score += pUnits * HugoController.Instance.CurrentScoreMultiplier;
		m_Distance = (int)HugoController.Instance.Distance;
		UpdateValues();
	}

	public void ResetValues()
	{
		m_Score = 0;
		m_Distance = 0;
		m_Tokens = 0;
		m_Coins = BoostCoins = MagnetCoins = PickupCounter = UsedSkateboards = 0;
		m_GrindDistance = 0;
		UpdateValues();
	}

	private UILabel m_ScoreLabel, m_DistanceLabel, m_CoinsLabel;

	/// <summary>
	/// Shows the run's totals on the HUD; called most frames of a run, so the labels are found once.
	/// </summary>
	public void UpdateValues()
	{
		if (m_ScoreLabel == null)
		{
			m_ScoreLabel = GetLabel("ManagedLabel Score");
			m_DistanceLabel = GetLabel("ManagedLabel Distance");
			m_CoinsLabel = GetLabel("ManagedLabel Coins");
		}
		m_ScoreLabel.text = m_Score.ToString();
		m_DistanceLabel.text = m_Distance + "m";
		m_CoinsLabel.text = m_Coins.ToString();
	}

	/// <summary>
	/// Shows the tutorial's text of that name.
	/// </summary>
	public void TutorialDisplay(string pName)
	{
		GetLabel("ManagedLabel Tutorial").text = LocalisationManager.Instance.GetLocalisation(pName);
	}

	/// <summary>
	/// Fades the screen to the colour (pIn) or back from it, then runs pOnDone.
	/// </summary>
	public void FadeScreen(bool pIn, Color pColour, Action pOnDone = null)
	{
		GetSprite("ManagedSprite Fade").color = pColour;
		DisplayPanel("Fade", pIn);
		if (pOnDone != null)
		{
			pOnDone();
		}
	}

	/// <summary>
	/// Uses a skateboard of the inventory (the "Boost_Skateboard" setting) and counts it; false when there is none.
	/// </summary>
	public bool UseSkateboard()
	{
		int lBoards;
		if (!User.Instance.GetSetting("Boost_Skateboard", out lBoards) || lBoards <= 0)
		{
			return false;
		}
		User.Instance.IncrementSetting("Boost_Skateboard", -1);
		UsedSkateboards++;
		return true;
	}

	private T Find<T>(string pName) where T : Component
	{
		foreach (T lWidget in GetComponentsInChildren<T>(true))
		{
			if (lWidget.name == pName)
			{
				return lWidget;
			}
		}
		Debug.LogError("[UI] No " + typeof(T).Name + " named " + pName);
		return null;
	}
}

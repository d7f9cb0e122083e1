using UnityEngine;

/// <summary>
/// The character the runner wears: its name and voice, its face, wingsuit and colour, and the board it rides,
/// which it hands to the runner at start.
/// </summary>
public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
	public string[] CharacterNames = new string[] { "Hugo", "Ronaldo" };

	/// <summary>
	/// 0 speaks with the default voice, 1 with Ronaldo's.
	/// </summary>
	public int m_CharacterIndex;

	public int MaxTokens = 100;

	[Tooltip("Seconds between the idle twitches of the character on show")]
	public float m_TwitchTime = 5f;

	public Renderer m_CharacterRenderer;

	public Renderer m_FaceRenderer;

	public Texture m_DefaultFace;

	public GameObject m_WingSuit;

	public GameObject m_SkateboardRoot;

	public GameObject m_Skateboard;

	public ParticleSystem m_SkateboardTrail;

	/// <summary>
	/// An outfit of a character: the store items it is made of.
	/// </summary>
	[System.Serializable]
	public class Outfit
	{
		public eAvatar m_Character;
		public string[] m_Items;
	}

	[Tooltip("The store's skateboards by item name; the first AwardModel.kStartingBoardCount are owned from the start")]
	public string[] m_SkateboardItems = new string[0];

	[Tooltip("The characters' outfits")]
	public Outfit[] m_Outfits = new Outfit[0];

	public int CharacterIndex
	{
		get { return m_CharacterIndex; }
		set { m_CharacterIndex = value; }
	}

	public string CharacterName
	{
		get { return CharacterNames[m_CharacterIndex]; }
	}

	void Start()
	{
		HugoController lRunner = HugoController.Instance;
		lRunner.SkateboardRoot = m_SkateboardRoot;
		lRunner.Skateboard = m_Skateboard;
		lRunner.TrailEmitter = m_SkateboardTrail;
	}

	public void ResetFace()
	{
		m_FaceRenderer.material.mainTexture = m_DefaultFace;
	}

	public void WingSuit(bool pOn)
	{
		m_WingSuit.SetActive(pOn);
	}

	public void CharacterAdditiveColour(Color pColour)
	{
		m_CharacterRenderer.material.color = pColour;
	}

	/// <summary>
	/// A character whose tokens reach MaxTokens is unlocked.
	/// </summary>
	public void CheckForTokenUnlocks()
	{
		foreach (string lName in CharacterNames)
		{
			int lTokens;
			if (User.Instance.GetSetting("Tokens_" + lName, out lTokens) && lTokens >= MaxTokens)
			{
				User.Instance.SetSetting("Unlocked" + lName, true);
			}
		}
	}

	/// <summary>
	/// The bonus character is Hugo, won with the bonus word of the daily challenge.
	/// </summary>
	public bool IsBonusCharacterUnlocked()
	{
		bool lUnlocked;
		return User.Instance.GetSetting("UnlockedHugo", out lUnlocked) && lUnlocked;
	}

	public void SetBonusCharacterUnlocked()
	{
		User.Instance.SetSetting("UnlockedHugo", true);
	}

	/// <summary>
	/// The skateboards the player owns: the starting ones, and those bought.
	/// </summary>
	public int FindOwnedSkateboardCount()
	{
		int lCount = 0;
		for (int i = 0; i < m_SkateboardItems.Length; i++)
		{
			if (i < AwardModel.kStartingBoardCount || User.Instance.CheckPurchase(m_SkateboardItems[i]))
			{
				lCount++;
			}
		}
		return lCount;
	}

	/// <summary>
	/// The character's outfits whose items are all bought.
	/// </summary>
	public Outfit[] FindFullOwnedOutfits(eAvatar pCharacter)
	{
		return System.Array.FindAll(m_Outfits, o => o.m_Character == pCharacter && System.Array.TrueForAll(o.m_Items, User.Instance.CheckPurchase));
	}

	/// <summary>
	/// The character on show twitches (its "Twitch" animation) every m_TwitchTime seconds until End_Twitch.
	/// </summary>
	public void Begin_Twitch()
	{
		Invoke("Twitch", m_TwitchTime);
	}

	public void End_Twitch()
	{
		CancelInvoke("Twitch");
	}

	private void Twitch()
	{
		HugoController.Instance.PlayAnimationInstant("Twitch");
		Invoke("Twitch", m_TwitchTime);
	}
}

using System;
using System.Collections.Generic;
using SelnoRelClient.HugoTrollRace2.StoreItems;
using SelnoRelClient.Store.Core;
using UnityEngine;

/// <summary>
/// The character the runner wears: its name and voice, its face, wingsuit and colour, and the board it rides,
/// which it hands to the runner at start. Each character wears a store item in every outfit front and rides a board
/// (saved as "Outfit_{Character}_{Front}"), and a camera filter is worn ("Outfit_Filter"); the locker previews others.
/// </summary>
public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
	public string[] CharacterNames = new string[] { "Hugo", "Ronaldo" };

	/// <summary>
	/// The character on show: 0 speaks with the default voice, 1 with Ronaldo's. The chosen one is saved as
	/// "Outfit_Character"; until one is, the first unlocked character.
	/// </summary>
	public int m_CharacterIndex;

	/// <summary>
	/// The store's outfit fronts that dress the character: every one but "Filter".
	/// </summary>
	public enum eAvatarSegments
	{
		Torso,
		Hat,
		Accessory
	}

	[Tooltip("Store items that no screen lists")]
	public string[] m_HiddenItems = new string[0];

	private readonly Dictionary<eAvatarSegments, string> m_ShownItems = new Dictionary<eAvatarSegments, string>();

	private string m_ShownSkateboard;

	private GameObject m_Trail;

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
		if (!User.Instance.GetSetting("Outfit_Character", out m_CharacterIndex))
		{
			m_CharacterIndex = Array.FindIndex(CharacterNames, n => n != eAvatar.Hugo.ToString() || IsBonusCharacterUnlocked());
		}
		if (StoreManager.Instance.StoreFrontList != null)
		{
			WearFreeItems();
			InitCharacter(m_CharacterIndex, true);
		}
	}

	/// <summary>
	/// Where nothing is worn yet, the first free item of the front is.
	/// </summary>
	private void WearFreeItems()
	{
		foreach (string lCharacter in CharacterNames)
		{
			foreach (eAvatarSegments lSegment in Enum.GetValues(typeof(eAvatarSegments)))
			{
				WearFreeItem(string.Format("Outfit_{0}_{1}", lCharacter, lSegment), lSegment.ToString(), lCharacter);
			}
			WearFreeItem(string.Format("Outfit_{0}_Skateboard", lCharacter), "Skateboard", lCharacter);
		}
		WearFreeItem("Outfit_Filter", "Filter", null);
	}

	private void WearFreeItem(string pKey, string pFront, string pCharacter)
	{
		string lWorn;
		StoreFront lFront = StoreManager.Instance.FindStoreFront(pFront);
		if (User.Instance.GetSetting(pKey, out lWorn) || lFront == null)
		{
			return;
		}
		StoreItem lFree = Array.Find(lFront.Items, i => i.Costs.Length == 0 && (pCharacter == null || i.CheckCharacter(pCharacter)));
		if (lFree != null)
		{
			User.Instance.SetSetting(pKey, lFree.Name);
		}
	}

	private static string Worn(string pKey)
	{
		string lWorn;
		User.Instance.GetSetting(pKey, out lWorn);
		return lWorn;
	}

	/// <summary>
	/// Shows the character, in what it wears when pRefresh is set.
	/// </summary>
	public void InitCharacter(int pIndex, bool pRefresh)
	{
		m_CharacterIndex = pIndex;
		if (pRefresh)
		{
			RefreshSkateboard();
			RefreshCharacter();
		}
	}

	/// <summary>
	/// The character shows what it wears in every segment, and the camera the worn filter.
	/// </summary>
	public void RefreshCharacter()
	{
		foreach (eAvatarSegments lSegment in Enum.GetValues(typeof(eAvatarSegments)))
		{
			LoadItem(lSegment);
		}
		ChangeFilter(Worn("Outfit_Filter"));
		RenderAvatar();
	}

	public void LoadItem(eAvatarSegments pSegment)
	{
		ChangeItem(pSegment.ToString(), Worn(string.Format("Outfit_{0}_{1}", CharacterName, pSegment)));
	}

	/// <summary>
	/// Shows the item in its segment (a preview until it is saved as worn).
	/// </summary>
	public void ChangeItem(string pCategory, string pItem)
	{
		m_ShownItems[(eAvatarSegments)Enum.Parse(typeof(eAvatarSegments), pCategory)] = pItem;
	}

	public void ChangeFilter(string pFilter)
	{
		CameraFilterManager.Instance.AttachFilter(pFilter);
	}

	/// <summary>
	/// Draws the character as it shows now; nothing is drawn here, so it is logged.
	/// </summary>
	public void RenderAvatar()
	{
		Debug.Log("[CharacterManager] " + CharacterName + " wears " + string.Join(", ", m_ShownItems.Values) + " on " + m_ShownSkateboard);
	}

	public void RefreshSkateboard()
	{
		ChangeSkateboard(Worn(string.Format("Outfit_{0}_Skateboard", CharacterName)));
	}

	public void ChangeSkateboard(string pSkateboard)
	{
		m_ShownSkateboard = pSkateboard;
	}

	/// <summary>
	/// The worn outfit's powers (by front) and the worn board's upgrades act in the run; a trail upgrade's trail rides
	/// on the board, else the board's own.
	/// </summary>
	public void RegisterPowers()
	{
		Dictionary<string, string> lOutfit = new Dictionary<string, string>();
		foreach (eAvatarSegments lSegment in Enum.GetValues(typeof(eAvatarSegments)))
		{
			lOutfit[lSegment.ToString()] = Worn(string.Format("Outfit_{0}_{1}", CharacterName, lSegment));
		}
		OutfitPowerManager.Instance.RegisterOutfit(lOutfit);
		OutfitPowerManager.Instance.RegisterSkateboard(Worn(string.Format("Outfit_{0}_Skateboard", CharacterName)));
		GameObject lTrail = OutfitPowerManager.Instance.SkateboardTrail();
		if (lTrail != null)
		{
			AttachSkateboardTrail(lTrail);
		}
		else
		{
			RemoveSkateboardTrail();
		}
	}

	/// <summary>
	/// A copy of the trail's particles rides on the board, as the runner's trail.
	/// </summary>
	public void AttachSkateboardTrail(GameObject pParticles)
	{
		RemoveSkateboardTrail();
		m_Trail = Instantiate(pParticles);
		Generic.ObjectAttach(m_Trail.transform, m_Skateboard.transform);
		HugoController.Instance.TrailEmitter = m_Trail.GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// The board's own trail again.
	/// </summary>
	public void RemoveSkateboardTrail()
	{
		if (m_Trail != null)
		{
			Destroy(m_Trail);
			m_Trail = null;
		}
		HugoController.Instance.TrailEmitter = m_SkateboardTrail;
	}

	public void ResetShadow()
	{
		HugoController.Instance.HugoShadow(true);
	}

	/// <summary>
	/// Items named in m_HiddenItems are listed nowhere.
	/// </summary>
	public static bool CheckHidden(StoreItem pItem)
	{
		return Array.IndexOf(Instance.m_HiddenItems, pItem.Name) >= 0;
	}

	/// <summary>
	/// Whether the item waits to be collected as a gift; nothing in this game gives store items away.
	/// </summary>
	public bool CheckGift(StoreItem pItem)
	{
		return false;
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
	/// The skateboards the player owns (upgrade level 0 of the store's "Skateboard" front): the free ones, and those
	/// bought.
	/// </summary>
	public int FindOwnedSkateboardCount()
	{
		StoreFront lBoards = StoreManager.Instance.FindStoreFront("Skateboard");
		return lBoards == null ? 0 : Array.FindAll(lBoards.Items, i => Array.Exists(i.Rewards, r => r is SkateboardUpgrade && ((SkateboardUpgrade)r).Level == 0) && Owned(i, false)).Length;
	}

	private static bool Owned(StoreItem pItem, bool pBoughtOnly)
	{
		return User.Instance.CheckPurchase(pItem.ItemId) || (!pBoughtOnly && pItem.Costs.Length == 0);
	}

	/// <summary>
	/// The character's full outfits, the free ones included.
	/// </summary>
	public Outfit[] FindFullOwnedOutfits(eAvatar pCharacter)
	{
		return FindFullOwnedOutfits(pCharacter, 2, false);
	}

	/// <summary>
	/// The character's outfits of at least pPieces items that it owns all of (bought, with pBoughtOnly): an outfit is
	/// the items of the outfit fronts named "{Outfit}_{Front}" for the same outfit.
	/// </summary>
	public Outfit[] FindFullOwnedOutfits(eAvatar pCharacter, int pPieces, bool pBoughtOnly)
	{
		string lCharacter = CharacterNames[(int)pCharacter];
		Dictionary<string, List<StoreItem>> lOutfits = new Dictionary<string, List<StoreItem>>();
		foreach (eAvatarSegments lSegment in Enum.GetValues(typeof(eAvatarSegments)))
		{
			StoreFront lFront = StoreManager.Instance.FindStoreFront(lSegment.ToString());
			foreach (StoreItem lItem in lFront == null ? new StoreItem[0] : lFront.Items)
			{
				string lOutfit = lItem.Name.Replace("_" + lSegment, string.Empty);
				if (!lItem.CheckCharacter(lCharacter))
				{
					continue;
				}
				if (!lOutfits.ContainsKey(lOutfit))
				{
					lOutfits[lOutfit] = new List<StoreItem>();
				}
				lOutfits[lOutfit].Add(lItem);
			}
		}
		List<Outfit> lOwned = new List<Outfit>();
		foreach (List<StoreItem> lItems in lOutfits.Values)
		{
			if (lItems.Count >= pPieces && lItems.TrueForAll(i => Owned(i, pBoughtOnly)))
			{
				lOwned.Add(new Outfit() { m_Character = pCharacter, m_Items = lItems.ConvertAll(i => i.Name).ToArray() });
			}
		}
		return lOwned.ToArray();
	}

	/// <summary>
	/// The character on show twitches (its "Twitch" animation, then its idle again) every m_TwitchTime seconds until
	/// End_Twitch.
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
		HugoController.Instance.PlayAnimationQueued("Idle");
		Invoke("Twitch", m_TwitchTime);
	}
}

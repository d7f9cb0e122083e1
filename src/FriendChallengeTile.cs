/*
 * Shows one friend challenge as a list tile: the challenger's name and result, an icon group
 * chosen by leaderboard type, a button that passes the challenge to ChallengeManager, and a
 * profile picture downloaded by a coroutine. Init can run again on the same tile; it replaces the
 * button's handlers and restarts the download.
 */
using UnityEngine;
using System.Collections;
using SelnoRelClient.HugoTrollRace2.FriendChallenge;
using FuzzNetClient.HugoTrollRace2.Leaderboard;
using System;

public class FriendChallengeTile : MonoBehaviour 
{
	public FriendChallenge m_Challenge { get; private set; }
	UILabel m_NameLabel;
	UILabel m_ValueLabel;
	UITexture m_ProfilePicture;
	Transform m_ScoreGroup;
	Transform m_DistanceGroup;
	Transform m_CoinGroup;
	UIButton m_ChallengeButton;

	Texture2D m_StaticTempTexture;
	Texture2D m_LoadedProfilePic;

	/// <summary>
	/// Textures made with new Texture2D are not freed along with the GameObject, so the loaded
	/// picture is destroyed here.
	/// </summary>
	void OnDestroy()
	{
		StopAllCoroutines();
		Destroy(m_LoadedProfilePic);
	}

	void _GetReferences()
	{
		// A null m_NameLabel marks that the child lookups have not run yet, so they happen once
		// per tile; the child paths must match the tile's hierarchy, or GetComponent is called on
		// null.
		if(m_NameLabel == null)
		{
			Transform lRoot = transform;
			m_NameLabel = lRoot.FindChild("Sprite Background/Label Name").GetComponent<UILabel>();
			m_ValueLabel = lRoot.FindChild("Sprite Background/Label Value").GetComponent<UILabel>();
			m_ScoreGroup = lRoot.FindChild("Sprite Background/Score");
			m_DistanceGroup = lRoot.FindChild("Sprite Background/Distance");
			m_CoinGroup = lRoot.FindChild("Sprite Background/Coins");
			m_ChallengeButton = lRoot.FindChild("Sprite Background/Button Challenge").GetComponent<UIButton>();
			m_ProfilePicture = lRoot.FindChild("Texture").GetComponent<UITexture>();
		}
	}

	public void Init(SelnoRelClient.HugoTrollRace2.FriendChallenge.FriendChallenge lChallenge)
	{
		m_Challenge = lChallenge;
		_GetReferences();
		
		m_NameLabel.text = lChallenge.Challenger.DisplayName;
		m_ValueLabel.text = lChallenge.Result.ToString();
		
		// Enum.Parse throws if the string matches no LeaderboardType name; a type without a case
		// below leaves the groups as they were.
		LeaderboardType lType = (LeaderboardType)Enum.Parse(typeof(LeaderboardType), lChallenge.LeaderboardType);
		switch(lType)
		{
			case LeaderboardType.BestCoins:
			{
				m_ScoreGroup.gameObject.SetActive(false);
				m_DistanceGroup.gameObject.SetActive(false);
				m_CoinGroup.gameObject.SetActive(true);
				break;
			}
				
			case LeaderboardType.BestDistance:
			{
				m_ScoreGroup.gameObject.SetActive(false);
				m_DistanceGroup.gameObject.SetActive(true);
				m_CoinGroup.gameObject.SetActive(false);
				break;
			}
				
			case LeaderboardType.BestScore:
			{
				m_ScoreGroup.gameObject.SetActive(true);
				m_DistanceGroup.gameObject.SetActive(false);
				m_CoinGroup.gameObject.SetActive(false);
				break;
			}
		}
		
		
		// Assigning a new list replaces earlier handlers, so a reused tile sends only its current
		// challenge.
		m_ChallengeButton.onClick = new System.Collections.Generic.List<EventDelegate>()
		{
			new EventDelegate(BoxingGlovePressed)
		};
		
		// The coroutine is stopped in OnDestroy, so a tile destroyed mid-download never writes
		// into a destroyed texture, and here, so a reused tile never shows an earlier challenger.
		StopAllCoroutines();
		StartCoroutine(LoadSocialNetworkProfilePictureAsync(lChallenge.Challenger.ImageUrl, m_ProfilePicture));
	}

	public IEnumerator LoadSocialNetworkProfilePictureAsync(string url, UITexture texture)
	{
		// With no URL the picture is left unchanged.
		if (url == null) 
			yield break;
		
		WWW getImageWWW = new WWW(url);
		yield return getImageWWW;
		if (!string.IsNullOrEmpty(getImageWWW.error))
		{
			MoonBug.Log("[UI] Error downloading image at url:" + url + "  error: " + getImageWWW.error);
		}
		else
		{
			m_StaticTempTexture = getImageWWW.textureNonReadable;
			m_StaticTempTexture.name = "www_image_" + m_Challenge.Challenger.DisplayName;
			// Each tile keeps its own texture; an earlier one is destroyed when it is replaced.
			Destroy(m_LoadedProfilePic);
			// The download is copied into a 16-bit RGB565 texture without mipmaps, and the
			// temporary texture from the download is destroyed right after.
			m_LoadedProfilePic = new Texture2D(m_StaticTempTexture.width, m_StaticTempTexture.height, TextureFormat.RGB565, false);
			m_LoadedProfilePic.name = "ProfilePic_" + m_Challenge.Challenger.DisplayName;
			getImageWWW.LoadImageIntoTexture(m_LoadedProfilePic);
			texture.mainTexture = m_LoadedProfilePic;
			DestroyImmediate(m_StaticTempTexture);
		}

		// Reached on both the error and the success path.
		getImageWWW.Dispose();
		getImageWWW = null;
	}
	
	
	
	public void BoxingGlovePressed()
	{
		SingletonMonoBehaviour<ChallengeManager>.Instance.AttemptFriendChallenge(m_Challenge);
	}

}

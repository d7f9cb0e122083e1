/*
 * Shows waiting friend challenges as tiles, requesting them from ChallengeManager each time the
 * screen is enabled. Init shows the offline indicator unless the device is online and logged in to
 * Facebook. Otherwise it shows the loading indicator until _DisplayChallenges runs. That callback
 * clears the indicators and old tiles, then creates a tile for each challenge whose State string
 * equals Waiting.
 */
using System.Collections.Generic;
using SelnoRelClient.HugoTrollRace2.FriendChallenge;
using UnityEngine;

public class FriendChallengeScreen : MonoBehaviour
{
	public GameObject m_TileTemplate;

	public UIGrid m_ChallengeGrid;

	public GameObject m_OfflineIndicator;

	public GameObject m_LoadingIndicator;

	public GameObject m_NoChallengesIndicator;

	private void OnEnable()
	{
		this.Init();
	}

	private void OnDisable()
	{
		if (this.m_ChallengeGrid != null)
		{
			Generic.DestroyChildren(this.m_ChallengeGrid.gameObject);
		}
	}

	public void Init()
	{
		this._HideIndicators();
		if (ConnectivityMonitor.Primary.CurrentlyOnline && FB.IsLoggedIn)
		{
			this.m_LoadingIndicator.SetActive(true);
			SingletonMonoBehaviour<ChallengeManager>.Instance.RequestFriendChallenges(this._DisplayChallenges);
		}
		else
		{
			this.m_OfflineIndicator.SetActive(true);
		}
	}

	private void _HideIndicators()
	{
		// When the no-challenges reference is unset, all three indicators are found by child name.
		if (this.m_NoChallengesIndicator == null)
		{
			this.m_NoChallengesIndicator = base.transform.FindChild("NoChallenges").gameObject;
			this.m_OfflineIndicator = base.transform.FindChild("Offline").gameObject;
			this.m_LoadingIndicator = base.transform.FindChild("Loading").gameObject;
		}
		this.m_NoChallengesIndicator.SetActive(false);
		this.m_OfflineIndicator.SetActive(false);
		this.m_LoadingIndicator.SetActive(false);
	}

	private void _DisplayChallenges(List<FriendChallenge> lChallenges)
	{
		this._HideIndicators();
		Generic.DestroyChildren(this.m_ChallengeGrid.gameObject);
		GameObject tileObject = null;
		FriendChallengeTile friendChallengeTile = null;
		// The empty indicator depends only on the list count, so a list with no Waiting entries
		// shows an empty grid and no indicator.
		if (lChallenges.Count > 0)
		{
			for (int i = 0; i < lChallenges.Count; i++)
			{
				if (lChallenges[i].State.Equals(ChallengeState.Waiting.ToString()))
				{
					tileObject = UnityEngine.Object.Instantiate(this.m_TileTemplate);
					tileObject.name = string.Format("EventTile_{0}", i);
					Generic.ObjectAttach(tileObject.transform, this.m_ChallengeGrid.transform);
					friendChallengeTile = tileObject.GetComponent<FriendChallengeTile>();
					friendChallengeTile.Init(lChallenges[i]);
				}
			}
			// Set even when no tile was created, so the grid lays itself out again.
			this.m_ChallengeGrid.repositionNow = true;
		}
		else
		{
			this.m_NoChallengesIndicator.SetActive(true);
		}
	}
}

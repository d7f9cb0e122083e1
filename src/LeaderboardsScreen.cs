/*
 * Drives a three-tab leaderboard screen. Enabling it localises the tab titles, shows each tab's
 * signed-in or signed-out content and opens the top-run tab. When the player is signed in, it also
 * asks the server for friends' race counts. The reply is sorted by count and built into collect
 * rows, each bound by method name to OnCollect and OnPoke; those send their own requests and
 * update coins, awards and the row once they succeed. Tab, back and invite callbacks are button
 * entry points, and CollectItems mirrors the rows currently in CollectGrid.
 */
#region Using Statements
using UnityEngine;
using System;
using System.Collections.Generic;
using SelnoRelClient;
using SelnoRelClient.HugoTrollRace2;
using SelnoRelClient.HugoTrollRace2.LeaderboardOverride;
using SelnoRelClient.HugoTrollRace2.FriendInteraction;
#endregion

public class LeaderboardsScreen : LeaderboardBase<LeaderboardsScreen>
{
    public const int MaxRunCount = 50;
    /// <summary>
    /// The tab names double as child object names under MainPanel/Inner, so renaming one without
    /// renaming the scene object makes FindChild return null.
    /// </summary>
    private const string kFriendsTab = "FriendsTab";
    private const string kHighScoreTab = "HighScoresTab";
    private const string kTopRunTab = "TopRunTab";

    #region Inspector
    
    #region UI
    [Header("-UI References-")]
    public CoinsContainer CoinsPanel;
    
    public UILabel PageTitle;
    public RazzleDazzle[] tabButtons;
    #endregion
    
    #region Collect Leaderboard
    [Header("-Collect Leaderboard-")]
    public UIScrollView CollectScrollView;
    public UIGrid CollectGrid;
    public GameObject m_CollectRowTemplate;

	public GameObject m_LeaderboardButton;
	public GameObject m_CoinContainer;
    #endregion
    
    public ColourData CollectRowColour1 = new ColourData()
    {
        BgColor = new Color(0.77f,0.77f,0.77f,1),
        FgColor = new Color(1,1,1,1)
    };

    public ColourData CollectRowColour2 = new ColourData()
    {
        BgColor = new Color(0.66f,0.66f,0.66f,1),
        FgColor = new Color(1,1,1,1)
    };
    #endregion
    
    /// <summary>
    /// Index order is shared with _pageTitles, so index 0 is friends, 1 high scores and 2 top run;
    /// OnEnable lights tabButtons[2] by hand for the top-run tab it opens.
    /// </summary>
    private readonly string[] _tabs = { kFriendsTab, kHighScoreTab, kTopRunTab };
    /// <summary>
    /// Holds the tween of each collect row in rank order. GenerateCollectContent rebuilds it and
    /// ClearAndReset empties it, in both cases alongside destroying the grid's children.
    /// </summary>
    private List<TweenPosition> CollectItems = new List<TweenPosition>();

    private string[] _pageTitles;

    /// <summary>
    /// Undone by SettingsBackCallback, which swaps the two panels back and points the back button
    /// at the exit callback.
    /// </summary>
    public void OpenMenu()
    {
        UI.Instance.DisplayPanel("Leaderboards", true);
        UI.Instance.DisplayPanel("MainMenu", false);
        GameController.Instance.BackButtonFN = SettingsBackCallback;
    }
    
    #region UIScreen Overrides
    public override void OnEnable()
    {
        base.OnEnable();
        // This must run before SwitchToTab below, which reads _pageTitles by tab index to set
        // PageTitle.
        _pageTitles = new[] { LocalisationManager.Instance.GetLocalisation("Friends"), LocalisationManager.Instance.GetLocalisation("HighScores"), LocalisationManager.Instance.GetLocalisation("TopRun") };

        CollectScrollView.gameObject.SetActive(true);
        SetupUI();

        // Passing settingDefault true skips the button-highlight block, which relies on a clicked
        // UIButton; the top-run highlight is set two lines below instead.
        SwitchToTab(kTopRunTab, true);
        m_CoinContainer.SetActive(false);
		m_LeaderboardButton.SetActive(true);
        tabButtons[2].SetActive(true);

        // From here on, each CollectGrid reposition replays the tween on the collect rows,
        // including the one GenerateCollectContent triggers after building them.
        CollectGrid.onReposition = () =>
        {
            ApplyLeaderboardTween(CollectItems);
        };
    }

    public override void ClearAndReset()
    {
        base.ClearAndReset();

        Generic.DestroyChildren(CollectGrid.gameObject);
        CollectGrid.repositionNow = true;
        CollectGrid.Reposition();
        CollectScrollView.ResetPosition();
        // Emptied after the reposition so the list never holds tweens of rows that are no longer
        // wanted.
        CollectItems.Clear();
    }
    #endregion

    protected override void SetupLeaderboardData()
    {
        base.SetupLeaderboardData();
        // Signed-out players get only the base data; the friend request is never sent.
        if (!FacebookLoginManager.Singleton.IsLoggedIn())
            return;

        GetFriendRaceCounts lRequest = new GetFriendRaceCounts()
        {
            selnorelRequestCompleteCallback = (lReq) =>
            {
                //Not interested.
                if (!gameObject.activeInHierarchy)
                    return;
                
                if (lReq.selnorelError != null)
                    MoonBug.LogWarning("[Leaderboards]Error getting friend leaderboards: " + lReq.selnorelError.message, false);

                // An error is only logged; rows are built whenever the response casts to
                // GetFriendRaceCountsResponse.
                GetFriendRaceCountsResponse lRes = lReq.selnorelResponse as GetFriendRaceCountsResponse;
                if (lRes != null)
                {
                    GenerateCollectContent(lRes.FriendCounters);
                }
            }
        };

        GameController.Instance.selnoRelter.Send(lRequest, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });
    }

    /// <summary>
    /// Sorts in place, then replaces every row. For counts [3,7,5] the order becomes [7,5,3], so
    /// LBEntry_0 shows rank "1" with count 7 in the first colour set, and LBEntry_1 shows rank "2"
    /// in the second.
    /// </summary>
    private void GenerateCollectContent(FriendRunCounter[] entries)
    {
        entries = DescendingBubbleSortByRunCount(entries);

        Generic.DestroyChildren(CollectGrid.gameObject);
        CollectItems.Clear();

        for (int i=0; i<entries.Length; i++)
        {
            //Instantiate the row.
            GameObject newRow = Instantiate(m_CollectRowTemplate);
            newRow.name = string.Format("LBEntry_{0}", i);
            Generic.ObjectAttach(newRow.transform, CollectGrid.transform);

            //Set the onCollect for the specific entry
            EventDelegate del = new EventDelegate(this, "OnCollect");
            del.parameters[0].value = entries[i];

            EventDelegate delPoke = new EventDelegate(this, "OnPoke");
            delPoke.parameters[0].value = entries[i];
            
            //Get its component and initialise its row.
            RunCountLeaderboardTile newRowComponent = newRow.GetComponent<RunCountLeaderboardTile>();

			// Even indexes take the first colour set and odd indexes the second, giving
			// alternating row shades.
			newRowComponent.Init(entries[i].User, entries[i].Count, (i+1).ToString(), (i % 2 == 0 ? kRowColour1.BgColor : kRowColour2.BgColor), (i % 2 == 0 ? kRowColour1.FgColor : kRowColour2.FgColor), del, delPoke, this);

            CollectItems.Add(newRowComponent.GetComponent<TweenPosition>());
        }

        // This reposition fires the onReposition hook set in OnEnable, which tweens the new rows
        // in.
        CollectGrid.Reposition();
        CollectScrollView.ResetPosition();
    }

    private void OnCollect(FriendRunCounter friendRunCounter)
    {
        // UIButton.current refers to the clicked button only while the click is handled, so it is
        // captured here for the later network callback.
        UIButton activeButton = UIButton.current;
        
        CollectFriendRaceCount lPickupRequest = new CollectFriendRaceCount()
        {
            Identifiers = new[] { friendRunCounter.User.Identifier },
            selnorelRequestCompleteCallback = (lReq) =>
            {
                // A failed collect pays nothing and leaves the row to collect again.
                if (lReq.selnorelError != null)
                {
                    MoonBug.LogWarning("[Leaderboards]Error collecting from friend: " + lReq.selnorelError.message, false);
                    SingletonUIPanel<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString()), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity.ToString()), null);
                    return;
                }

				// Each successful collect pays a flat 250 coins whatever the friend's count was.
				// The count is then zeroed and the tile refreshed to 0.
				int lCoinGain = 250;

                //UPDATE USER
                friendRunCounter.Count = 0;
                User.Instance.IncrementSetting("Currency_Coins", lCoinGain);

                //UPDATE UI
                CoinsPanel.IncrementCoinCount(lCoinGain);

                AwardManager.Instance.OnCollectPickup(ePickups.Coin, eAwardCollectType.FromFriends, lCoinGain);
                
                activeButton.gameObject.SetActive(false);
                // Relies on a sibling named RunCount under the button's parent; it replaces the
                // hidden collect button.
                activeButton.transform.parent.FindChild("RunCount").gameObject.SetActive(true);

                RunCountLeaderboardTile lTileFromSender = activeButton.GetComponentInParent<RunCountLeaderboardTile>();
                lTileFromSender.RefreshUI(0);
            }
        };
        
        GameController.Instance.selnoRelter.Send(lPickupRequest, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });
    }

    /// <summary>
    /// Repeats passes until one makes no swap. Strict less-than keeps equal counts in their
    /// original order. For [2,5,5,1], pass one gives [5,5,2,1] and pass two swaps nothing. Empty or
    /// single arrays finish after one pass. The same array is returned.
    /// </summary>
    private FriendRunCounter[] DescendingBubbleSortByRunCount(FriendRunCounter[] entries)
    {
        bool hasChangedOnPass = true;
        while (hasChangedOnPass)
        {
            hasChangedOnPass = false;
            for (int i = 0; i < entries.Length - 1; i++)
            {
                if (entries[i].Count < entries[i + 1].Count)
                {
                    hasChangedOnPass = true;
                    FriendRunCounter temp = entries[i];
                    entries[i] = entries[i + 1];
                    entries[i + 1] = temp;
                }
            }
        }
        return entries;
    }

    private void SetupUI()
    {
        for (int i = 0; i < _tabs.Length; i++)
        {
            Transform tabSignedOut = transform.FindChild(string.Format("MainPanel/Inner/{0}/SignedOut", _tabs[i]));
            Transform tabSignedIn = transform.FindChild(string.Format("MainPanel/Inner/{0}/SignedIn", _tabs[i]));

            // Being offline shows signed-out content even for a signed-in player.
            if (!FacebookLoginManager.Singleton.IsLoggedIn() || !ConnectivityMonitor.Primary.CurrentlyOnline)
            {
                tabSignedOut.gameObject.SetActive(true);
                tabSignedIn.gameObject.SetActive(false);
            }
            else
            {
                tabSignedOut.gameObject.SetActive(false);
                tabSignedIn.gameObject.SetActive(true);
            }
        }

        // This checks login only, so a signed-in player who is offline still sends the request.
        if (FacebookLoginManager.Singleton.IsLoggedIn())
        {
            SetupLeaderboardData();
        }
    }

    public void SettingsFacebookCallback()
    {
        UiInstance.MainMenuFacebookCallback(lConnectFacebookRequest =>
        {
            // Only a connect without error refreshes the tabs and fetches data.
            if (lConnectFacebookRequest.fuzznetError == null)
            {
                SetupUI();
            }
        });
    }

    public void SettingsBackCallback()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            tabButtons[i].SetActive(false);
        }

        DisplayPanel("Leaderboards", false);
        DisplayPanel("MainMenu", true);

        GameController.Instance.BackButtonFN = UI.Instance.ExitApplicationCallback;
    }

    /// <summary>
    /// Shows only the child named tabName and sets its title; an unknown name hides every tab and
    /// leaves the title as it was. All three grids are flagged to reposition so the shown tab's
    /// rows tween again.
    /// </summary>
    private void SwitchToTab(string tabName, bool settingDefault = false)
    {
        //FOR each tab, if its not active, then disable it.
        for (int i = 0; i < _tabs.Length; i++)
        {
            //if at any point we find a tab name this tabs name, switch to it.
            Transform tab = transform.FindChild(string.Format("MainPanel/Inner/{0}", _tabs[i]));
            if (_tabs[i] == tabName)
            {
                //Setup title before activating.
                PageTitle.text = _pageTitles[i];
                tab.gameObject.SetActive(true);
            }
            else
            {
                tab.gameObject.SetActive(false);
            }
        }

        ApplyLeaderboardTween(FriendsItems);
        ApplyLeaderboardTween(TopRunItems);
        ApplyLeaderboardTween(CollectItems);
        CollectGrid.repositionNow = true;
        FriendsGrid.repositionNow = true;
        TopRunGrid.repositionNow = true;
        

        //Set the tab button to enabled (blue)
        if (UIButton.current != null && !settingDefault)
        {
            for (int i = 0; i < tabButtons.Length; i++)
            {
                tabButtons[i].SetActive(false);
            }
            
            RazzleDazzle razzleDazzle = UIButton.current.GetComponentInChildren<RazzleDazzle>();
            if (razzleDazzle != null)
            {
                razzleDazzle.SetActive(true);
            }
        }
    }

    public void SettingsFriendsCallback()
    {
        SwitchToTab(kFriendsTab);
        // The coin container shows only on the friends tab, where the leaderboard button is
        // hidden; the other two tabs reverse this.
        m_CoinContainer.SetActive(true);
		m_LeaderboardButton.SetActive(false);
    }

    public void SettingsHighScoresCallback()
    {
        
        SwitchToTab(kHighScoreTab);
        m_CoinContainer.SetActive(false);
		m_LeaderboardButton.SetActive(true);
    }

    public void SettingsTopRunCallback()
    {
        SwitchToTab(kTopRunTab);
        m_CoinContainer.SetActive(false);
		m_LeaderboardButton.SetActive(true);
    }
    
    /// <summary>
    /// Awards and the metric fire only on a successful reply.
    /// </summary>
    public void OnPoke(FriendRunCounter friendRunCounter)
    {
        string userId = friendRunCounter.User.Identifier;
        string lUsername;
        User.Instance.GetSetting("FacebookName", out lUsername);
        string message = string.Format(LocalisationManager.Instance.GetLocalisation("PokeMessage"), lUsername);
        
        PokeFriend lPokeFriend = new PokeFriend(userId)
        {
            selnorelRequestCompleteCallback = (lReq) =>
            {
                // A failed poke counts for no award.
                if (lReq.selnorelError != null)
                    return;
                AwardManager.Instance.OnPokedFriend();
                MetricsManager.LogEvent("PokeFriend", false, true);
            }
        };
        
        GameController.Instance.selnoRelter.Send(lPokeFriend, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });
        
        // Stored at once, before the reply arrives, as milliseconds since the Unix epoch; one
        // second past the epoch stores 1000. The key is "LastPoke-" plus the friend's identifier.
        User.Instance.SetSetting("LastPoke-" + userId, (long)(SelnoRelTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds));
        // Clearing onClick stops the same button from poking again, and its first child is hidden.
        UIButton.current.onClick.Clear();
        UIButton.current.transform.GetChild(0).gameObject.SetActive(false);
    }
    
    public void InviteFriendsCallback() 
    {
		// Unused assets are unloaded before the share dialog opens; LogCallback logs the result
		// text.
		Resources.UnloadUnusedAssets();
		
        FB.Feed(
                string.Empty,
                "http://share.example/",
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum.FacebookShare_LinkName.ToString()),
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum.FacebookShare_Caption.ToString()),
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum.FacebookShare_Description.ToString()),
                "http://share.example/picture.jpg",
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                LogCallback
        );
    }
    
    void LogCallback(FBResult response)
    {
        Debug.Log(response.Text);
    }

}

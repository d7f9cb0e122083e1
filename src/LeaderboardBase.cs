using System;
using System.Collections.Generic;
using UnityEngine;
using FuzzNet;
using FuzzNetClient;
using FuzzNetClient.Leaderboards.Standard;
using FuzzNetClient.Leaderboards.Ranked;
using FuzzNetClient.HugoTrollRace2.LeaderboardOverride;

/// <summary>
/// Base screen for a friends leaderboard and a weekly ranked leaderboard split into rank groups:
/// SetupLeaderboardData requests both lists, the request callbacks rebuild the rows, and each
/// grid's reposition replays a slide-in animation. SeeResults and CloseMagazineCallback show last
/// week's result.
/// </summary>
public class LeaderboardBase<T> : UISingletonScreen<T> where T : class {

	//Score boards
	[Header("-Friend Leaderboard-")]
	public UIScrollView FriendsScrollView;
	public UIGrid FriendsGrid;

	[Header("-Top Run Leaderboard-")]
	public UIScrollView TopRunScrollView;
	public UITable TopRunGrid;
	public GameObject m_TopRunHeaderTemplate;
	public GameObject m_TopRunRowTemplate;
	/// <summary>
	/// The collect button and the remain bar are children of TopRunGrid that persist across
	/// rebuilds, because the clearing loops skip them. After a rebuild exactly one of them is
	/// active, chosen by comparing the stored week with the server's week.
	/// </summary>
	public GameObject m_CollectButton;
	public GameObject m_remainBar;
	/// <summary>
	/// One spacer is instantiated after each rank group. It is not added to TopRunItems, so it does
	/// not animate.
	/// </summary>
	public GameObject m_spacer;
	/// <summary>
	/// Shown only when the ranked request fails with RankedLeaderboardNotReady, and hidden again on
	/// the next successful response.
	/// </summary>
	public UILabel m_serverError;

	//Templates
	public GameObject m_FriendsRowTemplate;

	/// <summary>
	/// Friends rows use kTopRowColour for the first row, then kRowColour1 for even indices and
	/// kRowColour2 for odd ones. kMeRowColour is passed to every tile in both lists as an extra
	/// pair of colours.
	/// </summary>
	public ColourData kRowColour1 = new ColourData(){BgColor=new UnityEngine.Color(0.77f,0.77f,0.77f,1),FgColor=new UnityEngine.Color(1,1,1,1)};
	public ColourData kRowColour2 = new ColourData(){BgColor=new UnityEngine.Color(0.66f,0.66f,0.66f,1),FgColor=new UnityEngine.Color(1,1,1,1)};
	public ColourData kMeRowColour = new ColourData(){BgColor=new UnityEngine.Color(0.33f,0.41f,0.8f,1),FgColor=new UnityEngine.Color(1,1,1,1)};
	public ColourData kTopRowColour = new ColourData(){BgColor=new UnityEngine.Color(0.33f,0.41f,0.8f,1),FgColor=new UnityEngine.Color(1,1,1,1)};
    
	/// <summary>
	/// Indexed by the rank group's position after sorting. Groups beyond the array's length reuse
	/// the last element.
	/// </summary>
	public ColourDataRank[] kRankColours = new ColourDataRank[5];
    /// <summary>
    /// Static in a generic class, so each closed type T has its own copy. It is filled by the first
    /// OnEnable and is not refreshed afterwards.
    /// </summary>
    static string[] _rankNames;

    #region MEDAL PREFAB

    /// <summary>
    /// Indexed by last week's rank. A rank outside the array uses the last medal.
    /// </summary>
    public GameObject[] m_medals = new GameObject[5];
    /// <summary>
    /// Set from the server's week number when the ranked list is built, and saved as "TopRunWeek"
    /// once SeeResults succeeds.
    /// </summary>
    private int _thisWeek;
    /// <summary>
    /// The panel hidden by SeeResults. CloseMagazineCallback reopens it, so closing depends on an
    /// earlier successful SeeResults.
    /// </summary>
    private UIPanel _lastPanel;
    /// <summary>
    /// Medal instance shown with the result, destroyed in CloseMagazineCallback.
    /// </summary>
    private GameObject _shownMedal;

    #endregion

    /// <summary>
    /// Tweens in display order. They are rebuilt with the rows and replayed by
    /// ApplyLeaderboardTween whenever the matching grid repositions.
    /// </summary>
    protected List<TweenPosition> FriendsItems = new List<TweenPosition>();
    protected List<TweenPosition> TopRunItems = new List<TweenPosition>();

    public override void OnEnable()
    {
        base.OnEnable();

        if( _rankNames == null )
        {
            _rankNames = new string[4];
            _rankNames[0] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Platinum");
            _rankNames[1] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Gold");
            _rankNames[2] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Silver");
            _rankNames[3] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Bronze");
        }
            
        if (FriendsScrollView != null)
        {
            FriendsScrollView.gameObject.SetActive(true);
            FriendsScrollView.ResetPosition();
        }

        if (TopRunScrollView != null)
        {
            TopRunScrollView.gameObject.SetActive(true);
            TopRunScrollView.ResetPosition();
        }

        // The handlers are assigned rather than added, so enabling the screen again replaces them
        // instead of stacking them.
        FriendsGrid.onReposition = () => ApplyLeaderboardTween(FriendsItems);
        TopRunGrid.onReposition = () => ApplyLeaderboardTween(TopRunItems);
    }

    public virtual void OnDisable()
    {
        // Outside play mode the interstitial and the clearing are skipped. In play mode the
        // interstitial is shown only when the game is in the main menu state, and the lists are
        // then emptied.
        if( Application.isPlaying )
        {
            if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.MainMenu)
            {
                SingletonMonoBehaviour<UI>.Instance.ShowInterstitial();
            }
            ClearAndReset();
        }
    }

    /// <summary>
    /// Each item is moved to x = 450 and tweened back to x = 0, keeping its y and z. Each item
    /// starts 0.1 s after the previous one, so the third item waits 0.2 s.
    /// </summary>
    protected void ApplyLeaderboardTween(List<TweenPosition> panels)
    {
        float d = 0;

        for (int i = 0; i < panels.Count; i++)
        {
            TweenPosition tp = panels[i];

            // The y value is read after the grid has laid the item out, because this method runs
            // from the grid's onReposition.
            tp.transform.localPosition = new Vector3(450, tp.transform.localPosition.y, tp.transform.localPosition.z);
            tp.SetStartToCurrentValue();
            tp.to = new Vector3(0, tp.transform.localPosition.y, tp.transform.localPosition.z);
            tp.delay = d;
            tp.ResetToBeginning();
            tp.PlayForward();
            d += 0.1f;
        }
    }
    
    /// <summary>
    /// An in-place bubble sort, highest Score first, that returns the same array. Equal scores are
    /// never swapped, so their incoming order is kept. Empty or single-entry arrays pass through
    /// unchanged. For scores [5,9,7], the first pass gives [9,7,5], and a second pass with no swaps
    /// ends the loop.
    /// </summary>
    private LeaderboardEntry[] DescendingBubbleSortByResultValue(LeaderboardEntry[] entries)
    {
        bool swapped = true;

        while (swapped)
        {
            swapped = false;

            for (int i = 0; i < entries.Length - 1; i++)
            {
                if (entries[i].Score < entries[i + 1].Score)
                {
                    swapped = true;
                    LeaderboardEntry tempData = entries[i];
                    entries[i] = entries[i + 1];
                    entries[i + 1] = tempData;
                }
            }
        }

        return entries;
    }

    /// <summary>
    /// This sorts by ascending rank index, in place, and returns the same array.
    /// </summary>
    private LeaderboardRank[] AscendingBubbleSortByRankIndex(LeaderboardRank[] data)
    {
        bool swapped = true;
        while (swapped)
        {
            swapped = false;

            for (int i = 0; i < data.Length - 1; i++)
            {
                // The strict comparison leaves entries with equal RankIndex in their server order.
                if (data[i].RankIndex > data[i + 1].RankIndex)
                {
                    swapped = true;
                    LeaderboardRank tempData = data[i];
                    data[i] = data[i + 1];
                    data[i + 1] = tempData;
                }
            }
        }

        return data;
    }

    /// <summary>
    /// Sends each request only when its scroll view is assigned. Both requests are asynchronous,
    /// and the rows are built later in their callbacks.
    /// </summary>
    protected virtual void SetupLeaderboardData()
    {
        if (FriendsScrollView != null)
        {
            GetFriendLeaderboard friendLeaderboardsRequest = new GetFriendLeaderboard() { LeaderboardKey = "BestScore", UserBuffer = 10000, fuzznetRequestCompleteCallback = lReq =>
            {
                // On error the friends list is only logged and left as it was.
                if( lReq.fuzznetError != null )
                {
                    MoonBug.LogWarning("[Leaderboards]Error getting friend leaderboards: " + lReq.fuzznetError.message, false);
                    return;
                }
                // A response of any other type is ignored.
                var response = lReq.fuzznetResponse as GetLeaderboardResponse;
                if (response != null)
                {
                    GenerateFriendsLeaderboardContent(response.Entries);
                }
            } };
            SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(friendLeaderboardsRequest, new FuzzNetClient.BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
        }

        if (TopRunScrollView != null)
        {
            GetRankedLeaderboard topRunLeaderboardsRequest = new GetRankedLeaderboard() { LeaderboardKey = "BestScore", UserBuffer = 5, fuzznetRequestCompleteCallback = (lReq) =>
            {
                if (lReq.fuzznetError != null)
                {
                    // Only RankedLeaderboardNotReady shows the error label. Other errors just log
                    // and leave the label in its previous state.
                    if( lReq.fuzznetError is RankedLeaderboardNotReady )
                    {
                        m_serverError.gameObject.SetActive( true );
                    }
                    MoonBug.LogWarning("[Leaderboards]Error getting top run leaderboards: " + lReq.fuzznetError.message, false);
                    return;
                }

                m_serverError.gameObject.SetActive( false );
                var response = lReq.fuzznetResponse as WeeklyRankedLeaderboardResponse;
                if( response != null )
                {
                    GenerateTopRunLeaderboardContent(response);
                }
            }
            };
            SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(topRunLeaderboardsRequest, new FuzzNetClient.BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
        }
    }

    /// <summary>
    /// Rebuilds the ranked table: it clears the old rows, sets the week and time labels, then adds
    /// a header, sorted rows and a spacer for each rank group.
    /// </summary>
    private void GenerateTopRunLeaderboardContent(WeeklyRankedLeaderboardResponse data)
    {
        // The loop walks children backwards so destroying one does not shift the indices still to
        // visit. It keeps the collect button and the remain bar.
        if( TopRunGrid.transform.childCount > 0 )
        {
            Transform t = null;
            for (int i = TopRunGrid.transform.childCount - 1; i >= 0; --i )
            {
                t = TopRunGrid.transform.GetChild(i);
                if (t == m_CollectButton.transform || t == m_remainBar.transform)
                    continue;

                if (t != null)
                {
                    SingletonMonoBehaviour<UI>.Instance.DestroyItemNGUI(t);
                }
            }
        }

        int weekNum;
        SingletonMonoBehaviour<User>.Instance.GetSetting("TopRunWeek", out weekNum);
        
        // If the stored week is 12 and the server reports 13, the collect button appears. Once
        // SeeResults saves 13, the remain bar shows instead.
        if (weekNum != data.WeekNumber)
        {
            m_CollectButton.SetActive(true);
            m_remainBar.SetActive(false);
        }
        else
        {
            m_CollectButton.SetActive(false);
            m_remainBar.SetActive(true);
        }

        _thisWeek = data.WeekNumber;

        // The labels are looked up by a name built from this GameObject's name.
        UILabel wk = GetLabel("ManagedLabel " + base.name + "WeekNo");
        UILabel rem = GetLabel("ManagedLabel " + base.name + "TopRunRemain");
        wk.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Week_X"), data.WeekNumber);

        // Time left until the week ends. With 2 days and 5 hours left, Days is 2 and only whole
        // days are shown. With 20 hours left, or if the end time has passed, Days is 0 or less and
        // the readable form is used.
        TimeSpan Dif = FuzzNetTime.EpochToDateTime(data.CurrentWeekEndTime,false)-FuzzNetTime.UtcNow;
        if (Dif.Days > 0)
        {
            rem.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Missions_Left"), string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Days.ToString()), Dif.Days));
        }
        else
        {
            rem.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Missions_Left"), Dif.ToReadableString());
        }

        // Sorting puts groups in RankIndex order, so group i lines up with _rankNames[i] and
        // kRankColours[i].
        data.Ranks = AscendingBubbleSortByRankIndex(data.Ranks);
        // Cleared here so the tween list holds only the tiles created below.
        TopRunItems.Clear();

        for (int i = 0; i < data.Ranks.Length; i++)
        {
            LeaderboardEntry[] entries = data.Ranks[i].Entries;
            entries = DescendingBubbleSortByResultValue(entries);

            GameObject headerTileObj = Instantiate(m_TopRunHeaderTemplate);
            headerTileObj.name = string.Format("LBHeader_{0}", i);
            // With five colours, the sixth group (i = 5) uses kRankColours[4].
            ColourDataRank rcd = kRankColours[Mathf.Min(i, kRankColours.Length - 1)];
            
            LeaderboardTile lb = headerTileObj.GetComponent<LeaderboardTile>();
            lb.m_BackgroundSprite.color = rcd.Header.BgColor;
            Generic.ObjectAttach(headerTileObj.transform, TopRunGrid.transform);
            TopRunItems.Add(headerTileObj.GetComponent<TweenPosition>());

            UILabel headerTitle = Transform_FindInChildren.FindInChildren(headerTileObj.transform, "Title").GetComponent<UILabel>();
            UILabel headerBest = Transform_FindInChildren.FindInChildren(headerTileObj.transform, "Best").GetComponent<UILabel>();
            headerBest.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Best_x"), data.Ranks[i].RankBoundary);
            headerBest.color = rcd.Header.FgColor;
            // The first four groups get the localised medal names. For example, i = 4 formats
            // "Rank_x" with 5.
            headerTitle.text = i < _rankNames.Length ? _rankNames[i] : string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Rank_x"), i + 1);
            headerTitle.color = rcd.Header.FgColor;

            for (int j = 0; j < entries.Length; j++)
            {
                GameObject lbObj = Instantiate(m_TopRunRowTemplate);
                lbObj.name = string.Format("LBEntry_{0}", j);
                
                Generic.ObjectAttach(lbObj.transform, TopRunGrid.transform);
                LeaderboardTile ltile = lbObj.GetComponent<LeaderboardTile>();
                TopRunItems.Add(lbObj.GetComponent<TweenPosition>());

                ColourData scd;
                // Row colours alternate within each group and restart at j = 0 in every group. The
                // empty string leaves these tiles without a position number.
                if (j % 2 == 0)
                {
                    scd = rcd.RowColour1;
                }
                else
                {
                    scd = rcd.RowColour2;
                }

                ltile.Init(entries[j], string.Empty, scd.BgColor, scd.FgColor, kMeRowColour.BgColor, kMeRowColour.FgColor, this);
                // Runs after Init, so the tile's own sprite ends up tinted with the group's header
                // colour.
                ltile.GetComponent<UISprite>().color  = rcd.Header.BgColor;
            }

            GameObject s = Instantiate(m_spacer);
            s.name = string.Format("LBSpacer_{0}", i);
            Generic.ObjectAttach(s.transform, TopRunGrid.transform);
        }

        // Reposition fires the onReposition handler set in OnEnable, which starts the slide-in of
        // TopRunItems.
        TopRunGrid.Reposition();
        TopRunScrollView.ResetPosition();
    }

    /// <summary>
    /// The friends grid has no persistent children, so every child is destroyed. Each row is
    /// numbered i + 1 in score order. Colours go index 0 top colour, 1 kRowColour2, 2 kRowColour1,
    /// and so on.
    /// </summary>
    private void GenerateFriendsLeaderboardContent(LeaderboardEntry[] entries)
    {
        entries = DescendingBubbleSortByResultValue(entries);

        Generic.DestroyChildren(FriendsGrid.gameObject);
        FriendsItems.Clear();

        for (int i = 0; i < entries.Length; i++)
        {
            GameObject lbObj = Instantiate(m_FriendsRowTemplate);
            lbObj.name = string.Format("LBEntry_{0}", i);

            Generic.ObjectAttach(lbObj.transform, FriendsGrid.transform);
            LeaderboardTile lb = lbObj.GetComponent<LeaderboardTile>();

            ColourData scd;
            if (i == 0)
            {
                scd = kTopRowColour;
            }
            else if (i % 2 == 0)
            {
                scd = kRowColour1;
            }
            else
            {
                scd = kRowColour2;
            }

            lb.Init(entries[i], (i + 1).ToString(), scd.BgColor, scd.FgColor,kMeRowColour.BgColor,kMeRowColour.FgColor, this);
            FriendsItems.Add(lb.GetComponent<TweenPosition>());
        }

        FriendsGrid.Reposition();
        FriendsScrollView.ResetPosition();
    }

    /// <summary>
    /// Uses the same backward removal as the ranked rebuild. If either the collect button or the
    /// remain bar is unassigned, every child is skipped and nothing is destroyed.
    /// </summary>
    public virtual void ClearAndReset()
    {
        if (TopRunGrid.transform.childCount > 0)
        {
            Transform t = null;
            for (int i = TopRunGrid.transform.childCount - 1; i >= 0; --i)
            {
                t = TopRunGrid.transform.GetChild(i);
                if( m_CollectButton == null || m_remainBar == null || t == m_CollectButton.transform || t == m_remainBar.transform)
                    continue;

                if (t != null)
                {
                    SingletonMonoBehaviour<UI>.Instance.DestroyItemNGUI(t);
                }
            }
        }
        TopRunGrid.repositionNow = true;
        TopRunGrid.Reposition();
        TopRunScrollView.ResetPosition();
        TopRunItems.Clear();

        Generic.DestroyChildren(FriendsGrid.gameObject);
        FriendsGrid.repositionNow = true;
        FriendsGrid.Reposition();
        FriendsScrollView.ResetPosition();
        FriendsItems.Clear();
    }

    /// <summary>
    /// Sets the friends scroll view's world position, not its local position.
    /// </summary>
    public void ForceScrollViewTransform(Vector3 lPos)
    {
        FriendsScrollView.transform.position = lPos;
    }

    #region MAG

    public void SeeResults()
    {
        // The week is stored only once the request below succeeds, so a failed one leaves the
        // collect button for the next refresh.
        m_CollectButton.SetActive(false);
        // The wait panel stays up until the request's callback runs, on both success and failure.
        m_remainBar.SetActive(true);

        SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Wait", true);
        GetLastWeeksLeaderboardRank getLastWeeksRank = new GetLastWeeksLeaderboardRank() { fuzznetRequestCompleteCallback = lReq =>
        {
            if( lReq.fuzznetError != null )
            {
                SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Wait", false);
                MoonBug.LogError("[Leaderboards]Error getting last rank: " + lReq.fuzznetError.message, false);
                SingletonUIPanel<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString()), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity.ToString()), null);
                return;
            }

            SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Wait", false);

            // Saving the week here makes the next rebuild see matching weeks and show the remain
            // bar.
            SingletonMonoBehaviour<User>.Instance.SetSetting("TopRunWeek",_thisWeek);
            var response = lReq.fuzznetResponse as GetLastWeeksLeaderboardRankResponse;
            SingletonMonoBehaviour<AwardManager>.Instance.OnTopRunResults((eTopRunRank)(response.Rank), _thisWeek);
            // The hidden panel is kept so CloseMagazineCallback can reopen it.
            _lastPanel = DisplayPanel(base.name,false);
            SingletonMonoBehaviour<UI>.Instance.DisplayMagazine(UI.eMagazineState.TopRun, null);
            GetLabel("ManagedLabel TopRunMagWeek").text = string.Format("{0} {1}",SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TopRun.ToString()) ,string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Week_X.ToString()),response.WeekNumber));
            GetLabel("ManagedLabel TopRunMagScore").text = response.OldScore.ToString();

            // Only ranks 0 to 3 name a reward. For example, rank 2 shows the third name, "Silver",
            // while -1 or 7 shows the loser text.
            if (response.Rank >= 0 && response.Rank < _rankNames.Length)
            {
                GetLabel("ManagedLabel TopRunMagPrize").text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TopRunMag_Reward.ToString()),_rankNames[response.Rank]);
            }
            else
            {
                GetLabel("ManagedLabel TopRunMagPrize").text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.TopRunMag_Loser.ToString());
            }

            UIButton overlayCloseButton = GetButton("ManagedButton TopRunOverlayClose");
            // Clearing first means repeated calls leave exactly one close handler.
            overlayCloseButton.onClick.Clear();
            overlayCloseButton.onClick.Add(new EventDelegate(this, "CloseMagazineCallback"));
            
            int medalIndex = response.Rank;
            // With five medals, rank 2 shows m_medals[2], while -1 or 7 shows m_medals[4].
            if(response.Rank<0 || response.Rank >= m_medals.Length)
            {
                medalIndex = m_medals.Length-1;
            }
            
            //Display medal!
            _shownMedal = GameObject.Instantiate(m_medals[medalIndex]);
            // The medal is parented under the cutscene camera's object and given the Cutscenes
            // layer. It stays until the magazine is closed.
            Generic.ObjectAttach(_shownMedal.transform, SingletonMonoBehaviour<CutsceneManager>.Instance.m_SubCutsceneCameraGameObject.transform);
            Generic.ForceLayer(_shownMedal, eGameLayer.Cutscenes);
        }
        };
        SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(getLastWeeksRank, new FuzzNetClient.BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
        // Set right after sending, before any response arrives.
        TopRunGrid.repositionNow = true;
    }

    /// <summary>
    /// Hides both magazine panels, refreshes the frontend character, reopens the panel SeeResults
    /// hid, and removes the medal if one was spawned.
    /// </summary>
    public void CloseMagazineCallback()
    {
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel("MagazineTopRunOverlay", false);
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel("Magazine", false);
        SingletonMonoBehaviour<UI>.Instance.FrontendCharacterUpdate();
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel(_lastPanel.name,true);

        if( _shownMedal != null )
        {
            Destroy(_shownMedal);
        }
    }
    #endregion
}

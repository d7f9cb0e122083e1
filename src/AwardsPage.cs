/*
 * Builds the awards list each time the screen is enabled: AwardManager re-evaluates every award,
 * one tile is cloned per award model into the grid, the grid is laid out and badges are refreshed.
 * Disabling destroys all tiles. OpenMenu and HideMenu toggle the "Awards" panel and swap the
 * back-button handler.
 */
using UnityEngine;
using System;

public class AwardsPage : UIScreen
{
    public static AwardsPage Instance { get; private set; }

    public AwardsTile awardsTileReference;
    public UIGrid scrollViewGrid;
    public UIScrollView scrollView;

    [NonSerialized]
    private UIPanel _panel = null;
    private UIPanel panel
    {
        get { return _panel == null ? _panel = GetComponent<UIPanel>() : _panel; }
    }

    public void Awake()
    {
        Instance = this;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        
        AwardManager.Instance.EvaluateAll();

        // Counts down and moves each new tile to first sibling, so the final order matches
        // awardModels: with 3 models, index 2 goes in, then 1 ahead of it, then 0 ahead of both.
        for (int i = AwardManager.Instance.awardModels.Count; --i >= 0; )
        {
            AwardsTile tile = NGUITools.AddChild(scrollViewGrid.gameObject, awardsTileReference.gameObject).GetComponent<AwardsTile>();
            tile.transform.SetAsFirstSibling();

            // The button name matches the badge path built in AddNotificationPath.
            tile.Initialise(this, kCollectButtonPrefix + AwardManager.Instance.awardModels[i].data.identifier, scrollView, AwardManager.Instance.awardModels[i]);
        }

        scrollViewGrid.Reposition();
        scrollView.ResetPosition();

        BadgeManager.Instance.RefreshBadgesForScreen(panel);
        
        GameController.Instance.BackButtonFN = HideMenu;
    }

    public void OnDisable()
    {
        AwardsTile[] tiles = scrollViewGrid.gameObject.GetComponentsInChildren<AwardsTile>(true);

        for (int i = 0; i < tiles.Length; ++i)
        {
            // Clearing here stops the next OnEnable from adding a second set of tiles.
            Destroy(tiles[i].gameObject);
        }
    }

    public void OpenMenu()
    {
        UI.Instance.DisplayPanel("Awards", true);
        
        GameController.Instance.BackButtonFN = HideMenu;
    }

    public void HideMenu()
    {
        UiInstance.DisplayPanel("Awards", false);
        UI.Instance.ShowInterstitial();
        
        GameController.Instance.BackButtonFN = UI.Instance.ExitApplicationCallback;
    }

    //~ Notifications

    private const string kCollectButtonPrefix = "CollectButton ";

    public void AddNotificationPath(AwardModel pModel)
    {
        BadgeManager.Instance
            .AddPath("MainMenu", "Awards", BadgeManager.EBadgeType.BasicBadge)
            .AddPath("Awards", kCollectButtonPrefix + pModel.data.identifier);
        BadgeManager.Instance.RefreshBadgesForScreen(panel);
        BadgeManager.Instance.RefreshBadgesForScreen(UI.Instance.GetPanel("MainMenu"));
    }
}

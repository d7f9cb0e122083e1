/*
 * Shows one award model as a row of the awards list. Initialise stores the model, renames the
 * collect button so badge paths can reach it, fills text and visibility, then anchors the widget
 * to the scroll view so it spans its width. Update refills text and visibility every frame, so
 * collecting or logging in shows without rebuilding the tile. Collecting re-evaluates all awards
 * and refreshes the Awards panel's badges.
 */
using UnityEngine;

public class AwardsTile : MonoBehaviour
{
    #region components & field

    [Header("~Descriptions~")]

    public UILabel title;
    public UILabel description;
    public Color descriptionKeywordColour;
    public UILabel rewardText;
    public UISprite rewardIcon;
    public UISprite awardFadeOut;

    [Header("~Progress, Buttons & overlays~")]

    public UILabel progressLabel;
    public UIProgressBar progressBar;
    public UIButton collectRoot;
    public GameObject completeRoot;
    public GameObject fbLoginRoot;

    [Header("~Award~")]

    public UISprite[] stars = new UISprite[3];

    private UIWidget widget;
    private UIScrollView scrollParent;
    AwardModel awardModel;
    AwardsPage parentAwardsPage;

    #endregion

    #region Display


    public void SetDisabled(bool pDisabled)
    {
        awardFadeOut.alpha = pDisabled ? .5f: 0f;
    }


    public void Initialise(AwardsPage pParent, string pCollectButtonName, UIScrollView pScrollParent, AwardModel pAwardModel)
    {
        parentAwardsPage = pParent;
        awardModel = pAwardModel;
        collectRoot.name = pCollectButtonName;
        UpdateText();
        UpdateVisible();

        widget = GetComponent<UIWidget>();

        widget.leftAnchor.target = pScrollParent.transform;
        widget.rightAnchor.target = pScrollParent.transform;

        // Zero offsets with relative 0 and 1 pin the left edge to the scroll view's left edge and
        // the right edge to its right edge.
        widget.leftAnchor.absolute = widget.rightAnchor.absolute = 0;
        widget.leftAnchor.relative = 0;
        widget.rightAnchor.relative = 1;
        widget.UpdateAnchors();
    }

    void UpdateText()
    {
        title.text = LocalisationManager.Instance.GetLocalisation(awardModel.data.textTitle);
        
        description.text = FormatDescription(awardModel);
        // The level is used as an index into rewards, so it must lie within that collection.
        rewardText.text = "x" + AwardManager.Instance.rewards[awardModel.level];

        for(int i = 0; i < stars.Length; i++)
        {
            // Stars shown equal the level, plus one once that level is pending or complete: level
            // 1 and CollectPending shows 2 stars.
            int numShowableStars = awardModel.level;
            if (awardModel.state == AwardModel.eState.CollectPending || awardModel.state == AwardModel.eState.Complete)
                numShowableStars++;
            stars[i].gameObject.SetActive(i < numShowableStars);
        }

        progressBar.value = awardModel.Progress ();
        // The cast truncates, so a value of 0.456 shows "45%".
        progressLabel.text = (int)(progressBar.value * 100) + "%";
    }

    /// <summary>
    /// Inserts x and y variables into description text
    /// </summary>
    string FormatDescription(AwardModel pAwardModel)
    {
        string formatted = LocalisationManager.Instance.GetLocalisation(pAwardModel.data.textDescription);

        // Each 0–1 channel becomes 0–255 written as two hex digits, so r 1, g 0.5, b 0 gives the
        // tag "[ff7f00]"; "[-]" closes it, so only the inserted values are coloured.
        int rByte = (int)(descriptionKeywordColour.r * 255),
            gByte = (int)(descriptionKeywordColour.g * 255),
            bByte = (int)(descriptionKeywordColour.b * 255);
        string coloured = string.Format("[{0}{1}{2}]", rByte.ToString("x2"), gByte.ToString("x2"), bByte.ToString("x2"));

        formatted = formatted.Replace("{0}", coloured + pAwardModel.GetParamXFormatted () + "[-]");
        formatted = formatted.Replace("{1}", coloured + pAwardModel.GetParamYFormatted () + "[-]");

        return formatted;
    }

    void Update()
    {
        UpdateText();
        UpdateVisible();
    }

    void UpdateVisible()
    {
        // A Facebook-only award that is not complete while logged out shows only the login prompt,
        // at half fade; otherwise exactly one of progress, collect or complete shows, matching the
        // state.
        if (awardModel.data.requiresFacebook == true
            && awardModel.state != AwardModel.eState.Complete
            && !FacebookLoginManager.Singleton.IsLoggedIn())
        {
            fbLoginRoot.gameObject.SetActive(true);
            awardFadeOut.alpha = .5f;
            progressBar.gameObject.SetActive(false);
            collectRoot.gameObject.SetActive(false);
            completeRoot.gameObject.SetActive(false);
        }
        else
        {
            fbLoginRoot.gameObject.SetActive(false);
            awardFadeOut.alpha = 0f;

            progressBar.gameObject.SetActive(awardModel.state == AwardModel.eState.InProgress);
            collectRoot.gameObject.SetActive(awardModel.state == AwardModel.eState.CollectPending);
            completeRoot.gameObject.SetActive(awardModel.state == AwardModel.eState.Complete);
        }
    }

    #endregion
    #region Callbacks

    public void OnPressedCollect()
    {
        awardModel.Collect();
        // States are recomputed before the badge refresh; the tile redraws from them on its next
        // Update.
        AwardManager.Instance.EvaluateAll();
        BadgeManager.Instance.RefreshBadgesForScreen(UI.Instance.GetPanel("Awards"));
    }

    public void OnPressedFBLogin()
    {
        FacebookLoginManager.Singleton.Login(GameController.Instance.fuzzNetter);
    }

    #endregion
}

/*
 * Picks loading hints from the contiguous localisation keys Hint_0, Hint_1 and so on, and shuffles
 * their order once each time the page is enabled. Each frame, Update binds the hint of the first
 * position slot the loading bar has not yet passed.
 */
using UnityEngine;

public class LoadingPage : UIScreen
{

    private const string kLocalisationId = "Hint_{0}";
    #region Inspector
    [Header("~Setup~")]
    public GameObject updateRequiredRoot;
    public GameObject hintRoot;
    
    [Range(0f, 1f)]
    public float[] hintPercentagePositions;
    
    private int[] hintIndexes;

    [Header("~Internal~")]
    [Multiline]
    public string bindedHint = string.Empty;
    public int numberOfLocalisedHints = 1;
    #endregion

    public override void OnEnable()
    {
		base.OnEnable();

        numberOfLocalisedHints = 0;
        int i = 0;
        // Counts keys from Hint_0 until the first missing one; with Hint_0 to Hint_4 present, the
        // count is 5.
        while (LocalisationManager.Instance.HasLocalisation(HintId(i)))
        {
            i++;
        }
        numberOfLocalisedHints = i;

        // Scans on up to index 99 only to log a gap; hints past the gap are never used.
        while (i < 100)
        {
            if (LocalisationManager.Instance.HasLocalisation(HintId(i)))
            {
                Debug.LogError("Expected hints to have a continuous index, but there is a missing hint at index:" + (i - 1) + ". No hints above this will be shown");
                break;
            }
            i++;
        }

        hintIndexes = new int[numberOfLocalisedHints];

        for (i = 0; i < numberOfLocalisedHints; i++)
        {
            hintIndexes[i] = i;
        }

        // Slot i later shows hint hintIndexes[i], so the shuffle varies which hint appears at each
        // bar position.
        Random_Shuffle.Shuffle(hintIndexes);
    }

    private string HintId(int pIndex)
    {
        return string.Format(kLocalisationId, pIndex);
    }
    
    void Update()
    {
        for (int i = 0; i < hintPercentagePositions.Length && i < hintIndexes.Length; i++)
        {
            // Uses the first slot whose position has not yet been passed by the loading bar. Only
            // the slots that have a hint are read; past them the last hint stays.
            if (hintPercentagePositions[i] >= UI.Instance.m_LoadingBar.value)
            {
                bindedHint = string.Format("{0} {1}",LocalisationManager.Instance.GetLocalisation("Hint_Prefix"), LocalisationManager.Instance.GetLocalisation(HintId(hintIndexes[i])));
                break;
            }
        }
    }
}

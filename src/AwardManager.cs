/*
 * Defines each award's configuration data and a singleton that turns game events into award
 * progress. Load builds one AwardModel per enabled AwardData, groups the models by condition type
 * in awardModelsMap, subscribes to GameController state changes and registers already pending
 * awards with the Awards page. Game events then reach only the models of the matching condition
 * type (or every model, for run and top-run events), and each is followed by EvaluateModel, which
 * completes levels, queues a toast and decides whether to save. Load must run before any event
 * method, because the model list and the map are created there.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What each field means depends on the award's conditionType: most types use paramX as the target
/// count, CollectXOfPickupY and UseXOfPickupY use paramY as the pickup,
/// OwnXFullOutfitsForCharacterY uses paramY as the character, and ReachRankXInYWeeks uses paramX as
/// the rank and paramY as the number of weeks.
/// </summary>
[System.Serializable]
public class AwardCondition
{
	public int paramX;
	public int paramY;
	public int paramZ;
}

[System.Serializable]
public class AwardData
{
    [Tooltip("Don't change this willy-nilly, it is used to identify awards in the save files so you will break that.")]
	public string identifier;

	[UILocalisation("Award")]
	public string textTitle;

    [UILocalisation("Award")]
	public string textDescription;

	public eAwardConditionType conditionType;

    public bool enabled = true;

	/// <summary>
	/// Three tiers indexed by AwardModel.level, which runs from 0 to 2 because Collect never lets
	/// it pass 2.
	/// </summary>
	public AwardCondition[] conditions = new AwardCondition[3];

	/// <summary>
	/// Always false, so AwardModel.OnRunStart never clears counters when a run starts.
	/// </summary>
	public bool inOneRun
	{
        get 
        {
			return false;
		}
	}

	/// <summary>
	/// True for every condition type except the two whose counters come from top-run results across
	/// weeks.
	/// </summary>
	public bool resetCountersOnLevelComplete
	{
		get
        {
            switch(conditionType)
            {
                case eAwardConditionType.ReachRankXInYWeeks:
                case eAwardConditionType.EarnXGoldMedals:
                    return false;
            }
            return true;
		}
	}

	public bool requiresFacebook
	{
		get
		{
			switch(conditionType)
			{
			case eAwardConditionType.CollectXOfPickupY:
				// Every tier is checked, so the award needs Facebook if any one of its tiers
				// counts poke collections.
				for (int i = 0; i < conditions.Length; i++) 
				{
					// paramZ is a bit mask of collect types, as AwardModel reads it.
					if ((conditions[i].paramZ & (int)eAwardCollectType.FBPokeOther) != 0)
						return true;
				}
				return false;
			case eAwardConditionType.PokeFriendsXTimes:
				return true;
			default:
				return false;
			}
		}
	}
}

public class AwardManager : SingletonMonoBehaviour<AwardManager>
{
	/// <summary>
	/// Edited in the inspector; Load skips disabled entries, and they get no model.
	/// </summary>
	public List<AwardData> awardData = new List<AwardData>();
	/// <summary>
	/// Gem reward per level, read by AwardModel.Collect with the level being collected, so it needs
	/// an entry for each of the three levels.
	/// </summary>
	public int[] rewards;

    public List<AwardModel> awardModels;
    /// <summary>
    /// Built by Load from the same models as awardModels and keyed by condition type, so event
    /// methods touch only awards their event can affect.
    /// </summary>
    private Dictionary<eAwardConditionType, List<AwardModel>> awardModelsMap;

	public int collectsPending
	{
		get
		{
			// Null before Load, in which case nothing is pending.
			if (awardModels == null)
				return 0;
			int pendingCount = 0;
			for (int i = 0; i < awardModels.Count; i++) 
			{
				if (awardModels[i].state == AwardModel.eState.CollectPending)
					pendingCount++;
			}
			return pendingCount;
		}
	}
    	
	private AwardsPage awardPage;
	public void Load()
    {
        awardModels = new List<AwardModel>();
        awardModelsMap = new Dictionary<eAwardConditionType, List<AwardModel>>();
        for (int a = 0; a < awardData.Count; ++a) 
        {
			if (!awardData[a].enabled) 
				continue;
			AwardModel model = new AwardModel();
            model.Load(awardData[a]);
            awardModels.Add(model);        
            if (!awardModelsMap.ContainsKey(model.data.conditionType))
            {
                awardModelsMap.Add(model.data.conditionType, new List<AwardModel>());
			}
            awardModelsMap[model.data.conditionType].Add(model);
        }

		SingletonMonoBehaviour<GameController>.Instance.OnDidBeginState += OnGameStateBegan;
        SingletonMonoBehaviour<GameController>.Instance.OnDidExitState += OnGameStateExited;
        
        UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel("Awards");

        // Passing true also searches inactive children, so the page is found while the Awards
        // panel is hidden; the first match is used.
        awardPage = panel.GetComponentsInChildren<AwardsPage>(true)[0];
        // Awards loaded from a save in the CollectPending state get their notification path
        // restored here.
        for (int i = 0; i < awardModels.Count; i++) 
        {
            if (awardModels[i].state == AwardModel.eState.CollectPending)
                awardPage.AddNotificationPath(awardModels[i]);
        }
    }
    
    private void OnGameStateBegan(GameController.State pOldState, GameController.State pNewState)
    {
        // Entering Endless starts a run, and entering Result ends it with the coin count the UI
        // holds at that moment.
        switch(pNewState)
        {
            case GameController.State.Endless:
            OnRunStarted();
            break;
            case GameController.State.Result:
            OnRunEnded(SingletonMonoBehaviour<UI>.Instance.m_Coins);
            break;   
        }
    }
    
    private void OnGameStateExited(GameController.State pOldState, GameController.State pNewState)
    {
        switch(pOldState)
        {
            case GameController.State.Endless:
            EvaluateAll(true); // save after each run so that maximum progress is saved
            break;
        }
    }
    
    public void EvaluateAll(bool pForceSaveDuringEndless = false)
    {
        EvaluateModels(awardModels, pForceSaveDuringEndless);
	}

    private void EvaluateModels(List<AwardModel> pModels, bool pForceSaveDuringEndless = false)
    {
        for (int i = 0; i < pModels.Count; i++) 
        {
            EvaluateModel(pModels[i], pForceSaveDuringEndless);
        }
    }

    /// <summary>
    /// Scans every model and evaluates those whose type is in types; the outfit and mission events
    /// use it because those types read their progress from other managers.
    /// </summary>
    private void EvaluateModels(bool pForceSaveDuringEndless, params eAwardConditionType[] types)
    {
        for (int i = 0; i < awardModels.Count; i++)
        {
            for (int j = 0; j < types.Length; j++)
            {
                if (awardModels[i].data.conditionType == types[j])
                {
                    EvaluateModel(awardModels[i], pForceSaveDuringEndless);
                }
            }
        }
    }

    private void EvaluateModel(AwardModel pModel, bool pForceSaveDuringEndless = false)
    {
        float progress;
        // Only in-progress awards are checked. With pQueryOnly false, EvaluateProgress calls
        // CompleteLevel itself, which sets CollectPending and saves, so a true result means a
        // level was just reached.
        if (pModel.state == AwardModel.eState.InProgress && pModel.EvaluateProgress(out progress, false))
        {
            SingletonMonoBehaviour<ToastManager>.Instance.QueueToast(ToastMessageData.CreateAward(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(pModel.data.textTitle)));
            if (pModel.state == AwardModel.eState.CollectPending)
                awardPage.AddNotificationPath(pModel);
        }

        // During a run (Endless) saves wait unless forced; run end and leaving Endless both force
        // one, so progress counted during the run gets written. Outside a run only in-progress
        // models are saved here, since CompleteLevel has already saved a completed one, and
        // Save(false) writes only dirty models.
        if ((SingletonMonoBehaviour<GameController>.Instance.state != GameController.State.Endless && pModel.state == AwardModel.eState.InProgress) || pForceSaveDuringEndless)
            pModel.Save(false);
    }

    public void SaveAll(bool pForce)
    {
        for (int i = 0; i < awardModels.Count; i++) 
        {
            awardModels[i].Save(pForce);
        }
    }

    public void OnRunStarted()
    {
        for (int i = 0; i < awardModels.Count; i++) 
        {
            awardModels[i].OnRunStart();
        }
    }

    /// <summary>
    /// Each model records the run's coins before it is evaluated, so CollectExactlyXCoins is judged
    /// on this run, and the save is forced.
    /// </summary>
    public void OnRunEnded(int pCoins)
	{
        for (int i = 0; i < awardModels.Count; i++) 
        {
            awardModels[i].OnRunEnded(pCoins);
            EvaluateModel(awardModels[i], true); // force save so that maximum progress is remembered
        }
    }

    /// <summary>
    /// Progress for these awards is read from LetterPickupManager during evaluation, so no model
    /// counter is changed here; the save is forced.
    /// </summary>
    public void OnDailyChallengeCompleted(int pDaysInARow)
    {
        List<AwardModel> list;
        if (awardModelsMap.TryGetValue(eAwardConditionType.XDailyChallenges, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                EvaluateModel(list[i], true);
            }
        }
    }

    public void OnOutfitPurchased()
    {
        EvaluateModels(false, eAwardConditionType.OwnXNewBoards, eAwardConditionType.OwnXFullOutfitsForCharacterY);
    }

    public void OnMissionComplete()
    {
        EvaluateModels(false, eAwardConditionType.CompleteXMissions);
    }
    
    public void OnPokedFriend()
    {
        List<AwardModel> list;
        if (awardModelsMap.TryGetValue(eAwardConditionType.PokeFriendsXTimes, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnPokedFriend();
                EvaluateModel(list[i], false);
            }
        }
    }

    /// <summary>
    /// Every model gets the result, but only EarnXGoldMedals and ReachRankXInYWeeks models change
    /// their counters; the rest are only evaluated.
    /// </summary>
    public void OnTopRunResults(eTopRunRank pRank, int pConcurrentWeek)
    {
        for (int i = 0; i < awardModels.Count; i++)
        {
            awardModels[i].OnTopRunResults(pRank, pConcurrentWeek);
            EvaluateModel(awardModels[i], false);
        }
    }

    public void OnCollectPickup(ePickups pPickups, eAwardCollectType pCollectType, int pQuantity = 1)
    {
        // A zero quantity is only logged; the pickup still goes to the models and adds nothing.
        if (pQuantity == 0)
        {
            Debug.LogError("Expected pickups that are collectable to have a quantity of 1 or more - is this actually a collectable pickup? " + pPickups);
        }
        List<AwardModel> list;
        if (awardModelsMap.TryGetValue(eAwardConditionType.CollectXOfPickupY, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnCollectedPickup(pPickups, pCollectType, pQuantity);
                EvaluateModel(list[i], false);
            }
        }
    }
    
    public void OnUsedPickup(ePickups pPickups)
    {
        List<AwardModel> list;
        if (awardModelsMap.TryGetValue(eAwardConditionType.UseXPowerups, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnUsedPickup(pPickups);
                EvaluateModel(list[i], false);
            }
        }
        // Both lists get the same pickup and each model applies its own filter, so one pickup can
        // count toward awards of both types.
        if (awardModelsMap.TryGetValue(eAwardConditionType.UseXOfPickupY, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnUsedPickup(pPickups);
                EvaluateModel(list[i], false);
            }
        }
    }

    public void OnGrindMultiplierIncreased(int pMultiplier)
    {
        List<AwardModel> list;
        if (awardModelsMap.TryGetValue(eAwardConditionType.GrindMultiplierX, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnGrindMultiplierIncreased(pMultiplier);
                EvaluateModel(list[i], false);
            }
        }
    }

    public void OnEscapedFromScylla()
    {
        List<AwardModel> list;
        if (awardModelsMap.TryGetValue(eAwardConditionType.EscapeScullaXTimes, out list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].OnEscapedFromScylla();
                EvaluateModel(list[i], false);
            }
        }
    }
}

/*
 * Boosts shop popup that ShopBase drives under the screen name "MiniBoosts". Opening it asks the
 * UI for the currently active panels, disables them and keeps the list. Enabling it shows an error
 * message when the store front list is null, and otherwise selects the boosts tab.
 */
using UnityEngine;
using System.Collections.Generic;
using VacuumShaders.CurvedWorld;

public class MiniBoostsPopup : ShopBase {

    protected override string m_ScreenName {
        get { return "MiniBoosts"; }
    }

    public override void OpenMenu() {
        base.OpenMenu();

        restorePanels = SingletonMonoBehaviour<UI>.Instance.GetAndDisableActivePanels("MiniBoosts");
    }


    public override void OnEnable() {
        base.OnEnable();

        if (SingletonMonoBehaviour<StoreManager>.Instance.StoreFrontList == null) {
            SingletonUIPanel<Message>.Instance.DisplaySimpleMessage(
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString()),
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Error_NoStoreData.ToString())
            );
        } else {
            SelectTab(ETabs.kBoosts);
        }
    }


    public override void OnDisable() {
        base.OnDisable();
    }

	public override void HideMenu(){
		base.HideMenu ();

		// OpenMenu has to run before this for the list to hold anything. Clearing the list
		// afterwards stops a second hide from re-enabling the same panels.
		for(int i = 0; i < restorePanels.Count; i++){
			restorePanels[i].gameObject.SetActive(true);
		}
		restorePanels.Clear();
    }

	private System.Collections.Generic.List<UIPanel> restorePanels = new System.Collections.Generic.List<UIPanel>();
}

using SelnoRelClient.Store.Core;
using UnityEngine;

/// <summary>
/// The main menu, which marks a newly won item with a badge.
/// </summary>
public class MainMenuScreen : UISingletonScreen<MainMenuScreen>
{
	public GameObject m_HugoBadge;

	public void AddHugoBadge(StoreItem pItem)
	{
		m_HugoBadge.SetActive(pItem != null);
	}
}

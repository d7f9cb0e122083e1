using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills the pickup placeholders of the track; a kind can be held to a number per run.
/// </summary>
public class PlaceholderPickupMgr : SingletonMonoBehaviour<PlaceholderPickupMgr>
{
	private readonly Dictionary<ePickups, int> m_MaxPickups = new Dictionary<ePickups, int>();

	public void OverrideMaxPickups(ePickups pType, int pMax)
	{
		m_MaxPickups[pType] = pMax;
	}
}

using System.Collections.Generic;
using AssetLookup;
using UnityEngine;

/// <summary>
/// Fills the pickup placeholders of the track: each object tagged Placeholder_Pickup in a new piece takes the next
/// item of m_Pickups, in turn. A kind can be held to a number per run; a kind at its number is passed over, and a
/// placeholder stays empty when every kind is. A letter of the daily word is placed only while the word is being
/// spelled and no letter placed before still waits on the track, so that each shows the next letter.
/// </summary>
public class PlaceholderPickupMgr : SingletonMonoBehaviour<PlaceholderPickupMgr>
{
	public const string kPlaceholderTag = "Placeholder_Pickup";

	[Tooltip("The item prefabs the placeholders take in turn; an item's kind is the pickup its tag names")]
	public List<PickupBase> m_Pickups = new List<PickupBase>();

	private readonly Dictionary<ePickups, int> m_MaxPickups = new Dictionary<ePickups, int>();

	private readonly Dictionary<ePickups, int> m_Placed = new Dictionary<ePickups, int>();

	private int m_Next;

	private PickupBase m_Letter;

	public void OverrideMaxPickups(ePickups pType, int pMax)
	{
		m_MaxPickups[pType] = pMax;
	}

	/// <summary>
	/// A new run: no item is placed yet.
	/// </summary>
	public void NewRun()
	{
		m_Placed.Clear();
		m_Next = 0;
		m_Letter = null;
	}

	public void FillPlaceholders(Transform pPiece)
	{
		foreach (Transform lPlaceholder in pPiece.GetComponentsInChildren<Transform>(true))
		{
			if (!lPlaceholder.CompareTag(kPlaceholderTag))
			{
				continue;
			}
			PickupBase lPrefab = NextPickup();
			if (lPrefab == null)
			{
				return;
			}
			PickupBase lItem = Instantiate(lPrefab);
			lItem.transform.SetParent(lPlaceholder, false);
			lItem.transform.localPosition = Vector3.zero;
			if (lItem is LetterPickup)
			{
				m_Letter = lItem;
			}
		}
	}

	/// <summary>
	/// The next item whose kind is under its number for the run (counted as placed), or null.
	/// </summary>
	private PickupBase NextPickup()
	{
		for (int i = 0; i < m_Pickups.Count; i++)
		{
			int lIndex = (m_Next + i) % m_Pickups.Count;
			PickupBase lPrefab = m_Pickups[lIndex];
			ePickups lType = PickupManager.Instance.FindPickupFromTag(lPrefab.tag).m_Type;
			if (lType == ePickups.LetterPickup && (!LetterPickupManager.Instance.WordActive || (m_Letter != null && m_Letter.gameObject.activeSelf)))
			{
				continue;
			}
			int lPlaced, lMax;
			m_Placed.TryGetValue(lType, out lPlaced);
			if (!m_MaxPickups.TryGetValue(lType, out lMax) || lPlaced < lMax)
			{
				m_Placed[lType] = lPlaced + 1;
				m_Next = lIndex + 1;
				return lPrefab;
			}
		}
		return null;
	}
}

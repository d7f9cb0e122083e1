using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the endless track: the pieces of m_Pieces (views under Resources) one after another along z, repeating,
/// with the tutorial piece first until the tutorial is complete. It keeps m_LengthAhead of track in front of the
/// runner and takes away the pieces that lie more than m_LengthBehind behind it.
/// </summary>
public class EndlessController : MonoBehaviour
{
	[Tooltip("The pieces laid in turn, as Resources paths")]
	public List<string> m_Pieces = new List<string>() { "Track/Block" };

	public string m_TutorialPiece = "Track/Tutorial";

	public float m_LengthAhead = 150f;

	public float m_LengthBehind = 60f;

	private readonly List<TrackNodeLayerMgr> m_ActivePieces = new List<TrackNodeLayerMgr>();

	private readonly List<GameObject> m_HiddenItems = new List<GameObject>();

	private bool m_Running;

	private bool m_TutorialPending;

	private bool m_ResetLaneItems;

	private int m_NextPiece;

	private float m_NextPieceZ;

	private float HugoZ
	{
		get { return HugoController.Instance.m_HugoTransformRoot.position.z; }
	}

	/// <summary>
	/// A new track from the start line (z 0).
	/// </summary>
	public void BeginTrack()
	{
		ClearTrack();
		m_Running = true;
		m_TutorialPending = !GameController.Instance.tutorialComplete;
		m_NextPiece = 0;
		m_NextPieceZ = 0f;
		PlaceholderPickupMgr.Instance.NewRun();
		LayPieces(0f);
	}

	public void ClearTrack()
	{
		foreach (TrackNodeLayerMgr lPiece in m_ActivePieces)
		{
			Destroy(lPiece.gameObject);
		}
		m_ActivePieces.Clear();
		m_HiddenItems.Clear();
		m_ResetLaneItems = false;
		m_Running = false;
	}

	void Update()
	{
		if (!m_Running)
		{
			return;
		}
		float lHugoZ = HugoZ;
		LayPieces(lHugoZ);
		while (m_ActivePieces.Count > 0 && m_ActivePieces[0].transform.position.z + m_ActivePieces[0].m_Length < lHugoZ - m_LengthBehind)
		{
			Destroy(m_ActivePieces[0].gameObject);
			m_ActivePieces.RemoveAt(0);
		}
	}

	void FixedUpdate()
	{
		if (m_ResetLaneItems)
		{
			m_ResetLaneItems = false;
			foreach (GameObject lItem in m_HiddenItems)
			{
				if (lItem != null)
				{
					lItem.SetActive(true);
				}
			}
			m_HiddenItems.Clear();
		}
	}

	private void LayPieces(float pHugoZ)
	{
		while (m_NextPieceZ < pHugoZ + m_LengthAhead && (m_TutorialPending || m_Pieces.Count > 0))
		{
			string lName;
			if (m_TutorialPending)
			{
				lName = m_TutorialPiece;
				m_TutorialPending = false;
			}
			else
			{
				lName = m_Pieces[m_NextPiece];
				m_NextPiece = (m_NextPiece + 1) % m_Pieces.Count;
			}
			TrackNodeLayerMgr lPrefab = Resources.Load<TrackNodeLayerMgr>(lName);
			if (lPrefab == null)
			{
				Debug.LogError("[EndlessController] No track piece " + lName);
				m_Running = false;
				return;
			}
			TrackNodeLayerMgr lPiece = Instantiate(lPrefab);
			lPiece.transform.position = new Vector3(0f, 0f, m_NextPieceZ);
			PlaceholderPickupMgr.Instance.FillPlaceholders(lPiece.transform);
			m_ActivePieces.Add(lPiece);
			m_NextPieceZ += lPiece.m_Length;
		}
	}

	/// <summary>
	/// How far the runner is past the start of the oldest piece still laid.
	/// </summary>
	public float FindLengthFromHugoToStartOfActiveTracks()
	{
		return m_ActivePieces.Count == 0 ? 0f : HugoZ - m_ActivePieces[0].transform.position.z;
	}

	/// <summary>
	/// Hides the lane items from pOffset ahead of the runner over pLength (at most pMaxLength): with Partial also
	/// those that only reach into that stretch. They show again after ResetLaneItemsNextFixedUpdate.
	/// </summary>
	public void DestroyLaneItems(float pLength, float pMaxLength, float pOffset, TrackNodeLayerMgr.DestroyType pType, TrackLayer.RangeType pRange)
	{
		float lStart = HugoZ + pOffset;
		float lEnd = lStart + Mathf.Min(pLength, pMaxLength);
		foreach (TrackNodeLayerMgr lPiece in m_ActivePieces)
		{
			foreach (TrackLayer lLayer in lPiece.GetComponentsInChildren<TrackLayer>())
			{
				foreach (Transform lItem in lLayer.transform)
				{
					if (!lItem.gameObject.activeSelf)
					{
						continue;
					}
					float lMin, lMax;
					Extent(lItem, out lMin, out lMax);
					bool lTaken = pRange == TrackLayer.RangeType.Partial ? lMin <= lEnd && lMax >= lStart : lMin >= lStart && lMax <= lEnd;
					if (lTaken)
					{
						lItem.gameObject.SetActive(false);
						m_HiddenItems.Add(lItem.gameObject);
					}
				}
			}
		}
		Debug.Log("[EndlessController] " + pType + ": lane items hidden from " + lStart.ToString("f1") + " to " + lEnd.ToString("f1"));
	}

	/// <summary>
	/// Hides a lane item (a collected pickup) until the lane items are reset.
	/// </summary>
	public void HideLaneItem(GameObject pItem)
	{
		pItem.SetActive(false);
		m_HiddenItems.Add(pItem);
	}

	public void ResetLaneItemsNextFixedUpdate()
	{
		m_ResetLaneItems = true;
	}

	/// <summary>
	/// The stretch of z an item covers: its colliders' bounds, or its position when it has none.
	/// </summary>
	private static void Extent(Transform pItem, out float pMin, out float pMax)
	{
		pMin = pMax = pItem.position.z;
		bool lFirst = true;
		foreach (Collider lCollider in pItem.GetComponentsInChildren<Collider>())
		{
			Bounds lBounds = lCollider.bounds;
			pMin = lFirst ? lBounds.min.z : Mathf.Min(pMin, lBounds.min.z);
			pMax = lFirst ? lBounds.max.z : Mathf.Max(pMax, lBounds.max.z);
			lFirst = false;
		}
	}
}

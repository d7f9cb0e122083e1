using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The badges that tell the player where something waits: each registered path is an object (by name) on a screen
/// (a panel, by name), and refreshing a screen shows a badge, a "!" label, on each of its registered objects that has
/// none yet. A path stays registered for the session.
/// </summary>
public class BadgeManager : SingletonMonoBehaviour<BadgeManager>
{
	public enum EBadgeType
	{
		BasicBadge
	}

	/// <summary>
	/// A registered badge; AddPath on it registers the next one along the way to what waits, of the same type.
	/// </summary>
	public class BadgePath
	{
		public string m_Screen;
		public string m_Path;
		public EBadgeType m_Type;

		public BadgePath AddPath(string pScreen, string pPath)
		{
			return Instance.AddPath(pScreen, pPath, m_Type);
		}
	}

	private const string kBadgeName = "Badge";

	private readonly List<BadgePath> m_Paths = new List<BadgePath>();

	public BadgePath AddPath(string pScreen, string pPath, EBadgeType pType)
	{
		BadgePath lPath = m_Paths.Find(p => p.m_Screen == pScreen && p.m_Path == pPath);
		if (lPath == null)
		{
			lPath = new BadgePath { m_Screen = pScreen, m_Path = pPath, m_Type = pType };
			m_Paths.Add(lPath);
		}
		return lPath;
	}

	public void RefreshBadgesForScreen(UIPanel pScreen)
	{
		foreach (BadgePath lPath in m_Paths)
		{
			Transform lTarget = lPath.m_Screen == pScreen.name ? pScreen.transform.FindInChildren(lPath.m_Path) : null;
			if (lTarget == null || lTarget.Find(kBadgeName) != null)
			{
				continue;
			}
			GameObject lBadge = new GameObject(kBadgeName);
			lBadge.layer = lTarget.gameObject.layer;
			lBadge.transform.SetParent(lTarget, false);
			lBadge.AddComponent<UILabel>().text = "!";
		}
	}

	/// <summary>
	/// Badges the registered objects of every screen shown now.
	/// </summary>
	public void RefreshBadgeVisibility()
	{
		foreach (BadgePath lPath in m_Paths)
		{
			UIPanel lScreen = UI.Instance.GetPanel(lPath.m_Screen);
			if (lScreen != null && lScreen.gameObject.activeInHierarchy)
			{
				RefreshBadgesForScreen(lScreen);
			}
		}
	}
}

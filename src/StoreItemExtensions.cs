using System;
using SelnoRelClient.Store.Core;

/// <summary>
/// What the locker asks of a store item: who can wear it, whether the device can show it, and where its thumbnail is.
/// </summary>
public static class StoreItemExtensions
{
	public static bool CheckCharacter(this StoreItem pItem, string pCharacterName)
	{
		return pItem.Characters.Length == 0 || Array.IndexOf(pItem.Characters, pCharacterName) >= 0;
	}

	/// <summary>
	/// A camera filter shows only when the device reaches the level of one of its versions; other items always show.
	/// </summary>
	public static bool CheckPerformance(this StoreItem pItem)
	{
		System.Collections.Generic.List<CameraFilterManager.FilterType> lVersions = CameraFilterManager.Instance.AllFilters.FindAll(f => f.FilterName == pItem.Name);
		return lVersions.Count == 0 || lVersions.Exists(f => f.performance <= PerformanceDetector.Instance.performanceLevel);
	}

	public static string GetThumbnailPath(this StoreItem pItem, string pCharacterName)
	{
		return string.Format("Thumbnails/{0}/{1}", pCharacterName, pItem.Name);
	}

	public static string GetGenericThumbnailPath(this StoreItem pItem)
	{
		return string.Format("Thumbnails/{0}", pItem.Name);
	}
}

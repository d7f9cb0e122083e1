using UnityEngine;

public static class Transform_FindInChildren
{
	/// <summary>
	/// The first object of that name anywhere below the transform, depth first, shown or not.
	/// </summary>
	public static Transform FindInChildren(this Transform pTransform, string pName)
	{
		foreach (Transform lChild in pTransform)
		{
			if (lChild.name == pName)
			{
				return lChild;
			}
			Transform lFound = lChild.FindInChildren(pName);
			if (lFound != null)
			{
				return lFound;
			}
		}
		return null;
	}
}

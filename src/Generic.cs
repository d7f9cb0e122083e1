using UnityEngine;

/// <summary>
/// Small helpers for object trees.
/// </summary>
public static class Generic
{
	/// <summary>
	/// Puts the child under the parent with a reset local position, rotation and scale.
	/// </summary>
	public static void ObjectAttach(Transform pChild, Transform pParent)
	{
		pChild.parent = pParent;
		pChild.localPosition = Vector3.zero;
		pChild.localRotation = Quaternion.identity;
		pChild.localScale = Vector3.one;
	}

	/// <summary>
	/// Destroys every child. They leave the parent at once, so a grid laid out in the same frame skips them.
	/// </summary>
	public static void DestroyChildren(Transform pParent)
	{
		foreach (Transform lChild in pParent)
		{
			lChild.parent = null;
			Object.Destroy(lChild.gameObject);
		}
	}

	public static void DestroyChildren(this GameObject pParent)
	{
		DestroyChildren(pParent.transform);
	}

	/// <summary>
	/// Sets the layer of the object and of everything below it.
	/// </summary>
	public static void ForceLayer(GameObject pObject, int pLayer)
	{
		pObject.layer = pLayer;
		foreach (Transform lChild in pObject.transform)
		{
			ForceLayer(lChild.gameObject, pLayer);
		}
	}

	public static void ForceLayer(GameObject pObject, eGameLayer pLayer)
	{
		ForceLayer(pObject, (int)pLayer);
	}
}

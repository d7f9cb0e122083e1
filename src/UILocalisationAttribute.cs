using UnityEngine;

/// <summary>
/// Marks a string field as a localisation key, of the category given (none: any), for the inspector.
/// </summary>
public class UILocalisationAttribute : PropertyAttribute
{
	public readonly string category;

	public UILocalisationAttribute(string pCategory = null)
	{
		category = pCategory;
	}
}

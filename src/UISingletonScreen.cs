using UnityEngine;

/// <summary>
/// A screen with one instance, found below the UI whether its panel is shown or not.
/// </summary>
public class UISingletonScreen<T> : UIScreen where T : class
{
	private static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance as Object == null && UI.Instance != null)
			{
				m_Instance = UI.Instance.GetComponentInChildren<T>(true);
			}
			return m_Instance;
		}
	}
}

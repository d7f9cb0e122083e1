using UnityEngine;

/// <summary>
/// The highlight on a tab button. Its own object stays active so that it can be found; the highlight is a child.
/// </summary>
public class RazzleDazzle : MonoBehaviour
{
	public GameObject m_Highlight;

	public void SetActive(bool pActive)
	{
		m_Highlight.SetActive(pActive);
	}
}

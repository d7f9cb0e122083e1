using UnityEngine;

/// <summary>
/// A screen on a UI panel, with the UI's panel and widget lookups at hand.
/// </summary>
public class UIScreen : MonoBehaviour
{
	public UI UiInstance
	{
		get { return UI.Instance; }
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}

	public UIPanel DisplayPanel(string pName, bool pShow = true)
	{
		return UiInstance.DisplayPanel(pName, pShow);
	}

	public UIPanel GetPanel(string pName)
	{
		return UiInstance.GetPanel(pName);
	}

	public UILabel GetLabel(string pName)
	{
		return UiInstance.GetLabel(pName);
	}

	public UIButton GetButton(string pName)
	{
		return UiInstance.GetButton(pName);
	}

	public UISprite GetSprite(string pName)
	{
		return UiInstance.GetSprite(pName);
	}

	public UITexture GetTexture(string pName)
	{
		return UiInstance.GetTexture(pName);
	}
}

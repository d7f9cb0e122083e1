using System;

/// <summary>
/// The simple message popup: a title, a text, and an OK button that closes it and runs the callback.
/// </summary>
public class Message : SingletonUIPanel<Message>
{
	private Action m_Callback;

	public void DisplaySimpleMessage(string pTitle, string pText, Action pCallback = null)
	{
		m_Callback = pCallback;
		DisplayPanel(name, true);
		GetLabel("ManagedLabel MessageTitle").text = pTitle;
		GetLabel("ManagedLabel MessageText").text = pText;
	}

	private void OkayCallback()
	{
		Action lCallback = m_Callback;
		m_Callback = null;
		DisplayPanel(name, false);
		if (lCallback != null)
		{
			lCallback();
		}
	}
}

using UnityEngine;

/// <summary>
/// Puts a message popup on screen: the UI panel named after the message type, handed the message's data through
/// its ShowMessage(object) where it has one.
/// </summary>
public class MessageManager : SingletonMonoBehaviour<MessageManager>
{
	public void CreateMessage(string pType, object pPayload = null)
	{
		UIPanel lPanel = UI.Instance.DisplayPanel(pType, true);
		if (lPanel != null)
		{
			lPanel.gameObject.SendMessage("ShowMessage", pPayload, SendMessageOptions.DontRequireReceiver);
		}
	}
}

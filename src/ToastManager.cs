using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the queued toasts one at a time on the Toast panel, its text and progress labels filled from the
/// message (no progress for a target of 0), each for m_DisplayTime seconds; then hides the panel.
/// </summary>
public class ToastManager : SingletonMonoBehaviour<ToastManager>
{
	[Tooltip("Seconds each toast stays on screen")]
	public float m_DisplayTime = 3f;

	private readonly Queue<ToastMessageData> m_Queue = new Queue<ToastMessageData>();
	private float m_TimeLeft;

	public void QueueToast(ToastMessageData pMessage)
	{
		m_Queue.Enqueue(pMessage);
	}

	void Update()
	{
		if (m_TimeLeft > 0f)
		{
			m_TimeLeft -= Time.unscaledDeltaTime;
			if (m_TimeLeft > 0f)
			{
				return;
			}
			UI.Instance.DisplayPanel("Toast", false);
		}
		if (m_Queue.Count > 0)
		{
			ToastMessageData lMessage = m_Queue.Dequeue();
			UI.Instance.DisplayPanel("Toast", true);
			UI.Instance.GetLabel("ManagedLabel ToastText").text = lMessage.m_Text;
			UI.Instance.GetLabel("ManagedLabel ToastProgress").text = lMessage.m_Target > 0 ? lMessage.m_Current + "/" + lMessage.m_Target : "";
			m_TimeLeft = m_DisplayTime;
		}
	}
}

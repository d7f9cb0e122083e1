using System.Collections;
using UnityEngine;

/// <summary>
/// A trigger of the track (Trigger_EffectsManager) that blends the fog from what it is to m_Transition over
/// m_Time seconds.
/// </summary>
public class RenderTransition : MonoBehaviour
{
	public TransitionList m_Transition = new TransitionList();

	public float m_Time = 1f;

	public void TriggerTransition()
	{
		TransitionList lOld = new TransitionList();
		CameraController.Instance.SaveFog(lOld);
		StartCoroutine(Blend(lOld));
	}

	private IEnumerator Blend(TransitionList pOld)
	{
		for (float lTime = 0f; lTime < m_Time; lTime += Time.deltaTime)
		{
			CameraController.Instance.LerpFog(pOld, m_Transition, lTime / m_Time);
			yield return null;
		}
		CameraController.Instance.LerpFog(pOld, m_Transition, 1f);
	}
}

/*
 * Each call is recorded as a Pending entry in one static list shared by every script, and a
 * coroutine on the target waits and then invokes the method. CancelInvokeFF stops the entries
 * matching the target and method name, and CheckInvokeFF reports whether any are still waiting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Invoke with arguments: calls a method of the script by name after a delay in seconds or a number of frames.
/// It runs as a coroutine of the script, so it stops when the script's object is hidden.
/// </summary>
public static class MonoBehaviour_InvokeFF
{
	private class Pending
	{
		public MonoBehaviour m_Target;
		public string m_Method;
		public Coroutine m_Routine;
	}

	/// <summary>
	/// An entry leaves when it runs or is cancelled. Entries whose target is destroyed or hidden
	/// stay until CheckInvokeFF prunes them.
	/// </summary>
	private static readonly List<Pending> s_Pending = new List<Pending>();

	public static void InvokeFF(this MonoBehaviour pTarget, string pMethod, float pTime, params object[] pArgs)
	{
		Start(pTarget, pMethod, new WaitForSeconds(pTime), 0, pArgs);
	}

	public static void InvokeFrameFF(this MonoBehaviour pTarget, string pMethod, int pFrames, params object[] pArgs)
	{
		// With 0 frames there is no yield, so the method runs at once, inside StartCoroutine.
		Start(pTarget, pMethod, null, pFrames, pArgs);
	}

	public static void CancelInvokeFF(this MonoBehaviour pTarget, string pMethod)
	{
		foreach (Pending lPending in s_Pending.FindAll(p => p.m_Target == pTarget && p.m_Method == pMethod))
		{
			s_Pending.Remove(lPending);
			if (lPending.m_Routine != null)
			{
				pTarget.StopCoroutine(lPending.m_Routine);
			}
		}
	}

	public static bool CheckInvokeFF(this MonoBehaviour pTarget, string pMethod)
	{
		s_Pending.RemoveAll(p => p.m_Target == null || !p.m_Target.gameObject.activeInHierarchy);
		return s_Pending.Exists(p => p.m_Target == pTarget && p.m_Method == pMethod);
	}

	private static void Start(MonoBehaviour pTarget, string pMethod, WaitForSeconds pWait, int pFrames, object[] pArgs)
	{
		Pending lPending = new Pending() { m_Target = pTarget, m_Method = pMethod };
		s_Pending.Add(lPending);
		lPending.m_Routine = pTarget.StartCoroutine(Run(lPending, pWait, pFrames, pArgs));
	}

	private static IEnumerator Run(Pending pPending, WaitForSeconds pWait, int pFrames, object[] pArgs)
	{
		if (pWait != null)
		{
			yield return pWait;
		}
		for (int i = 0; i < pFrames; i++)
		{
			yield return null;
		}
		// Removed before the call, so the called method can schedule itself again.
		s_Pending.Remove(pPending);

		// Overloads are told apart only by parameter count, and the first match found is called.
		foreach (MethodInfo lMethod in pPending.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (lMethod.Name == pPending.m_Method && lMethod.GetParameters().Length == pArgs.Length)
			{
				lMethod.Invoke(pPending.m_Target, pArgs);
				yield break;
			}
		}
		Debug.LogError("[InvokeFF] " + pPending.m_Target.GetType().Name + " has no method " + pPending.m_Method);
	}
}

// Stand-in for NGUI's SpringPanel: springs a scroll view's panel to a local position over the next frames.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	/// <summary>Starts (or retargets) the spring on the object; each frame closes strength * deltaTime of the gap.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel lSpring = go.GetComponent<SpringPanel>();
		if (lSpring == null) lSpring = go.AddComponent<SpringPanel>();
		lSpring.target = pos;
		lSpring.strength = strength;
		lSpring.enabled = true;
		return lSpring;
	}

	/// <summary>Moves the scroll view, whose panel's clip offset takes the move off, so the clipped area stays in place.</summary>
	void Update()
	{
		Vector3 lNext = Vector3.Lerp(transform.localPosition, target, strength * Time.deltaTime);
		if ((lNext - target).sqrMagnitude < 0.01f)
		{
			lNext = target;
			enabled = false;
		}
		GetComponent<UIScrollView>().MoveRelative(lNext - transform.localPosition);
	}
}

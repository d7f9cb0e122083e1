using System;

/// <summary>
/// A kind of pickup as PickupManager lists it: the tag it is picked up by, what it is, and how many seconds it
/// lasts (0: it acts at once).
/// </summary>
[Serializable]
public class Pickup
{
	public string m_Tag;

	public ePickups m_Type;

	public float m_Duration;

	/// <summary>
	/// The effect that loops while it runs.
	/// </summary>
	public UnityEngine.ParticleSystem m_LoopingEffect;
}

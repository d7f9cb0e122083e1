using System;
using UnityEngine;

/// <summary>
/// A week's hunt prize: the setting it adds to (m_Id, also its localisation key), how much, and the model shown.
/// </summary>
[Serializable]
public class WeeklyHuntData
{
	public string m_Id;
	public GameObject m_rewardModel;
	public int m_rewardQuantity;
}

using UnityEngine;

/// <summary>
/// The chaser. While it follows the runner it is shown m_FollowDistance behind it; ScyllaEnd sends it away.
/// </summary>
public class Scylla : SingletonMonoBehaviour<Scylla>
{
	public Transform m_Scylla;

	public Transform m_ScyllaSub;

	public Animation m_Animation;

	public float m_FollowDistance = 3f;

	private bool m_BossFollowPlayer;

	public bool BossFollowPlayer
	{
		get { return m_BossFollowPlayer; }
		set
		{
			m_BossFollowPlayer = value;
			m_Scylla.gameObject.SetActive(value);
		}
	}

	public void ScyllaStartChase()
	{
		BossFollowPlayer = true;
		m_Animation.Play();
	}

	public void ScyllaEnd()
	{
		BossFollowPlayer = false;
		m_Animation.Stop();
	}

	void LateUpdate()
	{
		if (m_BossFollowPlayer)
		{
			Transform lRunner = HugoController.Instance.m_HugoTransformRoot;
			m_Scylla.position = lRunner.position - lRunner.forward * m_FollowDistance;
			m_Scylla.rotation = lRunner.rotation;
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sound played from a small pool of sources on its object, so that it can overlap itself.
/// </summary>
public class AudioPoolClip : MonoBehaviour
{
	public AudioClip m_Clip;

	[Range(0f, 1f)]
	public float m_Volume = 1f;

	public bool m_Loop;

	public int m_PoolSize = 2;

	private readonly List<AudioSource> m_Pool = new List<AudioSource>();

	private int m_Next;

	/// <summary>
	/// Plays on a free source of the pool (the longest used when none is free) and returns it.
	/// </summary>
	public AudioSource PlayClip()
	{
		return Play(m_Clip);
	}

	protected AudioSource Play(AudioClip pClip)
	{
		AudioSource lSource = m_Pool.Find(s => !s.isPlaying);
		if (lSource == null && m_Pool.Count < Mathf.Max(1, m_PoolSize))
		{
			lSource = gameObject.AddComponent<AudioSource>();
			m_Pool.Add(lSource);
		}
		if (lSource == null)
		{
			lSource = m_Pool[m_Next];
			m_Next = (m_Next + 1) % m_Pool.Count;
		}
		lSource.clip = pClip;
		lSource.volume = m_Volume;
		lSource.loop = m_Loop;
		lSource.Play();
		return lSource;
	}
}

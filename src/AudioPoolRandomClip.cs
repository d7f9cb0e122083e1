using UnityEngine;

/// <summary>
/// A pooled sound that plays one of its clips, chosen at random each time.
/// </summary>
public class AudioPoolRandomClip : AudioPoolClip
{
	public AudioClip[] m_Clips = new AudioClip[0];

	public new AudioSource PlayClip()
	{
		return m_Clips.Length == 0 ? base.PlayClip() : Play(m_Clips[Random.Range(0, m_Clips.Length)]);
	}
}

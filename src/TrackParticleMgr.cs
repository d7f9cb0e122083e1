using UnityEngine;

/// <summary>
/// The track's particle effects that play on the runner (splashes, sparks).
/// </summary>
public class TrackParticleMgr : SingletonMonoBehaviour<TrackParticleMgr>
{
	public ParticleSystem[] m_HugoParticles = new ParticleSystem[0];

	public void StopAllHugoParticles()
	{
		foreach (ParticleSystem lParticles in m_HugoParticles)
		{
			if (lParticles != null)
			{
				lParticles.Stop();
			}
		}
	}
}

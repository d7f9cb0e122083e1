/*
 * Places and drives a trail particle system according to game state. In Endless it follows the
 * skateboard's position and sets start speed to driving velocity plus m_Offset. In Intro it holds
 * world rotation at identity, and in MainMenu it copies the skateboard's pose and uses m_Offset
 * alone as speed. LateUpdate lets it follow the skateboard after that frame's movement.
 */
using UnityEngine;

public class TrailVelocity :MonoBehaviour 
{
	public bool						m_Parient;
	public bool						m_UpdateVelocity;
	public float					m_Offset;

	private ParticleSystem 			m_ParticleSystem;
	private Transform				m_Transform;


	private void Awake()
	{
		m_Transform			= GetComponent<Transform>();
		// Starts with world-aligned rotation; in Endless only the position is updated, so this
		// rotation holds.
		m_Transform.rotation		= Quaternion.identity;
		m_ParticleSystem	= GetComponent<ParticleSystem>();
	}

	private void LateUpdate()
	{
		switch(SingletonMonoBehaviour<GameController>.Instance.state)
		{
		case GameController.State.Endless:
			if(this.m_Parient)
			{
				this.m_Transform.position		= SingletonMonoBehaviour<HugoController>.Instance.SkateboardTransform.position;
			}

			if(this.m_UpdateVelocity)
			{
				this.m_ParticleSystem.startSpeed = SingletonMonoBehaviour<HugoController>.Instance.DrivingVelocity + this.m_Offset;
			}
			break;

		case GameController.State.Intro:
			this.m_Transform.rotation		= Quaternion.identity;
			break;

		case GameController.State.MainMenu:
			if(this.m_Parient)
			{
				// Only the MainMenu branch checks whether the skateboard transform exists before
				// copying its pose.
				if(SingletonMonoBehaviour<HugoController>.Instance.SkateboardTransform != null)
				{
					this.m_Transform.rotation		= SingletonMonoBehaviour<HugoController>.Instance.SkateboardTransform.rotation;
					this.m_Transform.position		= SingletonMonoBehaviour<HugoController>.Instance.SkateboardTransform.position;
				}
			}

			if(this.m_UpdateVelocity)
			{
				this.m_ParticleSystem.startSpeed = this.m_Offset;
			}
			break;
		}
	}
}

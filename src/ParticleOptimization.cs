/*
 * On enable, shows or hides this object to match the optimisation manager's global particle
 * toggle; with no manager, nothing changes.
 */
using UnityEngine;

public class ParticleOptimization : MonoBehaviour
{
	void OnEnable() {
		if( OptimisationManager.Instance && OptimisationManager.Instance.m_GlobalParticleToggle )
		{
 		   gameObject.SetActive( true );
		}
		
		if( OptimisationManager.Instance && !OptimisationManager.Instance.m_GlobalParticleToggle)
		{
 		   gameObject.SetActive( false );
		}
	}
}

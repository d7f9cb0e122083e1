/*
 * Adds a second set of fog values to the curved-world global controller and pushes them to global
 * shader properties at Start; call UpdateVars again after changing the fields so shaders see the
 * new values.
 */
using UnityEngine;

using VacuumShaders.CurvedWorld;

public class HugoCurvedWorldController : CurvedWorld_GlobalController 
{

	[HideInInspector]
	public Color _Fog_2_Color_GLOBAL;
	
	[HideInInspector]
	public float _Fog_2_Density_GLOBAL;
	
	[HideInInspector]
	public float _Fog_2_Start_GLOBAL;
	
	[HideInInspector]
	public float _Fog_2_End_GLOBAL;

	
	// Use this for initialization
	void Start () 
	{
		UpdateVars();
	}


	public void UpdateVars()
	{
		Shader.SetGlobalColor("HCW_FOG2_COLOR", _Fog_2_Color_GLOBAL);
		Shader.SetGlobalFloat("HCW_FOG2_DENSITY", _Fog_2_Density_GLOBAL);
		Shader.SetGlobalFloat("HCW_FOG2_START", _Fog_2_Start_GLOBAL);
		Shader.SetGlobalFloat("HCW_FOG2_END", _Fog_2_End_GLOBAL);
	}
}

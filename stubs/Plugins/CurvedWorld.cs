// Stand-in for the Curved World shader plugin's global controller (VacuumShaders): each frame it hands its bend
// and fog settings to the shader globals of the same names. No shader reads them here.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
	public class CurvedWorld_GlobalController : MonoBehaviour
	{
		public bool bIsDisabled;
		public float _V_CW_X_Bend_Size_GLOBAL;
		public float _V_CW_Y_Bend_Size_GLOBAL;

		public bool enableFog;
		public Color _V_CW_Fog_Color_GLOBAL;
		public float _V_CW_Fog_Density_GLOBAL;
		public float _V_CW_Fog_Start_GLOBAL;
		public float _V_CW_Fog_End_GLOBAL;

		void Update()
		{
			// A disabled controller leaves the world flat.
			Shader.SetGlobalFloat("_V_CW_X_Bend_Size_GLOBAL", bIsDisabled ? 0f : _V_CW_X_Bend_Size_GLOBAL);
			Shader.SetGlobalFloat("_V_CW_Y_Bend_Size_GLOBAL", bIsDisabled ? 0f : _V_CW_Y_Bend_Size_GLOBAL);

			if (enableFog) Shader.EnableKeyword("V_CW_GLOBAL_FOG_ON");
			else Shader.DisableKeyword("V_CW_GLOBAL_FOG_ON");
			Shader.SetGlobalColor("_V_CW_Fog_Color_GLOBAL", _V_CW_Fog_Color_GLOBAL);
			Shader.SetGlobalFloat("_V_CW_Fog_Density_GLOBAL", _V_CW_Fog_Density_GLOBAL);
			Shader.SetGlobalFloat("_V_CW_Fog_Start_GLOBAL", _V_CW_Fog_Start_GLOBAL);
			Shader.SetGlobalFloat("_V_CW_Fog_End_GLOBAL", _V_CW_Fog_End_GLOBAL);
		}
	}
}

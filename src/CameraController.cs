/*
 * Builds a registry of the camera behaviours found among its children and drives the main camera
 * from the active one. Each behaviour is keyed by the part of its object name after the first
 * underscore. BeginUse switches behaviours and may start a timed cross-fade. Every LateUpdate
 * updates the current behaviour, and the outgoing one during a fade. It blends their transforms
 * and field of view by m_TransitionWeight and hands complementary weights to the curved-world
 * controller. LerpFog and SaveFog move fog settings between TransitionList objects and that
 * controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraController : SingletonMonoBehaviour<CameraController> 
{
    public Transform focusTransform;
    public string defaultBehaviour;
    public Camera mainCamera;
    public Transform mainCameraTransform;
    public MeshRenderer mainCameraSkyQuad;

    /// <summary>
    /// This is the behaviour being faded out. LateUpdate reads it only while InTransition is true.
    /// </summary>
    private CameraBehaviour m_LastBehaviour = null;
    [SerializeField]
    private CameraBehaviour m_CurrentBehaviour = null;
    private Dictionary<string, CameraBehaviour> m_CameraBehaviours = null;

    private float m_AspectScale = 0f;
    /// <summary>
    /// Rises from 0 to 1 over m_TransitionTime seconds. At 1, only the current behaviour drives the
    /// camera.
    /// </summary>
    private float m_TransitionWeight = 1f;
	private float m_TransitionTime = 1f;

    public bool InTransition { get; private set; }
    public float AspectScale { get { return m_AspectScale; } }
    public CameraBehaviour CurrentBehaviour { get { return m_CurrentBehaviour; } }
    public HugoCurvedWorldController CurvedWorldController { get; private set; }
    public bool CurveWorld { get { return CurvedWorldController.bIsDisabled; } 
        set { CurvedWorldController.bIsDisabled = value; }
    }

    void Start()
    {
        mainCameraSkyQuad.gameObject.SetActive( true );

        var lBehaviours = GetComponentsInChildren<CameraBehaviour>();
        m_CameraBehaviours = new Dictionary<string, CameraBehaviour>();

        CurvedWorldController = GetComponent<HugoCurvedWorldController>();
        foreach (var behaviour in lBehaviours)
        {
            // A behaviour name must contain an underscore; for example, "Camera_Track" gives the
            // key "Track". A name without one throws IndexOutOfRangeException, and two behaviours
            // with the same key make Add throw ArgumentException.
            m_CameraBehaviours.Add(behaviour.name.Split('_')[1], behaviour);
            // controller is assigned before Reset because the Reset overrides check it.
            behaviour.controller = this;
            behaviour.Reset();
        }
        // This runs after the registry is filled. No behaviour is current yet, so the default
        // starts as a cut.
        BeginUse(defaultBehaviour, false);
        m_AspectScale = 1.5f;
    }

    public void BeginUse(string name, bool transition = true)
    {
		BeginUse (GetBehaviour (name), transition);
    }

	/// <summary>
	/// The explicit time replaces the transitionTime that the overload below sets. It is assigned
	/// even when the name is unknown or already current.
	/// </summary>
	public void BeginUse(string name, float lTransition)
	{
		BeginUse (GetBehaviour (name), true);
		m_TransitionTime = lTransition;
    }

	public void BeginUse(CameraBehaviour lBehaviour, bool lTransition = true)
	{
        // A null behaviour or the already-active one is ignored.
        if (lBehaviour != null && lBehaviour != m_CurrentBehaviour) {
            // A fade still in progress is abandoned: its outgoing behaviour is ended at once, and
            // the current one becomes the new outgoing behaviour.
            if ( InTransition && m_LastBehaviour != null ) {
		        m_LastBehaviour.EndUse();
	        }

	        lBehaviour.BeginUse();
	        // Runs one update now so the new behaviour has a pose before the first blended frame.
	        lBehaviour.InternalUpdate();

	        m_LastBehaviour = m_CurrentBehaviour;
	        m_CurrentBehaviour = lBehaviour;
	        InTransition = lTransition && m_LastBehaviour != null;
	        m_TransitionTime = m_CurrentBehaviour.transitionTime;
	        m_TransitionWeight = 0f;

	        // cut if transition to first behaviour
	        if (!lTransition || m_LastBehaviour == null || m_CurrentBehaviour.transitionTime <= 0f) {
		        // If transitionTime is 0 but a previous behaviour exists, InTransition stays true.
		        // The next LateUpdate then adds deltaTime/0, which is infinity. That passes 1, so
		        // the old behaviour ends on that frame.
		        m_TransitionWeight = 1f;
	        }
        }
	}

	private void EndUse(CameraBehaviour behaviour)
	{
		behaviour.EndUse();
	}

    void LateUpdate()
	{
		if (m_CurrentBehaviour != null)
		{
            // Both bend sizes return to 0 every frame before the UpdateCurvedWorld calls below.
            CurvedWorldController._V_CW_X_Bend_Size_GLOBAL = 0f;
            CurvedWorldController._V_CW_Y_Bend_Size_GLOBAL = 0f;

			// Order for each behaviour: InternalUpdate, then InterpolateUpdateResults, then
			// UpdateCurvedWorld. The weights given to the two behaviours always sum to 1.
			m_CurrentBehaviour.InternalUpdate ();
			m_CurrentBehaviour.InterpolateUpdateResults ();

            m_CurrentBehaviour.UpdateCurvedWorld( CurvedWorldController, m_TransitionWeight );
			if (InTransition)
			{
				m_LastBehaviour.InternalUpdate ();
				m_LastBehaviour.InterpolateUpdateResults ();
                m_LastBehaviour.UpdateCurvedWorld( CurvedWorldController, 1f - m_TransitionWeight );

				// For example, a 0.5 s transition at 60 fps adds about 0.033 per frame, so it
				// finishes after roughly 30 frames.
				m_TransitionWeight += Time.deltaTime / m_TransitionTime;
				if (m_TransitionWeight >= 1f)
				{
					InTransition = false;
					m_TransitionWeight = 1f;
					// The outgoing behaviour is ended, but the blend lines below still read it at
					// weight 1, so this frame shows exactly the current behaviour's pose.
					EndUse(m_LastBehaviour);
				}

				mainCameraTransform.localPosition = Vector3.Lerp (m_LastBehaviour.m_Transform.localPosition, m_CurrentBehaviour.m_Transform.localPosition, m_TransitionWeight);
				mainCameraTransform.localRotation = Quaternion.Lerp (m_LastBehaviour.m_Transform.localRotation, m_CurrentBehaviour.m_Transform.localRotation, m_TransitionWeight);
                // Linear blend with the same weight. For example, 60 and 90 at weight 0.5 gives
                // 75.
                mainCamera.fieldOfView = m_LastBehaviour.fieldOfView * (1f-m_TransitionWeight) + m_CurrentBehaviour.fieldOfView * m_TransitionWeight;
			}
			else
			{
				mainCameraTransform.localPosition = m_CurrentBehaviour.m_Transform.localPosition;
				mainCameraTransform.localRotation = m_CurrentBehaviour.m_Transform.localRotation;
                mainCamera.fieldOfView = m_CurrentBehaviour.fieldOfView;
			}
		}
	}

    /// <summary>
    /// Returns null for an unknown name, or before Start has built the registry. BeginUse treats
    /// null as a no-op.
    /// </summary>
    private CameraBehaviour GetBehaviour(string name)
    {
        if (m_CameraBehaviours != null && m_CameraBehaviours.ContainsKey(name))
        {
            return m_CameraBehaviours[name];
        }
        return null;
    }

    /// <summary>
    /// fogActive comes from the target alone, without blending. Both fog layers' color, density,
    /// start and end are lerped by lCurveDelta, then UpdateVars is called once after every value is
    /// written.
    /// </summary>
    internal void LerpFog(TransitionList lOldSettings, TransitionList lNextTransition, float lCurveDelta)
    {
        CurvedWorldController.enableFog = lNextTransition.fogActive;

        CurvedWorldController._V_CW_Fog_Color_GLOBAL = Color.Lerp(
            lOldSettings.fogColor, lNextTransition.fogColor, lCurveDelta);

        CurvedWorldController._V_CW_Fog_Density_GLOBAL = Mathf.Lerp(
            lOldSettings.fogDensity, lNextTransition.fogDensity, lCurveDelta);

        CurvedWorldController._V_CW_Fog_Start_GLOBAL = Mathf.Lerp(
            lOldSettings.fogStart, lNextTransition.fogStart, lCurveDelta);

        CurvedWorldController._V_CW_Fog_End_GLOBAL = Mathf.Lerp(
            lOldSettings.fogEnd, lNextTransition.fogEnd, lCurveDelta);


        CurvedWorldController._Fog_2_Color_GLOBAL = Color.Lerp(
            lOldSettings.fog2Color, lNextTransition.fog2Color, lCurveDelta);

        CurvedWorldController._Fog_2_Density_GLOBAL = Mathf.Lerp(
            lOldSettings.fog2Density, lNextTransition.fog2Density, lCurveDelta);

        CurvedWorldController._Fog_2_Start_GLOBAL = Mathf.Lerp(
            lOldSettings.fog2Start, lNextTransition.fog2Start, lCurveDelta);

        CurvedWorldController._Fog_2_End_GLOBAL = Mathf.Lerp(
            lOldSettings.fog2End, lNextTransition.fog2End, lCurveDelta);

        CurvedWorldController.UpdateVars();
    }

    /// <summary>
    /// Copies the same fields that LerpFog reads, so lTarget can later serve as lOldSettings for a
    /// blend.
    /// </summary>
    public void SaveFog(TransitionList lTarget)
    {
        lTarget.fogActive = CurvedWorldController.enableFog;
        lTarget.fogColor = CurvedWorldController._V_CW_Fog_Color_GLOBAL;
        lTarget.fogDensity = CurvedWorldController._V_CW_Fog_Density_GLOBAL;

        lTarget.fogStart = CurvedWorldController._V_CW_Fog_Start_GLOBAL;
        lTarget.fogEnd = CurvedWorldController._V_CW_Fog_End_GLOBAL;


        lTarget.fog2Color = CurvedWorldController._Fog_2_Color_GLOBAL;
        lTarget.fog2Density = CurvedWorldController._Fog_2_Density_GLOBAL;

        lTarget.fog2Start = CurvedWorldController._Fog_2_Start_GLOBAL;
        lTarget.fog2End = CurvedWorldController._Fog_2_End_GLOBAL;
    }

    /// <summary>
    /// Neither behaviour gets EndUse. LateUpdate does nothing until BeginUse runs again, and that
    /// call cuts because no previous behaviour exists.
    /// </summary>
    public void ClearCameraBehaviour()
    {
        m_CurrentBehaviour = null;
        m_LastBehaviour = null;
    }
}

/*
 * Builds the end-of-run magazine cover. OnEnable captures the game view, sets up the sub cutscene
 * camera and starts a cutscene chosen by UI.Instance.MagazineState, then calls DelayStart a frame
 * later. DelayStart places the characters and schedules CutsceneChange for death states or
 * CutsceneEnd for Score and TopRun. RenderMagazine draws the cover UI over the captured image and
 * sends the sub cutscene camera to a fresh render texture shown on the magazine mesh. OnDisable
 * resets positions, the camera target and the textures.
 */
using UnityEngine;

public class Magazine : UIScreen
{
    public Material m_CoverMaterial;
	public Material m_BackgroundMaterial;
	public Material m_RenderMaterial;
    
    public Camera m_UICamera;

    public GameObject m_MagazineMesh;
    public Transform m_Polaroid;
    
    public Animation m_DeathStarsGO;
    public GameObject m_DeathSmokeGO;
    
    /// <summary>
    /// Side length in pixels of the square captures and render texture. OnEnable sets it to 1024
    /// for HIGH, 256 for LOW and 512 otherwise.
    /// </summary>
    private int m_MaxRenderSize = 512;
    
    /// <summary>
    /// Holds the game-view capture first and is then replaced by the captured cover UI;
    /// m_CoverRender holds the cutscene camera capture.
    /// </summary>
    private Texture2D m_Cover;
    private Texture2D m_CoverRender;
    /// <summary>
    /// Counts animation steps from 1; UpdateAnimations stops advancing after step 3.
    /// </summary>
    private int m_CaptureCount;
    
    private Transform m_RenderRootTransform;
    private Animation m_RenderCameraAnimation;
    private RenderTexture m_RenderTexture;

    private string m_AnimationName = string.Empty;

    private ITrackObjectTrackView m_CutsceneObject;

    public override void OnEnable()
    {
        base.OnEnable();
        
        // Restores normal time so time-scaled animation can play if the game had slowed or stopped
        // it.
        Time.timeScale = 1;
        
        switch (PerformanceDetector.Instance.performanceLevel)
        {
            case PerformanceDetector.PerformanceLevel.HIGH:
				m_MaxRenderSize = 1024;
                break;
            case PerformanceDetector.PerformanceLevel.MEDIUM:
                m_MaxRenderSize = 512;
                break;
            case PerformanceDetector.PerformanceLevel.LOW:
                m_MaxRenderSize = 256;
                break;
            case PerformanceDetector.PerformanceLevel.UNKNOWN:
                m_MaxRenderSize = 512;
                break;
        }
		
		HugoController.Instance.m_FloorTransform.gameObject.SetActive (false);

        // Runs before the cutscene starts, so the cover background is the last game view with the
        // floor already hidden.
        CaptureEndGame();
		
        CutsceneManager.Instance.SubCutsceneCameraGameObject = true;
        
        m_RenderRootTransform = CutsceneManager.Instance.m_SubCutsceneCameraGameObject.transform;
        m_RenderCameraAnimation = m_RenderRootTransform.GetComponentInChildren<Animation>();

        switch (UI.Instance.MagazineState)
        {
            case UI.eMagazineState.Score:
                ScoreSequence();
                break;
            case UI.eMagazineState.Death_Generic:
            case UI.eMagazineState.Death_Trample:
            case UI.eMagazineState.Death_Obsticle:
                DeathCutSequence(UI.Instance.MagazineState);
                break;
            case UI.eMagazineState.TopRun:
                TopRunSequence();
                break;
        }
        
        // Clearing only depth at depth 10 draws the cutscene over lower-depth cameras while
        // keeping their image.
        CutsceneManager.Instance.CutsceneCamera.clearFlags = CameraClearFlags.Depth;
        CutsceneManager.Instance.CutsceneCamera.depth = 10;

		CameraController.Instance.CurveWorld = true;
        
        // Deferred a frame so the cutscene has started before characters are placed.
        this.InvokeFrameFF("DelayStart", 1);
    }
    
    public void OnDisable()
    {
		CameraController.Instance.CurveWorld = false;

        m_UICamera.targetTexture = null;
        
        CutsceneManager.Instance.StopCutscene();
        Scylla.Instance.m_Scylla.position = Vector3.zero;
        Scylla.Instance.m_Scylla.rotation = Quaternion.identity;
        
        m_DeathSmokeGO.SetActive(false);
        
        HugoController.Instance.m_HugoTransform.position = Vector3.zero;
        HugoController.Instance.m_HugoTransform.rotation = Quaternion.identity;

		m_CoverMaterial.mainTexture = null;
		
		if (m_CoverRender != null)
		{
			Destroy(m_CoverRender);
			m_CoverRender = null;
		}

		if (m_Cover != null)
		{
			Destroy(m_Cover);
			m_Cover = null;
		}
		
		// Only releases the texture's GPU memory; the object stays referenced until the next
		// render destroys and replaces it.
		if (m_RenderTexture != null)
		{
			m_RenderTexture.Release();
		}

        if (m_CutsceneObject != null)
        {
            Destroy(m_CutsceneObject.gameObject);
            m_CutsceneObject = null;
        }
    }
    
    #region Cutscene State
    /// <summary>
    /// Sets the animation base name for the death type. Obstacle and trample deaths try to spawn
    /// the object hit by Hugo's damage collider at the render root, and force it onto the cutscene
    /// layer so that camera draws it.
    /// </summary>
    private void DeathCutSequence(UI.eMagazineState lMagazineState)
    {
        switch (UI.Instance.MagazineState)
        {
            case UI.eMagazineState.Death_Generic:
                m_AnimationName = "Caught_Sequence";
            break;
            case UI.eMagazineState.Death_Obsticle:
                m_AnimationName = "Flat_Sequence";

                eCollisionCutsceneType lObstacleCutsceneType;
                m_CutsceneObject = TrackSystemHelper.TryCreateCutsceneObject(HugoController.Instance.DamageCollider, m_RenderRootTransform.position, m_RenderRootTransform.rotation, out lObstacleCutsceneType);

                if (m_CutsceneObject != null)
                    Generic.ForceLayer(m_CutsceneObject.gameObject, eGameLayer.Cutscenes);
            break;
            case UI.eMagazineState.Death_Trample:
                m_AnimationName = "Tram_Sequence";

                eCollisionCutsceneType lTrampleCutsceneType;
                m_CutsceneObject = TrackSystemHelper.TryCreateCutsceneObject(HugoController.Instance.DamageCollider, m_RenderRootTransform.position, m_RenderRootTransform.rotation, out lTrampleCutsceneType);

                if (m_CutsceneObject != null)
                    Generic.ForceLayer(m_CutsceneObject.gameObject, eGameLayer.Cutscenes);
            break;
        }

        CutsceneManager.Instance.PlayCutscene("MagazineDeath");
    }
    
    private void ScoreSequence()
    {
        m_AnimationName = "Score";
        CutsceneManager.Instance.PlayCutscene("MagazineScore");
    }
    
    private void TopRunSequence()
    {
        m_AnimationName = "Score";
        CutsceneManager.Instance.PlayCutscene("MagazineTopRun");
    }
    #endregion
    
    #region Coroutines
    /// <summary>
    /// Sets m_CaptureCount to 1 before UpdateAnimations so the first step plays suffix 1. TopRun
    /// leaves Hugo where he is.
    /// </summary>
    public void DelayStart()
    {
        if (UI.Instance.MagazineState != UI.eMagazineState.TopRun)
		{
			HugoController.Instance.AnimationPrefix = HugoController.eAnimationPrefix.Magazine;
			
			HugoController.Instance.m_HugoTransformRoot.position = Vector3.zero;
			HugoController.Instance.m_HugoTransformRoot.rotation = Quaternion.identity;
			
            HugoController.Instance.m_HugoTransform.position = m_RenderRootTransform.position;
            HugoController.Instance.m_HugoTransform.rotation = Quaternion.identity;
		}
        
        m_CaptureCount = 1;
        switch (UI.Instance.MagazineState)
        {
            case UI.eMagazineState.Death_Generic:
            case UI.eMagazineState.Death_Trample:
            case UI.eMagazineState.Death_Obsticle:
                Scylla.Instance.m_ScyllaSub.gameObject.SetActive(true);
                Scylla.Instance.m_Scylla.position = m_RenderRootTransform.position;
                Scylla.Instance.m_Scylla.rotation = Quaternion.identity;

                this.InvokeFrameFF("CutsceneChange", 1);
                // The SaveMe panel is shown and told to reset its time, except for TopRun.
                UI.Instance.DisplayPanel("SaveMe", true).BroadcastMessage("ResetTime");
            break;
            case UI.eMagazineState.Score:
                Scylla.Instance.m_ScyllaSub.gameObject.SetActive(false);
                this.InvokeFrameFF("CutsceneEnd", 1);
                UI.Instance.DisplayPanel("SaveMe", true).BroadcastMessage("ResetTime");
            break;
            case UI.eMagazineState.TopRun:
                Scylla.Instance.m_ScyllaSub.gameObject.SetActive(false);
                this.InvokeFrameFF("CutsceneEnd", 1);
            break;
        }

        UpdateAnimations();
    }

    public void CaptureEndGame()
    {
        Camera cam = CameraController.Instance.mainCamera;
        int originalMask = cam.cullingMask;
        // Hides three layers only for this capture; the original mask is restored right after.
        cam.cullingMask &= ~((1 << 20) | (1 << 25) | (1 << 27));

        UI.Instance.GetBlurredBackground();
        m_Cover = ScreenCapture.Instance.CaptureScreenshot(cam, m_MaxRenderSize, m_Cover, false);
        cam.cullingMask = originalMask;
    }

    public void CutsceneEnd()
    {
        RenderMagazine();
    }

    public void CutsceneChange()
    {
        m_CoverRender = ScreenCapture.Instance.CaptureScreenshot(CutsceneManager.Instance.SubCutsceneCamera, m_MaxRenderSize, m_CoverRender, false);
        m_CoverMaterial.mainTexture = m_CoverRender;
        // The integer overload of Random.Range excludes the upper bound, so the tilt is -20 to 19
        // whole degrees.
        m_Polaroid.localRotation = Quaternion.Euler(0, 0, Random.Range(-20, 20));
        UpdateAnimations();
    }

    /// <summary>
    /// Death states append the step number to every clip name, such as "Flat_Sequence1" with camera
    /// clip "Camera_Magazine_Flat_Sequence1". Score uses "Camera_Magazine_Score_" plus the
    /// character name. Calls after the third step do nothing.
    /// </summary>
    public void UpdateAnimations()
    {
        if (m_CaptureCount <= 3)
        {
            HugoController.Instance.m_HugoAnimationManager.Stop();
            switch (UI.Instance.MagazineState)
            {
                case UI.eMagazineState.Death_Generic:
                case UI.eMagazineState.Death_Trample:
                case UI.eMagazineState.Death_Obsticle:
                    HugoController.Instance.PlayAnimationInstant(m_AnimationName + m_CaptureCount);
                    Scylla.Instance.m_Animation.Play(m_AnimationName + m_CaptureCount);
                    m_RenderCameraAnimation.Play("Camera_Magazine_" + m_AnimationName + m_CaptureCount);
                    break;
                case UI.eMagazineState.Score:
                    HugoController.Instance.PlayAnimationInstant(m_AnimationName);
                    m_RenderCameraAnimation.Play("Camera_Magazine_" + m_AnimationName + "_" + CharacterManager.Instance.CharacterName);
                    break;
                case UI.eMagazineState.TopRun:
                    CutsceneManager.Instance.SubCutsceneCameraGameObject = true;
                    m_RenderCameraAnimation.Play("Camera_Magazine_TopRun");
                    break;
            }
            
            m_CaptureCount++;
        }
    }
    #endregion
    
    #region Rendering
    /// <summary>
    /// Pauses the cutscene and puts the game capture on the background material so the UI capture
    /// includes it. SaveMe is hidden for the capture so it stays out of the cover.
    /// </summary>
    private void RenderMagazine()
    {
        CutsceneManager.Instance.PauseCutscene();
        
        m_BackgroundMaterial.mainTexture = m_Cover;

        UI.Instance.DisplayPanel("SaveMe", false);
        
        switch (UI.Instance.MagazineState)
        {
            case UI.eMagazineState.Score:

                GetLabel("ManagedLabel MagazineNewScore").text = UiInstance.m_Score.ToString();
                m_Cover = ScreenCapture.Instance.CaptureScreenshotUI(m_UICamera, GetPanel("MagazineHeighScore"), m_MaxRenderSize, m_Cover);
                UI.Instance.DisplayPanel("SaveMe", true);
                break;
            case UI.eMagazineState.Death_Generic:
            case UI.eMagazineState.Death_Trample:
            case UI.eMagazineState.Death_Obsticle:
                // Random.Range(0, 4) yields 0 to 3, formatted as two digits, so a key ends in
                // "HeadlineDeath00" to "HeadlineDeath03".
                GetLabel("ManagedLabel Headline").text = LocalisationManager.Instance.GetLocalisation(CharacterManager.Instance.CharacterName + "HeadlineDeath" + Random.Range(0, 4).ToString("d2"));
                m_Cover = ScreenCapture.Instance.CaptureScreenshotUI(m_UICamera, GetPanel("MagazineDeath"), m_MaxRenderSize, m_Cover);
                m_DeathSmokeGO.SetActive(true);
                m_DeathStarsGO.gameObject.SetActive(true);
                // Plays the third-step stars clip, such as "Stars_Magazine_Caught_Sequence3".
                m_DeathStarsGO.Play(string.Format("Stars_Magazine_{0}3", m_AnimationName));
                UI.Instance.DisplayPanel("SaveMe", true);
                break;
            case UI.eMagazineState.TopRun:
                m_Cover = ScreenCapture.Instance.CaptureScreenshotUI(m_UICamera, GetPanel("MagazineTopRun"), m_MaxRenderSize, m_Cover);
                // TopRun shows its overlay instead of bringing SaveMe back.
                DisplayPanel("MagazineTopRunOverlay", true);
                break;
        }

		m_BackgroundMaterial.mainTexture = null;
		// The finished cover replaces the cutscene capture, which is destroyed below.
		m_CoverMaterial.mainTexture = m_Cover;

		if (m_CoverRender != null)
		{
			Destroy(m_CoverRender);
		}

        // A new texture is made on every render with a 16-bit depth buffer, in place of the last
        // one; OnDisable releases it.
        if (m_RenderTexture != null)
        {
            Destroy(m_RenderTexture);
        }
        m_RenderTexture = new RenderTexture(m_MaxRenderSize, m_MaxRenderSize, 16);
        m_RenderTexture.Create();
        
        m_MagazineMesh.SetActive(true);
        CutsceneManager.Instance.m_SubCutsceneCamera.targetTexture = m_RenderTexture;
        m_RenderMaterial.mainTexture = m_RenderTexture;
        CutsceneManager.Instance.SubCutsceneCamera.gameObject.SetActive(true);
        // The cutscene continues into the render texture that the magazine mesh displays.
        CutsceneManager.Instance.ResumeCutscene();
    }
    #endregion
}

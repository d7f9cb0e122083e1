using UnityEngine;

/// <summary>
/// Widens the camera's field of view only during culling so objects just off screen are still
/// drawn, then restores it for rendering.
/// </summary>
class CameraCullController : SingletonMonoBehaviour<CameraCullController> {

	[SerializeField]
	private bool m_EnableOverdraw;
	public bool EnableOverdraw {
		set {
			m_EnableOverdraw = value;
		}
	}

    // Setup a camera for culling
    // (only to be used on cameras with a VERY different field of view than the default camera)
	private Camera m_MainCamera;

	// Use this for initialization
	public void Start () {
		m_MainCamera = GetComponent<Camera>();
	}

	private float _fovCache;// store outputcamera fov
	//ExtraCamera has a bigger fov
	public float preCullFOV = 179f;
    //Called before precull, whenever the camera would precull stuff
	public void OnPreCull() {
		if(m_EnableOverdraw) {
        	_fovCache = m_MainCamera.fieldOfView; // store output camera fov
        	// 179 is just under the 180 degree limit of a perspective camera.
        	m_MainCamera.fieldOfView = preCullFOV; // use drawcall camera fov
		}
    }

    // Called whenever a renderer would render, AFTER the culling. Resets camera fov
    public void OnWillRenderObject() {
    	if(m_EnableOverdraw) {
        	// The matrices are reset so they are rebuilt from the restored field of view.
        	m_MainCamera.fieldOfView = _fovCache; // restore output camera fov
        	m_MainCamera.ResetWorldToCameraMatrix();
        	m_MainCamera.ResetProjectionMatrix();
    	}
    }
}

/// <summary>
/// Placed on a child renderer so its render callback restores the parent camera's field of view
/// after culling.
/// </summary>
public class CameraCullHackScript: MonoBehaviour {
    private CameraCullController parentController;
    void Awake() {
        parentController = gameObject.GetComponentInParent<CameraCullController>();
    }

    public void OnWillRenderObject() {
        parentController.OnWillRenderObject();
    }
}

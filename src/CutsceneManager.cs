using UnityEngine;
using WellFired;

/// <summary>
/// The cutscenes of the menus and the end of a run, with their two cameras: the cutscene camera and the sub
/// camera that renders the magazine cover. A cutscene is the uSequencer sequence of the child named for it (a view
/// in Resources/Cutscenes); a name with none plays nothing. Stopping it turns its cameras off.
/// </summary>
public class CutsceneManager : SingletonMonoBehaviour<CutsceneManager>
{
	public GameObject m_CutsceneCameraGameObject;

	public GameObject m_SubCutsceneCameraGameObject;

	public Camera m_SubCutsceneCamera;

	/// <summary>
	/// The point the cutscene camera looks at, moved in its plane by CameraCenterFocalPosition.
	/// </summary>
	public Transform m_CameraCenter;

	private USSequencer m_Sequence;

	public bool CutsceneCameraGameObject
	{
		set { m_CutsceneCameraGameObject.SetActive(value); }
	}

	public bool SubCutsceneCameraGameObject
	{
		set { m_SubCutsceneCameraGameObject.SetActive(value); }
	}

	public Camera CutsceneCamera
	{
		get { return m_CutsceneCameraGameObject.GetComponent<Camera>(); }
	}

	public Camera SubCutsceneCamera
	{
		get { return m_SubCutsceneCamera; }
	}

	public Vector2 CameraCenterFocalPosition
	{
		set { m_CameraCenter.localPosition = new Vector3(value.x, value.y, m_CameraCenter.localPosition.z); }
	}

	public void PlayCutscene(string pName)
	{
		Debug.Log("[Cutscene] " + pName);
		Transform lCutscene = transform.Find(pName);
		m_Sequence = lCutscene == null ? null : lCutscene.GetComponent<USSequencer>();
		if (m_Sequence != null) m_Sequence.Play();
	}

	public void PauseCutscene()
	{
		if (m_Sequence != null) m_Sequence.Pause();
	}

	public void ResumeCutscene()
	{
		if (m_Sequence != null) m_Sequence.Play();
	}

	public void StopCutscene()
	{
		if (m_Sequence != null) m_Sequence.Stop();
		m_Sequence = null;
		m_CutsceneCameraGameObject.SetActive(false);
		m_SubCutsceneCameraGameObject.SetActive(false);
	}
}

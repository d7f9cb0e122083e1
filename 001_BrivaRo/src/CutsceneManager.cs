using UnityEngine;

/// <summary>
/// The cutscenes of the menus and the end of a run, with their two cameras: the cutscene camera and the sub
/// camera that renders the magazine cover. There is no sequencer behind it, so a cutscene is only named, paused and
/// stopped; stopping it turns its cameras off.
/// </summary>
public class CutsceneManager : SingletonMonoBehaviour<CutsceneManager>
{
	public GameObject m_CutsceneCameraGameObject;

	public GameObject m_SubCutsceneCameraGameObject;

	public Camera m_SubCutsceneCamera;

	/// <summary>
	/// The point the cutscene camera looks at, moved in its plane by CameraCenterFlocalPosition.
	/// </summary>
	public Transform m_CameraCenter;

	public string PlayingCutscene { get; private set; }

	public bool Paused { get; private set; }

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

	public Vector2 CameraCenterFlocalPosition
	{
		set { m_CameraCenter.localPosition = new Vector3(value.x, value.y, m_CameraCenter.localPosition.z); }
	}

	public void PlayCutscene(string pName)
	{
		PlayingCutscene = pName;
		Paused = false;
		Debug.Log("[Cutscene] " + pName);
	}

	public void PauseCutscene()
	{
		Paused = true;
	}

	public void ResumeCutscene()
	{
		Paused = false;
	}

	public void StopCutscene()
	{
		PlayingCutscene = null;
		Paused = false;
		m_CutsceneCameraGameObject.SetActive(false);
		m_SubCutsceneCameraGameObject.SetActive(false);
	}
}

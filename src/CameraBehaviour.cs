using UnityEngine;

/// <summary>
/// One camera pose that CameraController switches to by the text after the first '_' of its object's name
/// ("Camera_Menu" is "Menu"). A subclass works out position and rotation in InternalUpdate; they are put on the
/// behaviour's own transform, whose local pose the controller hands to the main camera, blending over
/// transitionTime seconds (0 or less cuts).
/// </summary>
public class CameraBehaviour : MonoBehaviour
{
	public float fieldOfView = 60f;
	public float transitionTime = 0.5f;

	/// <summary>
	/// This view's share of the world's bend, weighted by how far the controller has blended to it.
	/// </summary>
	public float m_XBendSize = 0f;
	public float m_YBendSize = 0f;

	/// <summary>
	/// A shake lasts this many seconds and moves the pose by up to m_ShakeSize on each axis.
	/// </summary>
	public float m_ShakeTime = 0.3f;
	public float m_ShakeSize = 0.1f;

	[HideInInspector]
	public CameraController controller;
	[HideInInspector]
	public Transform m_Transform;

	[HideInInspector]
	public Vector3 position = Vector3.zero;
	[HideInInspector]
	public Quaternion rotation = Quaternion.identity;

	/// <summary>
	/// Set to shake the view briefly; it clears itself when the shake is over.
	/// </summary>
	[HideInInspector]
	public bool CameraShake = false;

	private float m_ShakeTimer = 0f;

	public bool inUse { get; private set; }

	void Awake()
	{
		m_Transform = transform;
	}

	public virtual void Reset()
	{
		position = m_Transform.localPosition;
		rotation = m_Transform.localRotation;
	}

	public virtual void BeginUse()
	{
		inUse = true;
	}

	public virtual void EndUse()
	{
		inUse = false;
	}

	public virtual void InternalUpdate()
	{
	}

	public void InterpolateUpdateResults()
	{
		m_Transform.localPosition = position;
		m_Transform.localRotation = rotation;

		if (CameraShake)
		{
			m_Transform.localPosition += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * m_ShakeSize;
			m_ShakeTimer += Time.deltaTime;
			if (m_ShakeTimer >= m_ShakeTime)
			{
				CameraShake = false;
				m_ShakeTimer = 0f;
			}
		}
	}

	public void UpdateCurvedWorld(HugoCurvedWorldController pController, float pWeight)
	{
		pController._V_CW_X_Bend_Size_GLOBAL += m_XBendSize * pWeight;
		pController._V_CW_Y_Bend_Size_GLOBAL += m_YBendSize * pWeight;
	}
}

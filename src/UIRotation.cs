/*
 * Each OnDrag call adds m_Speed, scaled by a tenth of the screen width, unscaled frame time and
 * the negated horizontal mouse axis, to the Euler angles of the target transform, which defaults
 * to this object's.
 */
using UnityEngine;

public class UIRotation : MonoBehaviour
{
	#region Members
	public Transform	m_Transform;
	public Vector3		m_Speed	= Vector3.zero;
	private Vector3		m_Rot	= Vector3.zero;
	private float		m_ScreenDelta;

	#endregion
	
	#region Functions
	
	void Awake ()
	{
		if ( m_Transform == null )
		{
			m_Transform = transform;
		}
	
		m_ScreenDelta	= Screen.width * 0.1f;
	}
	
	void OnDrag ()
	{
		m_Rot	= m_Transform.localRotation.eulerAngles;
		
		m_Rot	+= ( m_Speed * m_ScreenDelta * Time.unscaledDeltaTime * -Input.GetAxis("Mouse X"));
		
		m_Transform.localRotation = Quaternion.Euler(m_Rot);
	}
	#endregion
}

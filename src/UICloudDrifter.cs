/*
 * Drifts this UI element back and forth along local x, reversing once it passes half the screen
 * width on either side of zero.
 */
using UnityEngine;

public class UICloudDrifter : MonoBehaviour {
private Vector3		m_Position = Vector3.zero;
private Transform	m_Transform;
private bool		m_Direction;
private float		m_Speed = 3f;
private float		m_MaxX;

	// Use this for initialization
	void Start () {
	
		m_Transform	= transform;
		
		m_Position	= m_Transform.localPosition;
	
		// The int overload excludes its upper bound, so speed is a whole number from 25 to 49
		// units per second.
		m_Speed		= Random.Range(25, 50);
		
		m_Direction	= (Random.Range(0, 1086083) & 1) == 1;
	
		m_MaxX		= Screen.width / 2;
	}
	
	// Update is called once per frame
	void Update () {
		if ( m_Direction ) {
			m_Position.x += m_Speed * Time.deltaTime;
		
			if ( m_Position.x > m_MaxX ) {
				m_Direction = false;
			}
		} 
		else {
			m_Position.x -= m_Speed * Time.deltaTime;
		
			if ( m_Position.x < -m_MaxX ) {
				m_Direction = true;
			}
		}
		
		m_Transform.localPosition = m_Position;
	}
}

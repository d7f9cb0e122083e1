/*
 * Orbits the camera around the focus transform on a circle of radius m_Distance, raised by
 * m_Height. The angle advances by m_Speed degrees per second. The camera aims toward a point
 * m_CarHeight above the focus. Reset and BeginUse both restart the orbit at m_StartAngle and
 * refresh the two height vectors from their public fields.
 */
using UnityEngine;


public class CameraBehaviourPanAround : CameraBehaviour 
{
	public float m_Speed = 1.0f;
	public float m_Height = 1.0f;
	public float m_Distance = 3.0f;

    public float m_CarHeight = 1.0f;

    private Vector3 m_HeightVector = Vector3.zero;
    private Vector3 m_CarHeightVector = Vector3.zero;

	public float m_StartAngle = 0.0f;

	protected float angle = 0.0f;
	private float m_Rad = 0.0f;

    private Vector3 m_OffsetVector = Vector3.zero;
	public override void InternalUpdate()
	{
		// Nothing moves while unused or without a focus, so the angle stays where it was until the
		// next update that passes this check.
		if (inUse && controller != null && controller.focusTransform != null)
		{
			angle += Time.deltaTime * m_Speed;
			// This converts degrees to radians. For example, angle 90 gives pi/2, so cos is 0 and
			// the offset lies entirely along the focus's forward axis.
			m_Rad = angle * Mathf.PI / 180f;

            m_HeightVector.y = m_Height;
            m_CarHeightVector.y = m_CarHeight;

            m_OffsetVector = controller.focusTransform.transform.right * Mathf.Cos( m_Rad ) +
                controller.focusTransform.transform.forward * Mathf.Sin( m_Rad );

            position = controller.focusTransform.localPosition + m_OffsetVector * m_Distance + m_HeightVector;

            // Adding m_CarHeightVector to the look direction raises the aim point above the focus
            // instead of its pivot.
            rotation = Quaternion.LookRotation( controller.focusTransform.localPosition - position + m_CarHeightVector );
		}
	}

	public override void Reset ()
	{
		base.Reset ();

		angle = m_StartAngle;
        m_HeightVector.y = m_Height;
        m_CarHeightVector.y = m_CarHeight;
	}

	public override void BeginUse()
	{
		base.BeginUse();

		angle = m_StartAngle;
        m_HeightVector.y = m_Height;
        m_CarHeightVector.y = m_CarHeight;
	}	
}

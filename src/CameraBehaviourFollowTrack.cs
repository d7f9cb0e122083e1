/*
 * Each frame, moves the camera m_Distance along the interpolated lane direction, turned by
 * m_YRoataionOffset and raised by m_Height, then points it at the character transform.
 */
using UnityEngine;

public class CameraBehaviourFollowTrack : CameraBehaviour 
{
	[Range(-180.0f, 180.0f)]
	public float m_YRoataionOffset = 0.0f;
    
	public float m_Height = 1.0f;
	public float m_Distance = 3.0f;

    private Vector3 m_tHeightOffset = Vector3.zero;
    private Vector3 m_tDelta = Vector3.zero;

    private Vector3 m_tLaneOrientation = Vector3.zero;

    public override void InternalUpdate()
	{
        m_tLaneOrientation = HugoController.Instance.InterpolatedLaneOrientation.eulerAngles;
        // m_tDelta points backward along the lane. Position subtracts it, so with an offset of 0
        // the camera sits ahead of the lane point, and with 180 it sits behind.
        m_tDelta = Quaternion.Euler( m_tLaneOrientation.x, m_tLaneOrientation.y + m_YRoataionOffset, 0f ) * -Vector3.forward;

		position = HugoController.Instance.InterpolatedLanePosition;
        
        m_tHeightOffset = Vector3.zero;
        m_tHeightOffset.y = m_Height;
		position += m_tHeightOffset - (m_tDelta * m_Distance);

        // The transform gets the new position before LookAt because LookAt aims from wherever the
        // transform currently is. The resulting rotation is then read back.
        m_Transform.position = position;

        m_Transform.LookAt( HugoController.Instance.m_HugoTransform );

        rotation = m_Transform.rotation;
	}


	public override void Reset ()
	{
		base.Reset ();
		if (controller != null && controller.focusTransform)
		{
            rotation = Quaternion.identity;
			position = Vector3.zero;
		}
	}

	public override void BeginUse()
	{
		base.BeginUse();
	}
}

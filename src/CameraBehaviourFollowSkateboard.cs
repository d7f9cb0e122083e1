/*
 * Places the camera behind and above the character, using the interpolated lane direction, and
 * aims it with the lane's yaw and negated lane pitch plus a fixed pitch. InternalUpdate writes the
 * inherited position and rotation every frame. Reset starts the camera at the origin, with the
 * focus transform's local rotation tilted by pitch.
 */
using UnityEngine;

public class CameraBehaviourFollowSkateboard : CameraBehaviour 
{
    [Range(-180.0f, 180.0f)]
    public float pitch = 0.0f;
    [Range(0f, 1f)]
    public float m_MovementPercent = 0f;

	public float height = 1.0f;
	public float distance = 3.0f;
	private Vector3 m_tPositionOffset = Vector3.zero;
    private Vector3 m_tDelta = Vector3.zero;
    private Vector3 m_tEuler = Vector3.zero;

    public override void InternalUpdate()
	{
        m_tEuler = HugoController.Instance.InterpolatedLaneOrientation.eulerAngles;
        // Roll is dropped, so m_tDelta is the unit direction the lane faces. Subtracting it scaled
        // by distance puts the camera behind the anchor point.
        m_tDelta = Quaternion.Euler(m_tEuler.x, m_tEuler.y, 0) * Vector3.forward;
        m_tPositionOffset = Vector3.zero;
        m_tPositionOffset.y = height;
        position = HugoController.Instance.FloorPosition + m_tPositionOffset 
            - m_tDelta * (distance * controller.AspectScale);
        // This blends the floor-based position toward the character transform's position. For
        // example, m_MovementPercent 0 keeps the floor anchor, and 0.5 lands halfway between the
        // two.
        position = Vector3.Lerp(position, HugoController.Instance.m_HugoTransform.position + m_tPositionOffset
            - m_tDelta * (distance * controller.AspectScale), m_MovementPercent);

        // m_tPositionOffset is reused here to hold Euler angles, not a position.
        m_tPositionOffset.y = m_tEuler.y;
        m_tPositionOffset.x = -m_tEuler.x + pitch;
        m_tPositionOffset.z = 0f;
        rotation.eulerAngles = m_tPositionOffset;
	}

	public override void Reset ()
	{
		base.Reset ();
		if (controller != null && controller.focusTransform)
		{
			rotation = controller.focusTransform.localRotation *
				Quaternion.Euler(pitch, 0, 0);
			position = Vector3.zero;
		}
	}

	public override void BeginUse()
	{
		base.BeginUse();
	}
}

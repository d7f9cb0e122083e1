/*
 * Keeps this object at a fixed distance from a target, at a height offset and facing it, moving
 * only along its current direction from the target. SetInitialPositionAndOrientation snaps it to
 * the target's rotation, placed ahead along the target's forward.
 */
using UnityEngine;

public class FollowGameObject : MonoBehaviour {

    public Transform followGameObject;
    public float distance = 0.0f;
    public float height = 1.0f;
	
	void Start () {
	
	}
	
	void Update () {
        if (followGameObject == null) {
            return;
        }
        Vector3 heightVector = new Vector3( 0, height, 0 );

        // The height is removed before normalizing, so only the horizontal-and-vertical direction
        // from the target remains. If this object sits exactly at the target plus height,
        // Normalize gives a zero vector and LookRotation receives zero.
        Vector3 offset = transform.localPosition - heightVector - followGameObject.localPosition;
        offset.Normalize();

        transform.localPosition = followGameObject.localPosition + offset * distance + heightVector;
        transform.localRotation = Quaternion.LookRotation( -offset );
	}

    public void SetInitialPositionAndOrientation() {
        if (followGameObject != null) {
            transform.localRotation = followGameObject.localRotation;

            transform.localPosition = followGameObject.localPosition;
            transform.localPosition += followGameObject.forward * distance + new Vector3( 0, height, 0 );
        }
    }
}

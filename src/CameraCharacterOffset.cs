/*
 * Holds an inspector-set array of offset vectors, with no logic of its own.
 */
using UnityEngine;

public class CameraCharacterOffset : MonoBehaviour 
{
    public Vector3[] m_CharacterOffset;
}

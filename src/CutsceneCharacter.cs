/*
 * Each frame copies this object's position and rotation onto the Hugo controller's transform, so
 * that character follows this object.
 */
using UnityEngine;

public class CutsceneCharacter : MonoBehaviour
{
    Transform m_Transform;

    void Awake()
    {
        m_Transform = GetComponent<Transform>();
    }

    void Update()
    {
        SingletonMonoBehaviour<HugoController>.Instance.m_HugoTransform.position = m_Transform.position;
        SingletonMonoBehaviour<HugoController>.Instance.m_HugoTransform.rotation = m_Transform.rotation;
    }
}

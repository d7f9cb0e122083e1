using UnityEngine;

/// <summary>
/// A MonoBehaviour with one live instance per type. T.Instance and SingletonMonoBehaviour&lt;T&gt;.Instance are the
/// same object, and compare equal to null while none exists.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_Instance;

	protected Transform m_Transform;
	protected GameObject m_GameObject;

	public static T Instance
	{
		get { return m_Instance; }
	}

	public virtual void Awake()
	{
		m_Instance = this as T;
		m_Transform = transform;
		m_GameObject = gameObject;
	}
}

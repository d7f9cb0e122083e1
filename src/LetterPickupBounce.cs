///////////// CURVED WORLD API DEFINES /////////////
#define USE_CURVED_WORLD_IF_PRESENT

using UnityEngine;

#if USE_CURVED_WORLD_IF_PRESENT
// Include this in your scripts if your code needs to work with curved world assets (but not necessarily require them).
using VacuumShaders.CurvedWorld;
#endif
//////////////////////////////////////////////////

/// <summary>
/// Behavior controls Bounce and Turn animations, Always Face Camera behavior.
/// </summary>
public class LetterPickupBounce : MonoBehaviour
{
	public float m_YBounceScale = 0.2f;
	public float m_ZRotateScale = 5f;

	public AnimationCurve m_YBounce;
	public AnimationCurve m_ZRotate;

	Transform m_Transform;
	Transform m_TransformChild;
    static Transform m_Camera = null;
	float m_Time;

	UILabel m_foreground;
	UILabel m_background;

	void Start()
	{
        //only need to do once. Same for all instances of this object
        if(m_Camera == null)
        {
            m_Camera = SingletonMonoBehaviour<CameraController>.Instance.mainCameraTransform;
        }
	}
	
	void Awake()
	{
		m_Transform = transform;
		m_TransformChild = transform.GetChild(0);
		
		Transform foreground = m_Transform.FindInChildren("Foreground");
		m_foreground = foreground.gameObject.GetComponent<UILabel>();
		
		Transform background = m_Transform.FindInChildren("Background");
		m_background = background.gameObject.GetComponent<UILabel>();

	}

	void OnEnable()
	{
		m_Time = 0;
	}
	
	void Update()
	{
        if(m_Camera != null)
        {
            m_Transform.rotation = Quaternion.LookRotation(m_Transform.position - m_Camera.position);
            float zRotate = m_ZRotate.Evaluate( m_Time ) * m_ZRotateScale;
            m_TransformChild.localRotation = Quaternion.Euler( 0, 0, zRotate );

            float yBounce = m_YBounce.Evaluate( m_Time ) * m_YBounceScale;
            m_TransformChild.localPosition = new Vector3( m_TransformChild.localPosition.x, yBounce, m_TransformChild.localPosition.z );

            m_Time += Time.deltaTime;
        }
        
	}
	
	
	internal void SetLetter(char pLetter)
	{
		m_foreground.text = pLetter.ToString();
		m_background.text = pLetter.ToString();
		
	}	
}

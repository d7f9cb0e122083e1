using UnityEngine;

/// <summary>
/// Scales and fades each child by its horizontal position across the scroll panel, so tiles swell
/// and brighten near the centre.
/// </summary>
public class GridMagnify : MonoBehaviour
{
    public AnimationCurve m_Curve;

    public AnimationCurve m_AlphaCurve;

    private UIScrollView mScrollView;
    private Vector3[] m_Corners;
    private Transform m_Transform;
    private float m_Width;
    private Transform[] m_SpriteTransformList;
    private UITexture[] m_SpriteList;

    void Start()
    {
        m_Transform = GetComponent<Transform>();
        mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

        if (mScrollView != null && mScrollView.panel != null)
        {
            m_Corners = mScrollView.panel.worldCorners;
        }

        // Stores the reciprocal of the panel width so a child's x maps to 0 at the left edge and 1
        // at the right, e.g. width 400 and offset 100 give 0.25.
        m_Width = 1.0f/(m_Corners[2].x - m_Corners[0].x);
    }


    void LateUpdate ()
    {
        Transform tempTransform = null;
        Vector3 tempVector = Vector3.one;
        float tempScale = 0.0f;

	    for(int i = 0; i < m_Transform.childCount; ++i)
        {
            tempTransform = m_Transform.GetChild(i);

            tempScale = m_Width * (tempTransform.position.x - m_Corners[0].x);

            tempTransform.localScale = tempVector * m_Curve.Evaluate(tempScale);
            
            // Init must have run after the children were added, since this indexes the cached
            // array by the live child index.
            m_SpriteList[i].alpha = m_AlphaCurve.Evaluate(tempScale);
            // Depth follows the alpha curve times ten, so an alpha of 0.8 gives depth 8 and
            // brighter tiles draw on top.
            m_SpriteList[i].depth = (int)(m_AlphaCurve.Evaluate(tempScale) * 10.0f);
        }
	}

	/// <summary>
	/// Because of slight disparity between 1st Update/LateUpdate and OnStart() can lead to UITexture not being initialised.
	/// So create a custom Init method instead so it can be called on demand.
	/// </summary>
	public void Init()
	{
		Transform tempTransform = null;
        
        //Reference all our sprite game objects.
        m_SpriteTransformList = new Transform[m_Transform.childCount];
        m_SpriteList = new UITexture[m_Transform.childCount];

        for (int i = 0; i < m_Transform.childCount; ++i)
		{
			tempTransform = m_SpriteTransformList[i] = m_Transform.GetChild(i);
			m_SpriteList[i] = tempTransform.GetComponent<UITexture>();
		}
	}
}

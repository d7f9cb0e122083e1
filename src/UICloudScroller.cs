using UnityEngine;

public class UICloudScroller : MonoBehaviour {
public Transform	m_ScrollView;
public float		m_Speed		= 2f;
public float		m_LoopOffset	= 1280f;

private Vector3		m_Pos;
private Transform	m_Transform;
	// Use this for initialization
	void Start () {
		m_Transform	= transform;
		m_Pos		= m_Transform.localPosition;
	
	}
	
	// Update is called once per frame
	void Update () {
		// Each scroll unit moves the cloud m_Speed units, wrapped every m_LoopOffset. With the
		// defaults, scroll 700 gives 1400 % 1280 = 120. C# % keeps the sign, so negative scroll
		// gives negative offsets.
		m_Pos.y = (m_ScrollView.localPosition.y * m_Speed) % m_LoopOffset;
		
		m_Transform.localPosition = m_Pos;
	}
}

/*
 * Swings the object back and forth around its starting local rotation, blending from _minAngle to
 * _maxAngle along _axis as shaped by _rotationCurve over each _rotationTime cycle.
 */
using UnityEngine;

public class GenericRotator : MonoBehaviour 
{
	public Vector3		_axis;
	public float 		_minAngle;
	public float 		_maxAngle;
	public float		_rotationTime;
	public AnimationCurve 	_rotationCurve;
	
	private float		_angle;
	private float		_timer;
	private Vector3		_rotationRoot;
	
	private float		_preCalculatedAngle;
	private Vector3		_t_rotation;
	
	void Start()
	{
		_timer = 0.0f;
		_rotationRoot = transform.localRotation.eulerAngles;
		_t_rotation = _rotationRoot;
		_preCalculatedAngle = _maxAngle - _minAngle;
	}
	
	void Update()
	{
		// Subtracting keeps the overshoot: with a 2 s cycle, a timer at 1.9 plus 0.15 wraps to
		// 0.05 rather than to 0.
		if((_timer += Time.deltaTime) >= _rotationTime)
			_timer -= _rotationTime;
		
		float _time	= _rotationCurve.Evaluate(_timer / _rotationTime);
	
		_angle = _minAngle + _preCalculatedAngle * _time;
		_t_rotation	= _rotationRoot + _angle * _axis;

		transform.localRotation = Quaternion.Euler(_t_rotation);
	}
	
}

using UnityEngine;

/// <summary>
/// Generic mover utilizes animation curves to move a piece of geometry
/// back and forth along an axis.
/// </summary>
public class GenericMover : MonoBehaviour 
{
	public Vector3			_axis;
	public float			_lowerDistance;
	public float			_upperDistance;
	public float			_movementTime;
	public AnimationCurve	_movementCurve;
	
	private float			_distance;
	private float			_timer;
	private Vector3			_positionRoot;
	
	private float			_preCalculatedDistance;
	private Vector3			_t_position;
	
	void Start()
	{
		_timer			= 0.0f;
		_positionRoot	= transform.localPosition;

		_t_position = _positionRoot;
		_preCalculatedDistance = _upperDistance - _lowerDistance;
	}
	
	void Update()
	{
		// Subtracting keeps overshoot, so the loop does not drift; _movementTime must be above
		// zero.
		if((_timer += Time.deltaTime) >= _movementTime)
			_timer -= _movementTime;
		
		float _time	= _movementCurve.Evaluate(_timer / _movementTime);

		// With lower 1, upper 3 and curve 0.5, the offset is 2 times the axis.
		_distance = _lowerDistance + (_preCalculatedDistance * _time);
		_t_position	= _positionRoot + (_distance * _axis);

		transform.localPosition = _t_position;
	}
}

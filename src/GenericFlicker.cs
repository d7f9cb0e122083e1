/*
 * Waits _flickerDelayTime seconds, then toggles _target on and off once per _flickerToggleTime
 * until it has toggled _flickerToggleCount times, then starts the delay again; an odd count leaves
 * the target in the opposite state.
 */
using UnityEngine;

public class GenericFlicker : MonoBehaviour 
{
	public float				_flickerDelayTime;
	public float				_flickerToggleTime;
	public int						_flickerToggleCount;
	public GameObject			_target;
	
	private float							_timer;
	private int								_flickerCounter;
	
	private STATE						_state;
	private enum STATE
	{
		DELAY,
		FLICKER
	}
	
	void Start()
	{
		_state = STATE.DELAY;
		_timer = 0;
	}
	
	void Update()
	{
		_timer += Time.deltaTime;
		
		if(_state == STATE.DELAY)
		{
			if(_timer >= _flickerDelayTime)
			{
				_state = STATE.FLICKER;
				_flickerCounter = 0;
				// Starting the timer at the toggle time makes the first toggle happen on the next
				// frame that adds any delta time.
				_timer = _flickerToggleTime;
			}
		}else if(_state == STATE.FLICKER)
		{
			if(_timer > _flickerToggleTime)
			{
				_target.SetActive(!_target.activeInHierarchy);

				if(++_flickerCounter >= _flickerToggleCount)
				{
					_state = STATE.DELAY;
					_flickerCounter = 0;
					_timer = 0f;
				}
				else
				{
					_timer = 0f;
				}
			}
		}
	}
}

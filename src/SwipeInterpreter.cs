/*
 * Turns touch, mouse and joystick input into direction, tap and double-tap flags on an
 * InputController it owns. In the Endless state with time running, Update first clears last
 * frame's flags, then feeds the first touch through ProcessSwipe and stores accelerometer tilt. A
 * press records its start point. Movement past a screen-relative minimum distance is classified as
 * a swipe at most once per press. A release with no swipe becomes a tap, or a double tap when it
 * comes within m_TapTolerance of the previous tap.
 */
using System;
using UnityEngine;

public class SwipeInterpreter : SingletonMonoBehaviour<SwipeInterpreter>
{
    public float m_TapTolerance = 1f;	// seconds
	public float m_SwipeDelta_4_3 = 0.6f;
	public float m_SwipeDelta_16_9 = 0.6f;
    
    private bool m_IsDown = false;
    private Vector3 m_DownAt = Vector3.zero;
    private bool m_Detected = false;
    /// <summary>
    /// Replaced in Start by 4% of screen height: a 1920-pixel screen gives 76.8 pixels.
    /// </summary>
    private float m_SwipeMinDist = 40f;
    private InputController m_InputController = null;
    /// <summary>
    /// Classifier that ProcessSwipe calls; it returns true once a direction has been set.
    /// </summary>
    private ProcessPointCallback m_ProcessPointCallback;

    protected enum SwipeState {
        Begin,
        Moving,
        End,
        Cancel
    }


    private float m_TapTime;
	
	/// <summary>
	/// Largest absolute y of the normalised swipe direction that still counts as horizontal; the
	/// serialized value is replaced in Start.
	/// </summary>
	[SerializeField] private float m_Aspect = 0.6f;
	
    private delegate bool ProcessPointCallback(Vector3 position);


    public InputController InputController {
        get { return m_InputController; }
    }


    public bool NormalSwipeControl {
        // Any assignment, true or false, selects ProcessPoint as the classifier.
        set { m_ProcessPointCallback = new ProcessPointCallback(ProcessPoint); }
    }


    public override void Awake() {
        base.Awake();

        // Create input controller
        m_InputController = new InputController();
        // Must run before the first ProcessSwipe, which invokes the callback without a null check.
        NormalSwipeControl = true;
    }

	// Use this for initialization
	void Start () 
	{
		m_SwipeMinDist = Screen.height * 0.04f;
		// Blends the two thresholds by AspectDelta: at 0.5 the result lies halfway between the 4:3
		// and 16:9 values.
		m_Aspect = Mathf.Lerp(m_SwipeDelta_4_3, m_SwipeDelta_16_9, SingletonMonoBehaviour<AspectControl>.Instance.AspectDelta);
	}
	
	
	void Update () 
	{
        if (SingletonMonoBehaviour<GameController>.Instance.state == GameController.State.Endless && Time.timeScale > 0f) 
		{
            // Clearing before reading touches means each swipe or tap flag stays set for one frame
            // only.
            InputController.Update();

            if (Input.touches.Length > 0) {
                ProcessSwipeFromTouch(Input.touches[0]);
            }

            m_InputController.m_Tilt = Input.acceleration.x;
        }
	}

	/// <summary>
	/// processes touch
	/// </summary>
	public void ProcessSwipeFromTouch(Touch touch)
	{
    	switch(touch.phase) 
		{
	    	case TouchPhase.Began: 	ProcessSwipe(SwipeState.Begin, touch.position); break;
	    	case TouchPhase.Moved: 	ProcessSwipe(SwipeState.Moving, touch.position); break;
	    	case TouchPhase.Ended: 	ProcessSwipe(SwipeState.End, touch.position); break;
	    	case TouchPhase.Canceled: ProcessSwipe(SwipeState.Cancel, touch.position); break;
    	}
	}
	
	
	/// <summary>
	/// process swipe from mouse for editor
	/// </summary>
	public void ProcessSwipeFromMouse() 
	{
		// Press state comes from comparing the button with m_IsDown. Joystick input is read only
		// when the button is up and no press is active.
		bool lInput = Input.GetMouseButton(0);
		
		bool found = false;
	
		if(lInput && !m_IsDown) 
		{
			found = true;
	       	ProcessSwipe(SwipeState.Begin, Input.mousePosition);
	    } else if(!lInput && m_IsDown) 
		{
			found = true;
	        ProcessSwipe(SwipeState.End, Input.mousePosition);
	   	}else if( lInput && m_IsDown ) 
		{
			found=true;
	        ProcessSwipe(SwipeState.Moving, Input.mousePosition);
	    }
		
		if(found == false)
		{
			ProcessSwipeFromJoystick();
		}
       
	}
	

	public void ProcessSwipeFromJoystick()
	{
		// Axis values beyond ±0.5 set flags, and one horizontal and one vertical flag can be set
		// together.
		if(Input.GetAxis("Horizontal") > 0.5f)
		{
			m_InputController.SetState(InputController.State.Right, true);
			m_Detected = true;
		}
		else if(Input.GetAxis("Horizontal") < -0.5f)
		{
			m_InputController.SetState(InputController.State.Left, true);
			m_Detected = true;
		}
		
		if(Input.GetAxis("Vertical") > 0.5f)
		{
			m_InputController.SetState(InputController.State.Up, true);
			m_Detected = true;
		}
		else if(Input.GetAxis("Vertical") < -0.5f)
		{
			m_InputController.SetState(InputController.State.Down, true);
			m_Detected = true;
		}
		
		// Tilt is the scroll wheel plus accelerometer x, clamped to [-1, 1].
		m_InputController.m_Tilt = Input.GetAxis("Mouse ScrollWheel");	
		m_InputController.m_Tilt += Input.acceleration.x;
		m_InputController.m_Tilt = Mathf.Clamp(m_InputController.m_Tilt, -1f, 1f);
	}
	

    protected void ProcessSwipe(SwipeState state, Vector3 position) 
	{
        switch(state) 
		{
		case SwipeState.Begin:
			// A Begin while already pressed is ignored, which keeps the original start point.
			if(!m_IsDown) 
			{
				StartPoint(position);
				m_Detected = false;
			}
			break;
		
		    case SwipeState.Moving:
		        // If not detected, process point
		        if (!m_Detected) 
				{
		            // If not down, set position as down
		            if (!m_IsDown) {
		                // A move with no prior Begin starts the press here, so swipes still
		                // register.
		                StartPoint(position);
		            }
		
		            // Process point and continue if not detected
		            m_Detected = m_ProcessPointCallback(position);
		        }
		        break;
		
		    case SwipeState.End:
		        // if was down, check the time it was in the air and trigger tap or double tap
		        if (m_IsDown) {
		            if (!m_Detected) {
		                m_Detected = m_ProcessPointCallback(position);
		            }
		
		            if (!m_Detected) {
		                // With a tolerance of 1 and a previous tap at 10.0, a release at 10.6 is a
		                // double tap. Resetting m_TapTime to 0 then makes a third quick release a
		                // single tap.
		                if (Time.timeSinceLevelLoad - m_TapTime < m_TapTolerance) {
		                    InputController.SetState(InputController.State.DoubleTap, true);
		                    m_TapTime = 0f;
		                } else {
		                    InputController.SetState(InputController.State.Tap, true);
		                    m_TapTime = Time.timeSinceLevelLoad;
		                }
                        // Records where the press started, not where it was released.
                        InputController.m_TapPosition = m_DownAt;
		            }
		        }
		
		        // End always clears the press, so the next Begin can start a new gesture.
		        m_IsDown = false;
		        break;
		
		    case SwipeState.Cancel:
		        m_IsDown = false;
		        break;
		}
    }

	
	/// <summary>
	/// starts point processing and registration
	/// </summary>
	private void StartPoint(Vector3 position) 
	{
        m_IsDown = true;
        m_DownAt = position;
    }

	
	/// <summary>
	/// processes point and checks against threshold
	/// </summary>
    private bool ProcessPoint(Vector3 position) 
	{
        // Converting to Vector2 drops z, so only screen x and y count toward distance.
        float dist = Vector2.Distance(position, m_DownAt);
        if (dist > m_SwipeMinDist) 
		{
            Vector2 direction = position - m_DownAt;
            direction.Normalize();
			
			// With m_Aspect 0.6, direction (0.8, 0.6) counts as Right, and (0.6, 0.8) falls
			// through to Up.
			if(direction.x < 0 && direction.y >= -m_Aspect && direction.y <= m_Aspect)
			{
				m_InputController.SetState(InputController.State.Left, true);
			}else if(direction.x > 0 && direction.y >= -m_Aspect && direction.y <= m_Aspect) 
			{
				m_InputController.SetState(InputController.State.Right, true);
			}else if(direction.y > 0)
			{
				m_InputController.SetState(InputController.State.Up, true);
			}else if(direction.y < 0)
			{
				m_InputController.SetState(InputController.State.Down, true);
			}else
			{
				return false;
			}
			
            return true;
        }

        return false;
    }

	/// <summary>
	/// process point square.
	/// </summary>
    private bool ProcessPointSquare(Vector3 position) 
	{
        float dist = Vector2.Distance(position, m_DownAt);
        // Uses twice the minimum distance and a 0.25 dead zone on each axis. A diagonal can set
        // one vertical and one horizontal flag, and any swipe past the distance returns true.
        if (dist > m_SwipeMinDist * 2f) 
		{
            Vector2 direction = position - m_DownAt;
            direction.Normalize();

            float ang = 0.25f;

            // up and down
            if (direction.y > ang) {
                m_InputController.SetState(InputController.State.Up, true);
            }
            else if (direction.y < -ang) {
                m_InputController.SetState(InputController.State.Down, true);
            }

            if (direction.x < -ang) {
                m_InputController.SetState(InputController.State.Left, true);
            }
            else if (direction.x > ang) {
                m_InputController.SetState(InputController.State.Right, true);
            }

            return true;
        }

        return false;
    }


	/// <summary>
	/// resets all input data
	/// </summary>
    public void Reset() {
        InputController.Reset();

        m_Detected = false;
        m_IsDown = false;
        m_DownAt = Vector3.zero;
        m_TapTime = 0f;
    }
}

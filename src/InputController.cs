/*
 * Holds one boolean flag per input kind, plus tilt and tap position. A producer sets flags through
 * SetState, and Update moves current flags into last and clears them. The query methods compare
 * the two arrays to find edges, so Update must run before each frame's flags are set.
 */
using UnityEngine;

public class InputController
{
	public float m_Tilt;
    public Vector3 m_TapPosition = new Vector3(0f, 0f, 0f);

	// store the state for each input
    public enum State {
        Left,
        Right,
        Up,
        Down,
        Tap,
        DoubleTap,
        _Count // this should always be the last entry
    }

    /// <summary>
    /// Both arrays are sized by _Count, so any new State entry must be declared before _Count.
    /// </summary>
    protected bool[] states = new bool[(int)State._Count];
    protected bool[] statesLast = new bool[(int)State._Count];


    public void Update() {
        // current states become the last states
        for (int i = 0; i < states.Length; ++i) {
            statesLast[i] = states[i];
            states[i] = false;
        }
    }


    public bool IsActive(State state) {
        int index = (int) state;
        
        return states[index];
    }

    public bool WasActivated(State state) {
        int index = (int) state;
        
        // True only on the first frame a flag is set after being clear the frame before.
        return states[index] && !statesLast[index];
    }

    public bool WasDeactivated(State state) {
        int index = (int) state;

        return !states[index] && statesLast[index];
    }
    

    public void SetState(State state, bool active) {
        // Values at or past _Count are ignored rather than indexing out of range.
        if (state < State._Count) {
            states[(int) state] = active;
        }
    }


    public void Reset() {
        for (int i = 0; i < states.Length; ++i) {
            statesLast[i] = false;
            states[i] = false;
        }
    }
}

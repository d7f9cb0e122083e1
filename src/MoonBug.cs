/*
 * Builds an in-game debug overlay on Unity's immediate-mode GUI from one MonoBehaviour whose
 * current screen is held in two delegate slots. m_UpdateScreen runs from Update and m_DrawScreen
 * is handed to GUI.Window from OnGUI; each Init_* method swaps both slots to move between the
 * gesture watcher, the menu, and the console, system, application, hierarchy, helper and profiler
 * screens. Log messages reach m_ConsoleLog through Application.RegisterLogCallback or the static
 * Log* wrappers, and each entry is tagged with page bits parsed from bracketed names in its text.
 * The static API reaches the single instance in m_Instance, set by Awake through InitMoonBug.
 * Window rectangles use a virtual resolution from ScreenMatrix, which is applied through
 * GUI.matrix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity also runs the lifecycle methods in edit mode, so Awake sets m_Instance there too and the
/// Editor* static helpers can reach this instance without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class MoonBug : MonoBehaviour
{
    public GUISkin m_Skin;
    /// <summary>
    /// Passive waits for a State call to choose On or Off, On arms the gesture watcher in Start,
    /// and Off skips log capture; _State only acts while the current value is Passive.
    /// </summary>
    public enum eBehaviors { Passive, On, Off }
    public eBehaviors m_State = eBehaviors.On;

    /// <summary>
    /// Chooses the prefix Display puts before each entry: None shows the text alone, Time shows
    /// seconds since startup and Frame shows the frame number, each followed by " ~ ".
    /// </summary>
    public enum eLogPassage { None, Time, Frame }

    /// <summary>
    /// Page i in this list owns bit 1 &lt;&lt; (i + 1) of an entry's page mask; bit 0 is the
    /// Default page, which holds entries whose text names no listed page.
    /// </summary>
    public List<string> m_PageList;

    [Header("~ Console ~")]
    public int m_MaxLogs = 500;
    /// <summary>
    /// When set, the static Log* wrappers call the matching Debug method instead of adding straight
    /// to the overlay; the entry can still arrive through the registered log callback.
    /// </summary>
    public bool m_ForceToConsole = false;

    /// <summary>
    /// Each helper flag adds one panel, and for some an update step, to the chains that
    /// Init_Helpers builds; the menu's Helper tab edits them at runtime.
    /// </summary>
    public bool m_TimeControls;
    public bool m_GameTime;
    public bool m_Memory;
    public bool m_Position;
    public bool m_Timer;
    public bool m_Custom;
    public bool m_Screenshot;
    [Header("~ Helpers ~")]
    public bool m_FPS = true;

    public const string m_MoonBugVersion = "MoonBug v1.13";
    /// <summary>
    /// Single instance shared by every static entry point; set by InitMoonBug and never cleared in
    /// this class.
    /// </summary>
    private static MoonBug m_Instance;
    /// <summary>
    /// In play mode a null instance triggers a scene search and initialisation, so AddFunction,
    /// AddToggle, CustomText and CustomVariable work before Awake has run; in edit mode the stored
    /// value is returned as is.
    /// </summary>
    private static MoonBug Instance
    {
        get
        {
            if (Application.isPlaying && m_Instance == null)
            {
                FindObjectOfType<MoonBug>().InitMoonBug();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Signature of the helper panels; m_DrawSubScreen holds several of them as one multicast
    /// delegate.
    /// </summary>
    private delegate void DrawScreen();

    /// <summary>
    /// Window function of the current screen; while null, OnGUI draws no window at all.
    /// </summary>
    private GUI.WindowFunction m_DrawScreen;
    /// <summary>
    /// Holds the screen that a screenshot hides, so HelpersScreenshotEnd can restore it.
    /// </summary>
    private GUI.WindowFunction m_OldDrawScreen;
    /// <summary>
    /// Multicast chain built by Init_Helpers; the panels run in the order they were added, which
    /// sets their vertical order in the window.
    /// </summary>
    private DrawScreen m_DrawSubScreen;


    private delegate void UpdateScreen();
    /// <summary>
    /// Per-frame step of the current screen; null means Update has nothing to run for the screen.
    /// </summary>
    private UpdateScreen m_UpdateScreen;
    /// <summary>
    /// Holds the update chain that a screenshot replaces, restored by HelpersScreenshotEnd.
    /// </summary>
    private UpdateScreen m_OldUpdateScreen;

    // gui - Screen
    private int m_ScreenWidth;
    /// <summary>
    /// Screen size in virtual units after ScreenMatrix scaling, so a window sized from these fills
    /// the same share of any display.
    /// </summary>
    private int m_ScreenHeight;

    // gui - Buttons
    private int m_ButtonWidth;
    /// <summary>
    /// Set from the 400-unit menu width: full-width buttons get 400 and paired buttons 200.
    /// </summary>
    private int m_ButtonHalf;

    // gui - Window
    private bool m_CalculateSize = false;
    /// <summary>
    /// Viewport of the console's scroll area, placed 60 units below the window top.
    /// </summary>
    private Rect m_ScrollPosRect;
    /// <summary>
    /// Content area inside the console scroll view; its height grows to fit the entries on repaint.
    /// </summary>
    private Rect m_ScrollViewRect;
    private Vector2 m_ScrollPos;
    //
    private Rect m_WindowRect;
    /// <summary>
    /// Rectangle of the collapsed bar drawn by TopBarMinimum while m_Minimum is set.
    /// </summary>
    private Rect m_MinimumWindowRect;
    /// <summary>
    /// Title, exit, option and minimise rectangles are relative to the window, not the screen;
    /// DoTitleBar recomputes them whenever the window width changes.
    /// </summary>
    private Rect m_TitleRect;
    private Rect m_ExitRect;
    private Rect m_OptionRect;
    private Rect m_MinimumRect;
    /// <summary>
    /// When set, the console takes part of the screen and can be dragged; otherwise it covers the
    /// whole virtual screen.
    /// </summary>
    private bool m_Compact = false;
    /// <summary>
    /// Width of the edge zones used by the three-finger gesture: a tenth of the smaller screen
    /// side, for example 108 pixels on a 1080x1920 screen.
    /// </summary>
    private float m_TouchThreshold;

    // gui - helpers
    private int m_Frames = 0;
    /// <summary>
    /// Unscaled seconds gathered by Update_HelperStart; Update_HelperEnd takes one second off once
    /// it reaches 1, and the helpers refresh their text in that frame.
    /// </summary>
    private float m_Timeleft;
    private float m_MaxFPS = 0.0f;
    private float m_FPSCount;
    private float m_FPSTotal;
    /// <summary>
    /// Frame number used as a marker by the single-step control and by the screenshot sequence; 0
    /// means no single step is pending.
    /// </summary>
    private int m_TimeStep = 0;
    private string m_fpsCurrentString = "";
    private string m_fpsMinString = "";
    private string m_fpsMaxString = "";
    private string m_fpsAverageString = "";
    /// <summary>
    /// Starts at 100, so only samples below 100 replace the minimum.
    /// </summary>
    private float m_MinFPS = 100.0f;
    private string m_MemString1 = "";
    private string m_MemString2 = "";
    private string m_GameTimeString = "";
    private string m_GameTimeString2 = "";
    /// <summary>
    /// Realtime at the last stopwatch press; it starts at 0, so until the first press the button
    /// shows seconds since startup.
    /// </summary>
    private float m_GameDateTime;


	/// <summary>
	/// One slot per timer index: StartTimer stores the start time and EndTimer turns the elapsed
	/// time into m_DisplayString.
	/// </summary>
	protected class CodeTimer
	{
		public bool m_TimerStarted = false;
		public float m_Time = 0.0f;
		public string m_DisplayString = "";
	}
	/// <summary>
	/// Created on first StartTimer with five slots; null until then.
	/// </summary>
	List<CodeTimer> m_CodeTimer;
    /// <summary>
    /// Created on first CustomText with six empty slots; an empty slot is not drawn.
    /// </summary>
    List<string> m_CustomText;

    public delegate void CustomFunctionCallback();
	/// <summary>
	/// A slot counts as free for automatic placement while its callback is null.
	/// </summary>
	private class CustomFunction
	{
		public string m_DisplayName = "";
		public CustomFunctionCallback m_Callback = null;
	}
	/// <summary>
	/// Created with 32 slots on the first AddFunction call.
	/// </summary>
	List<CustomFunction> m_CustomFunctions;

    public delegate void CustomToggleCallback(bool lState);
	/// <summary>
	/// m_State is what the toggle shows; the callback runs only when the user changes it.
	/// </summary>
	private class CustomToggles
	{
		public bool m_State = false;
		public string m_DisplayName = "";
		public CustomToggleCallback m_Callback = null;
	}
    List<CustomToggles> m_CustomToggles;

	/// <summary>
	/// The slider edits m_Value stored here; the variable passed by ref to CustomVariable is only
	/// read once, when the slot is filled.
	/// </summary>
	private class CustomVariables
	{
		public float m_Value = 0.0f;
		public float m_Min = 0.0f;
		public float m_Max = 0.0f;
		public string m_DisplayName = "";
	}
	List<CustomVariables> m_CustomVariables;

    /// <summary>
    /// One captured log line with its type, page mask and the frame and time it arrived.
    /// </summary>
    [Serializable]
	public class ConsoleLog
	{
		/// <summary>
		/// Frame count and realtime are read when the entry is built, which is the moment the
		/// message is logged. Only errors, asserts, exceptions and warnings keep the stack trace;
		/// plain logs store an empty one and draw no Stack button.
		/// </summary>
		public ConsoleLog(string lCondition, string lStackTrace, LogType lType, int lPage)
		{
			m_Text = lCondition;
			m_Stack = "";
			m_Type = lType;
			m_Frame = Time.frameCount;
			m_Time = Time.realtimeSinceStartup;
			m_Page = lPage;
			m_Foldout = false;

			switch(lType)
			{
				case LogType.Error:
				case LogType.Assert:
				case LogType.Exception:
					m_Color = Color.red;
					m_Stack = lStackTrace;
					break;

				case LogType.Warning:
					m_Color = Color.yellow;
					m_Stack = lStackTrace;
					break;

				case LogType.Log:
					m_Color = Color.white;
					break;
			}
		}
		/// <summary>
		/// m_Page is a bit mask of pages, tested against the console page filter.
		/// </summary>
		public string m_Text;
		public string m_Stack;
		public int m_Frame;
		public float m_Time;
		public Color m_Color;
		public LogType m_Type;
		public int m_Page;
		/// <summary>
		/// Per-entry flag, so each entry's stack opens and closes on its own.
		/// </summary>
		public bool m_Foldout;

        /// <summary>
        /// Draws the text with a Stack button beside it that flips m_Foldout; the stack text
        /// appears below only while the entry is folded out.
        /// </summary>
        private void DisplayStack(string lText)
        {
            GUILayout.BeginHorizontal();
            GUILayout.TextArea(lText);

            if (GUILayout.Button("Stack", GUILayout.Width(80)))
            {
                m_Foldout = !m_Foldout;
            }
            GUILayout.EndHorizontal();

            if (m_Foldout)
            {
                GUILayout.TextArea(m_Stack);
            }
        }

		/// <summary>
		/// GUI.contentColor is left at this entry's colour after drawing, so the caller resets it
		/// once the loop ends. In Time mode an entry logged 12.345 s after startup reads "12.35 ~
		/// text"; Frame mode puts the frame count in the same place.
		/// </summary>
		public void Display(eLogPassage lLogPassage)
		{
			GUI.contentColor = m_Color;

			switch(lLogPassage)
			{
				case eLogPassage.None:
					switch(m_Type)
					{
						case LogType.Error:
						case LogType.Assert:
						case LogType.Warning:
						case LogType.Exception:
                            DisplayStack(m_Text);
							break;

						case LogType.Log:
							GUILayout.TextArea(m_Text);
							break;
					}
					break;

				case eLogPassage.Time:
					switch(m_Type)
					{
						case LogType.Error:
						case LogType.Assert:
						case LogType.Warning:
						case LogType.Exception:
							DisplayStack(string.Format("{0} ~ {1}", m_Time.ToString("f2"), m_Text));
							break;

						case LogType.Log:
							GUILayout.TextArea(string.Format("{0} ~ {1}", m_Time.ToString("f2"), m_Text));
							break;
					}
					break;

				case eLogPassage.Frame:
					switch(m_Type)
					{
						case LogType.Error:
						case LogType.Assert:
						case LogType.Warning:
						case LogType.Exception:
							DisplayStack(string.Format("{0} ~ {1}", m_Frame.ToString("f2"), m_Text));
							break;

						case LogType.Log:
							GUILayout.TextArea(string.Format("{0} ~ {1}", m_Frame.ToString("f2"), m_Text));
							break;
					}
					break;
			}
		}
	}
	/// <summary>
	/// Null while the state is Off, since InitMoonBug skips the allocation and _State(Off) clears
	/// it.
	/// </summary>
	private List<ConsoleLog> m_ConsoleLog;

    // menu
    private int m_ToolbarIndex;
    /// <summary>
    /// Tab index of the User sub-toolbar; DoTitleBar resets it to 0 with m_ToolbarIndex.
    /// </summary>
    private int m_SubToolbarIndex;
    /// <summary>
    /// m_ToolbarIndex is shared by the toolbar of every screen, so moving to a screen resets it
    /// through DoTitleBar rather than carrying over a tab number.
    /// </summary>
    private string[] m_MenuToolbarLabels = {"Main", "Helper", "Quality", "User"};
    private string[] m_UserToolbarLabels = {"Function", "Toggle", "Variable"};
    /// <summary>
    /// Virtual width that the GUI is scaled to fit; a smaller value makes everything larger. With a
    /// 1400-pixel screen, 700 doubles the size and 900 scales by about 1.56.
    /// </summary>
    private int m_ScreenScaleWidth = 700;

    // hierarchy
    List<Transform> m_RootTransformList;
    /// <summary>
    /// Transform shown in the detail panel above the hierarchy list; it stays selected when its row
    /// is collapsed.
    /// </summary>
    Transform m_SelectedTransform = null;
    /// <summary>
    /// Slot n holds the expanded transform at depth n of the hierarchy; slot 0 is the expanded
    /// root, and the list grows when a deeper level is first opened.
    /// </summary>
    List<Transform> m_HierarchySelection;
    bool m_HierarchyTransformLocal = true;
    private string[] m_SystemToolbarLabels = {"Unity","OS","Device"};
    private string[] m_LogToolbarLabels = {"Console","Filter", "Search"};

    // screenshot
    int m_ScaleScreenshot = 0;

    // app data
    private List<string>[] m_ApplicationList = new List<string>[3];
    /// <summary>
    /// One tab per slot of m_ApplicationList; both have three entries.
    /// </summary>
    string[] m_ApplicationToolbarLabels = { "Page 0", "Page 1", "Page 2" };
    /// <summary>
    /// Cleared during gesture checking when any of the three touches falls outside the free edge
    /// zones.
    /// </summary>
    private bool m_tTouchActive = true;

    /// <summary>
    /// Bit mask over LogType values; -1 sets every bit, so all types show by default.
    /// </summary>
    int m_FilterType = -1;
    /// <summary>
    /// Page mask for the console; 1 shows only Default-page entries, so entries tagged with a
    /// listed page stay hidden until their page is enabled in the Filter tab.
    /// </summary>
    int m_Filter = 1;

    // profiler
    bool m_Profiler = false;
    /// <summary>
    /// Ring of 128 delta-time samples; m_ProfilerIndex is the next slot ProfilerRecord writes.
    /// </summary>
    float[] m_ProfilerFrames;
	/// <summary>
	/// Ring of 128 samples of the time between LateUpdate and OnGUI, using the same index as
	/// m_ProfilerFrames.
	/// </summary>
	float[] m_ProfilerRenderFrames;
    int m_ProfilerIndex = 0;
	float m_ProfilerRenderTime = 0;
    string[] m_ProfilerToolbarLabels = { "Delta Time", "Render", "Other" };
    /// <summary>
    /// Scales and maxima are taken from the previous draw pass, so the bars are sized by the
    /// largest sample seen in the last pass.
    /// </summary>
    float m_SectionHeight = 0;
    float m_SectionScale = 0;
    float m_SectionMax = 0;
	float m_SectionRenderScale = 0;
    float m_SectionRenderMax = 0;
    int m_BarWidth = 0;

    /// <summary>
    /// When set, OnGUI draws only the collapsed bar in place of the current screen.
    /// </summary>
    bool m_Minimum = false;

    /// <summary>
    /// Scratch fields shared by several methods: m_tPos serves as the zone bit mask in gesture
    /// checking and as a string index in the log parser, and m_tCount and m_tNoData are reused as
    /// loop counter and temporary flag.
    /// </summary>
    int m_tPos = 0;
    Vector3 m_tScale = Vector3.one;
    Matrix4x4 m_tMatrix;
    int m_tCount;
    bool m_tNoData;
    string m_tPageName = "";
    int m_tPageBits;
    int m_tLength;

    /// <summary>
    /// While an instance that is not Off exists, the message goes straight into the overlay list
    /// with an empty stack trace and Debug.Log is never called. Set m_ForceToConsole to send it to
    /// the Unity console instead.
    /// </summary>
    public static void Log(string message, bool lConsole = false)
	{
		// m_Instance is checked before Instance, so the getter's scene search never runs from
		// here; with no instance the message goes to Debug.Log.
		if(m_Instance!=null && !Instance.m_ForceToConsole && Instance.m_State!=eBehaviors.Off)
		{
			Instance.UnityLogCallback(message, "", LogType.Log);
		}
		else
		{
			Debug.Log(message);
		}
	}
	/// <summary>
	/// Same routing as Log; the stored entry gets an empty stack, so its Stack button opens an
	/// empty area.
	/// </summary>
	public static void LogError(string message, bool lConsole = false)
	{
		if(m_Instance!=null && !Instance.m_ForceToConsole && Instance.m_State!=eBehaviors.Off)
		{
			Instance.UnityLogCallback(message, "", LogType.Error);
		}
		else
		{
			Debug.LogError(message);
		}
	}
	/// <summary>
	/// The overlay path keeps only the exception message; the Debug.LogException path passes the
	/// whole exception to the Unity console.
	/// </summary>
	public static void LogException(Exception exception, bool lConsole = false)
	{
		if(m_Instance!=null && !Instance.m_ForceToConsole && Instance.m_State!=eBehaviors.Off)
		{
			Instance.UnityLogCallback(exception.Message, "", LogType.Exception);
		}
		else
		{
			Debug.LogException(exception);
		}
	}
	/// <summary>
	/// Same routing as Log, with the entry coloured yellow.
	/// </summary>
	public static void LogWarning(string message, bool lConsole = false)
	{
		if(m_Instance!=null && !Instance.m_ForceToConsole && Instance.m_State!=eBehaviors.Off)
		{
			Instance.UnityLogCallback(message, "", LogType.Warning);
		}
		else
		{
			Debug.LogWarning(message);
		}
	}

    /// <summary>
    /// Its value, -1, is the index that the Add* methods and CustomVariable treat as "pick a free
    /// slot".
    /// </summary>
    public static class MoonBugPosition { public const int BottomLeft = -1; }
    /// <summary>
    /// Uses Instance without a null check, so in play mode the call can run the scene search;
    /// returns the slot used, or -1 when all slots are full.
    /// </summary>
    public static int AddFunction(int lIndex, string lName, CustomFunctionCallback lCallback)
	{
		return Instance._AddFunction(lIndex, lName, lCallback);
	}
	/// <summary>
	/// Guarded by m_Instance, so no scene search runs; an out-of-range index is ignored.
	/// </summary>
	public static void RemoveFunction(int lIndex)
	{
		if(m_Instance!=null)
		{
			Instance._RemoveFunction(lIndex);
		}
	}

	/// <summary>
	/// Like AddFunction; lState becomes the toggle's shown state and the callback is not invoked
	/// for it.
	/// </summary>
	public static int AddToggle(int lIndex, string lName, bool lState, CustomToggleCallback lCallback)
	{
		return Instance._AddToggle(lIndex, lName, lState, lCallback);
	}
	public static void RemoveToggle(int lIndex)
	{
		if(m_Instance!=null)
		{
			Instance._RemoveToggle(lIndex);
		}
	}

	/// <summary>
	/// Pair with EndTimer on the same index; the Code Timers panel shows the elapsed milliseconds
	/// once EndTimer has run.
	/// </summary>
	public static void StartTimer(int lTimerIndex)
	{
		if(m_Instance!=null)
		{
			Instance._StartTimer(lTimerIndex);
		}
	}
	public static void EndTimer(int lTimerIndex)
	{
		if(m_Instance!=null)
		{
			Instance._EndTimer(lTimerIndex);
		}
	}

	/// <summary>
	/// Returns lIndex when it fits the six slots, otherwise 0 without writing anything.
	/// </summary>
	public static int CustomText(int lIndex, string lText)
	{
		return Instance._CustomText(lIndex, lText);
	}

	/// <summary>
	/// Copies lValue into the slot once; slider moves change the stored copy only.
	/// </summary>
	public static int CustomVariable(int lIndex, string lText, ref float lValue, float lMin, float lMax)
	{
		return Instance._CustomVariable(lIndex, lText, ref lValue, lMin, lMax);
	}

    /// <summary>
    /// Has an effect only while the instance is Passive; after that the state stays fixed.
    /// </summary>
    public static void State(eBehaviors lState)
	{
		if(m_Instance!=null)
		{
			Instance._State(lState);
		}
	}

    /// <summary>
    /// Lets editor GUI code draw the time controls without the overlay window.
    /// </summary>
    public static void EditorDrawHelper()
	{
		if(m_Instance!=null)
		{
			m_Instance.Draw_HelpersTimeControls();
		}
	}

	/// <summary>
	/// Runs the helper update steps in the same order as the chain built by Init_Helpers, without
	/// memory: the FPS and game-time steps see m_Timeleft before Update_HelperEnd takes off a
	/// second. Returns true in the frames where that second is consumed, so the caller can repaint
	/// only then.
	/// </summary>
	public static bool EditorUpdateHelper()
	{
		if(m_Instance!=null)
		{
			m_Instance.Update_HelperStart();
			m_Instance.Update_HelperFPS();
			m_Instance.Update_HelpersGameTime();
			return m_Instance.Update_HelperEnd(); // return if draw is needed
		}
		return false;
	}

	/// <summary>
	/// Draws the User tab content into the caller's GUI and reports whether an instance was there
	/// to do it.
	/// </summary>
	public static bool EditorUserMenu(float lWidth)
	{
		if(m_Instance!=null)
		{
			m_Instance.UserMenu(lWidth);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Draws the screenshot buttons from editor GUI code; reports whether an instance was there.
    /// </summary>
    public static bool EditorScreenshot()
	{
		if(m_Instance!=null)
		{
			m_Instance.Draw_HelpersScreenshot();
			return true;
		}
		return false;
	}

    /// <summary>
    /// Appends one line to application page lPage; pages 3 and up are ignored.
    /// </summary>
    public static void ApplicationData(int lPage, string lData)
	{
		if(m_Instance!=null)
		{
			m_Instance._ApplicationData(lPage, lData);
		}
	}

    /// <summary>
    /// Opens the menu directly, without the touch or key gesture.
    /// </summary>
    public static void Show()
    {
        if (m_Instance != null)
        {
            m_Instance.Init_Menu();
        }
    }


    // --
    private void Awake()
	{
        // Both slots stay empty until Start or a State call picks what to run.
        m_UpdateScreen = null;
        m_DrawScreen = null;

        // Only the first instance to wake initialises; later ones leave m_Instance pointing at it.
        if (m_Instance == null)
        {
            InitMoonBug();
        }
	}
    /// <summary>
    /// Also called from the Instance getter when a static call arrives before Awake. Passive
    /// allocates storage and registers the callback just like On; only Off skips both.
    /// </summary>
    private void InitMoonBug()
    {
        m_Instance = this;

        if (m_State != eBehaviors.Off)
        {
            m_ApplicationList = new List<string>[3];
            m_ConsoleLog = new List<ConsoleLog>();

            // Unity keeps a single handler for this API, so registering replaces any handler set
            // earlier.
            Application.RegisterLogCallback( UnityLogCallback );
        }
    }

	private void Start()
	{
        _State(m_State);

        // On starts the gesture watcher at once; Passive registers the log handler but waits for
        // State to choose.
        if (m_State != eBehaviors.Off)
        {
            if(m_State == eBehaviors.On)
            {
                Init_Initial();
            }
            // Registers again, since the API keeps only the most recent handler; this makes this
            // instance's handler the active one.
            Application.RegisterLogCallback( UnityLogCallback );
        }
        // Taken from the real screen size in pixels, since touch positions are in pixels.
        m_TouchThreshold = Mathf.Min(Screen.height,Screen.width) * 0.1f;
    }
	private void OnDestroy()
	{
		// Passing null removes whatever handler is registered at the time.
		Application.RegisterLogCallback(null);
	}
	/// <summary>
	/// Runs the current screen's update first, then records the frame time into the profiler ring
	/// when recording is on.
	/// </summary>
	private void Update()
	{
		if(m_UpdateScreen != null) m_UpdateScreen();

		if(m_Profiler)
		{
			ProfilerRecord();
		}
	}
	/// <summary>
	/// Stamps the time late in the frame; OnGUI subtracts it to get the render-time sample.
	/// </summary>
	private void LateUpdate()
	{
		if(m_Profiler)
		{
            m_ProfilerRenderTime = Time.realtimeSinceStartup;
		}
	}

	private void OnGUI()
	{
		if(m_Profiler)
		{
			// OnGUI runs several times per frame, so the last call of the frame leaves the final
			// value. ProfilerRecord has already advanced the index in Update, so a frame whose
			// delta went to slot 5 writes its render time into slot 6.
			m_ProfilerRenderFrames[m_ProfilerIndex] = Time.realtimeSinceStartup - m_ProfilerRenderTime;
		}

		if(m_DrawScreen != null)
		{ 
			// Scales all drawing by m_tScale, so window rectangles are in the virtual units from
			// ScreenMatrix.
			GUI.matrix = m_tMatrix;

			if(m_Skin != null)
			{
				GUI.skin = m_Skin;
			}

			if(!m_Minimum)
			{
				// The full window and the collapsed bar use different window IDs, so Unity tracks
				// their state apart.
				m_WindowRect = GUI.Window(0x100, m_WindowRect, m_DrawScreen, "");
			}
			else
			{
				m_MinimumWindowRect = GUI.Window(0x101, m_MinimumWindowRect, TopBarMinimum, "");
			}
		}
	}

    /// <summary>
    /// Idle state: no window is drawn while Update_Initial watches for the opening gesture.
    /// </summary>
    private void Init_Initial()
    {
        m_UpdateScreen = Update_Initial;
        m_DrawScreen = null;
    }
    /// <summary>
    /// Mobile builds open the menu when exactly three touches each sit in a different edge zone,
    /// checked left, right, bottom, then top; desktop builds use Right Alt plus 0.
    /// </summary>
    private void Update_Initial()
    {
        switch(Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.WSAPlayerARM:
            case RuntimePlatform.WP8Player:
                if (Input.touchCount == 3)
                {
                    // Touch positions start at the bottom-left, so bit 4 marks the bottom edge and
                    // bit 8 the top. With a 108-pixel threshold on a 1080-wide screen, touches at
                    // x=50, x=1030 and y=40 set bits 1, 2 and 4 and open the menu.
                    m_tPos = 0;
                    m_tTouchActive = true;
                    for (m_tCount = 0; m_tCount < 3; m_tCount++)
                    {
                        Touch lNewTouch = Input.GetTouch(m_tCount);

                        // A touch takes the first zone it is in that no earlier touch has taken;
                        // one near the left edge after the left zone is taken can still count as
                        // bottom or top if it lies there.
                        if (lNewTouch.position.x < m_TouchThreshold && (m_tPos & 1) == 0)
                        {
                            m_tPos |= 1;
                        }
                        else
                        if (lNewTouch.position.x > Screen.width - m_TouchThreshold && (m_tPos & 2) == 0)
                        {
                            m_tPos |= 2;
                        }
                        else
                        if (lNewTouch.position.y < m_TouchThreshold && (m_tPos & 4) == 0)
                        {
                            m_tPos |= 4;
                        }
                        else
                        if (lNewTouch.position.y > Screen.height - m_TouchThreshold && (m_tPos & 8) == 0)
                        {
                            m_tPos |= 8;
                        }
                        else
                        {
                            m_tTouchActive = false;
                        }
                    }
                    if (m_tTouchActive == true)
                    {
                        // Init_Menu clears m_UpdateScreen, so holding the gesture opens the menu
                        // only once.
                        Init_Menu();
                    }
                }
                break;

            // These platforms get no gesture; the menu opens there only through Show.
            case RuntimePlatform.PS3:
            case RuntimePlatform.XBOX360:
                break;

            default:
                // Right Alt must already be held when the 0 key goes down.
                if (Input.GetKey(KeyCode.RightAlt) && Input.GetKeyDown("0"))
                {
                    Init_Menu();
                }
                break;
        }
    }

	/// <summary>
	/// Recomputes the GUI scale first so a new m_ScreenScaleWidth takes effect, then sets the
	/// window to 400 units wide. A window at x 0, as on first open or after the console or system
	/// screens, is centred with height 0: on a 700x393 virtual screen it starts at (150, 196), and
	/// Draw_Menu then measures the height and recentres vertically.
	/// </summary>
	private void Init_Menu()
    {
        ScreenMatrix();
        m_UpdateScreen = null;
		m_DrawScreen = Draw_Menu;
        m_CalculateSize = true;
        if (m_WindowRect.x == 0)
        {
            m_WindowRect = new Rect((m_ScreenWidth - 400) / 2, (m_ScreenHeight - 0) / 2, 400, 0);
        }
        else
        {
            m_WindowRect.width = 400;
        }
        m_ButtonWidth = (int)m_WindowRect.width;
        m_ButtonHalf = (int)m_WindowRect.width / 2;
        // DoTitleBar also resets the tab indices, so the menu reopens on its Main tab.
        DoTitleBar();
    }
	/// <summary>
	/// Exit from the menu returns to the idle gesture watcher.
	/// </summary>
	private void Draw_Menu(int lWindowID)
	{
        // TopBar may have switched screens or collapsed the window, so drawing stops for this
        // event.
        if (TopBar(Init_Initial)) return;

        m_ToolbarIndex = GUILayout.Toolbar(m_ToolbarIndex, m_MenuToolbarLabels);

        // GUI.changed reflects any control changed so far in this window, so the height is
        // measured again on the next repaint.
        if (GUI.changed)
        {
            m_CalculateSize = true;
        }

        switch (m_ToolbarIndex)
        {
            case 0:
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Console", GUILayout.Width(m_ButtonHalf), GUILayout.Height(40)))
                {
                    Init_Log();
                }
                if (GUILayout.Button("Application", GUILayout.Width(m_ButtonHalf), GUILayout.Height(40)))
                {
                    Init_Application();
                }
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Hierarchy", GUILayout.Width(m_ButtonHalf), GUILayout.Height(40)))
                {
                    Init_Hierarchy();
                }
                if (GUILayout.Button("System", GUILayout.Width(m_ButtonHalf), GUILayout.Height(40)))
                {
                    Init_System();
                }
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Profiler", GUILayout.Width(m_ButtonHalf), GUILayout.Height(40)))
                {
                    Init_Profiler();
                }
                // Turning recording on allocates the sample rings the first time; turning it off
                // keeps the samples.
                bool lProfiler = GUILayout.Toggle(m_Profiler, "Record", GUILayout.Width(m_ButtonHalf));
                if (m_Profiler != lProfiler)
                {
                    m_Profiler = lProfiler;
                    if (m_Profiler)
                    {
                        Profiler_Init();
                    }
                }
                GUILayout.EndHorizontal();

                GUILayout.Box("", "Line");
                GUILayout.Box("", "Line");

                GUILayout.BeginHorizontal();
                GUILayout.Space(20);
                GUILayout.Label("UI Scale");
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                // A larger virtual width shrinks the UI: "-2" uses 900 units and "+2" uses 500.
                // Init_Menu rebuilds the matrix and returns to the Main tab.
                if (GUILayout.Button("-2", GUILayout.Height(32)))
                {
                    m_ScreenScaleWidth = 900;
                    Init_Menu();
                }
                if (GUILayout.Button("-1", GUILayout.Height(32)))
                {
                    m_ScreenScaleWidth = 800;
                    Init_Menu();
                }
                if (GUILayout.Button("0", GUILayout.Height(32)))
                {
                    m_ScreenScaleWidth = 700;
                    Init_Menu();
                }
                if (GUILayout.Button("+1", GUILayout.Height(32)))
                {
                    m_ScreenScaleWidth = 600;
                    Init_Menu();
                }
                if (GUILayout.Button("+2", GUILayout.Height(32)))
                {
                    m_ScreenScaleWidth = 500;
                    Init_Menu();
                }
                GUILayout.EndHorizontal();

                GUILayout.Box("", "Line");

                GUILayout.BeginHorizontal();
                GUILayout.Space(20);
                GUILayout.Label("Target Frame Rate " + Application.targetFrameRate);
                GUILayout.EndHorizontal();
                // The slider shows Application.targetFrameRate within 10..60 and writes it back only
                // when moved, so the default (unlimited) stays until the user picks a rate.
                int lFrameRate = Mathf.FloorToInt(GUILayout.HorizontalSlider(Application.targetFrameRate, 10, 60));
                // Comparing against the clamped rate keeps an unlimited or out-of-range setting
                // when the slider is only drawn at its end.
                if (lFrameRate != Mathf.Clamp(Application.targetFrameRate, 10, 60))
                {
                    Application.targetFrameRate = lFrameRate;
                }
                break;

            case 1:
                // With no helper chosen, m_DrawSubScreen would stay null and Draw_Helpers would
                // invoke it directly, so the button is disabled.
                if (!m_FPS && !m_GameTime && !m_Memory && !m_Position && !m_Timer && !m_Custom && !m_TimeControls && !m_Screenshot)
                {
                    GUI.enabled = false; 
                }
                if (GUILayout.Button("Helpers", GUILayout.Width(m_ButtonWidth), GUILayout.Height(32)))
                {
                    Init_Helpers();
                }
                GUI.enabled = true;
                GUILayout.BeginHorizontal();
                GUILayout.Space(32);
                GUILayout.BeginVertical();
                m_FPS = GUILayout.Toggle(m_FPS, "Frame Rate", GUILayout.Width(m_ButtonWidth));
                m_TimeControls = GUILayout.Toggle(m_TimeControls, "Time Controls", GUILayout.Width(m_ButtonWidth));
                m_GameTime = GUILayout.Toggle(m_GameTime, "Game Time", GUILayout.Width(m_ButtonWidth));
                m_Memory = GUILayout.Toggle(m_Memory, "Memory", GUILayout.Width(m_ButtonWidth));
                m_Position = GUILayout.Toggle(m_Position, "Mouse Position", GUILayout.Width(m_ButtonWidth));
                m_Timer = GUILayout.Toggle(m_Timer, "Code Timers", GUILayout.Width(m_ButtonWidth));
                m_Custom = GUILayout.Toggle(m_Custom, "Custom Text", GUILayout.Width(m_ButtonWidth));
                m_Screenshot = GUILayout.Toggle(m_Screenshot, "Screenshot", GUILayout.Width(m_ButtonWidth));
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();
                break;

            case 2:
                // Buttons pick quality levels by index 0 to 5 with fixed labels; this line shows
                // the project's own name for the current level.
                GUILayout.Label(string.Format("  Current: {0}", QualitySettings.names[QualitySettings.GetQualityLevel()]));
                if (GUILayout.Button("Fastest", GUILayout.Width(m_ButtonWidth), GUILayout.Height(32)))
                {
                    QualitySettings.SetQualityLevel(0);
                }
                if (GUILayout.Button("Fast", GUILayout.Width(m_ButtonWidth), GUILayout.Height(32)))
                {
                    QualitySettings.SetQualityLevel(1);
                }
                if (GUILayout.Button("Simple", GUILayout.Width(m_ButtonWidth), GUILayout.Height(32)))
                {
                    QualitySettings.SetQualityLevel(2);
                }
                if (GUILayout.Button("Good", GUILayout.Width(m_ButtonWidth), GUILayout.Height(32)))
                {
                    QualitySettings.SetQualityLevel(3);
                }
                if (GUILayout.Button("Beautiful", GUILayout.Width(m_ButtonWidth), GUILayout.Height(32)))
                {
                    QualitySettings.SetQualityLevel(4);
                }
                if (GUILayout.Button("Fantastic", GUILayout.Width(m_ButtonWidth), GUILayout.Height(32)))
                {
                    QualitySettings.SetQualityLevel(5);
                }
                break;

            case 3:
                // User controls are drawn at 85 percent of the menu width.
                UserMenu(m_ButtonWidth * 0.85f);
                break;
        }

        // Layout rectangles are valid only during Repaint, so the height is read there from the
        // last drawn control plus a 4-unit margin. A first measurement, with height still 0, also
        // centres the window vertically.
        if (m_CalculateSize && Event.current.type == EventType.Repaint)
        {
            m_CalculateSize = false;
            Rect lGUIRect = GUILayoutUtility.GetLastRect();
            if(m_WindowRect.height == 0)
            {
                m_WindowRect.height = lGUIRect.yMax + 4;
                m_WindowRect.y = (m_ScreenHeight - m_WindowRect.height) / 2;
            }
            else
            {
                m_WindowRect.height = lGUIRect.yMax + 4;
            }
        }
        // Called last so the controls above get their events first and the rest of the window acts
        // as a drag handle.
        GUI.DragWindow();
    }
    /// <summary>
    /// Sets the window height to 40 percent of the virtual screen on every call, giving the scroll
    /// view a fixed area. Slots with an empty name are skipped, so removed functions and toggles
    /// disappear while their slot numbers stay.
    /// </summary>
    private void UserMenu(float lButtonWidth)
    {
        m_SubToolbarIndex = GUILayout.Toolbar(m_SubToolbarIndex, m_UserToolbarLabels);
        GUILayout.Space(2);

        m_WindowRect.height = m_ScreenHeight * 0.4f;
        m_ScrollPos = GUILayout.BeginScrollView(m_ScrollPos);

        switch(m_SubToolbarIndex)
        {
            case 0: // Functions
                if(m_CustomFunctions != null && m_CustomFunctions.Count > 0)
                {
                    for(m_tCount = 0; m_tCount < m_CustomFunctions.Count; m_tCount++)
                    {
                        if(!string.IsNullOrEmpty(m_CustomFunctions[m_tCount].m_DisplayName))
                        {
                            if(GUILayout.Button(m_CustomFunctions[m_tCount].m_DisplayName, GUILayout.Width(lButtonWidth), GUILayout.Height(32)))
                            {
                                // The callback runs during the GUI event that reported the click,
                                // inside the scroll view.
                                m_CustomFunctions[m_tCount].m_Callback();
                            }
                        }
                    }
                }
                else
                {
                    GUILayout.Label("NO CUSTOM FUNCTIONS");
                }
                break;

            case 1: // Toggles
                if(m_CustomToggles != null && m_CustomToggles.Count > 0)
                {
                    for(m_tCount = 0; m_tCount < m_CustomToggles.Count; m_tCount++)
                    {
                        m_tNoData = false;
                        if(!string.IsNullOrEmpty(m_CustomToggles[m_tCount].m_DisplayName))
                        {
                            m_tNoData = GUILayout.Toggle(m_CustomToggles[m_tCount].m_State, m_CustomToggles[m_tCount].m_DisplayName, GUILayout.Width(lButtonWidth), GUILayout.Height(32));
                            // The new state is stored before the callback runs, so a callback
                            // reading the toggle state sees the new value.
                            if(m_tNoData != m_CustomToggles[m_tCount].m_State)
                            {
                                m_CustomToggles[m_tCount].m_State = m_tNoData;
                                m_CustomToggles[m_tCount].m_Callback(m_CustomToggles[m_tCount].m_State);
                            }
                        }
                    }
                }
                else
                {
                    GUILayout.Label("NO CUSTOM TOGGLES");
                }
                break;

            // Each variable draws only its slider, in slot order; its name decides whether it is
            // shown.
            case 2: // Sliders
                if(m_CustomVariables != null && m_CustomVariables.Count > 0)
                {
                    for(m_tCount = 0; m_tCount < m_CustomVariables.Count; m_tCount++)
                    {
                        m_tNoData = false;
                        if(!string.IsNullOrEmpty(m_CustomVariables[m_tCount].m_DisplayName))
                        {
                            m_CustomVariables[m_tCount].m_Value = GUILayout.HorizontalSlider(m_CustomVariables[m_tCount].m_Value, m_CustomVariables[m_tCount].m_Min, m_CustomVariables[m_tCount].m_Max);
                        }
                    }
                }
                else
                {
                    GUILayout.Label("NO CUSTOM VARIABLES");
                }
                break;
        }
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// The console opens full screen at the origin and not compact.
    /// </summary>
    private void Init_Log()
	{
        m_Compact = false;
        m_UpdateScreen = null;

		m_DrawScreen = Draw_Log;
		ResizeLogWindow(new Rect(0,0,m_ScreenWidth,m_ScreenHeight));
	}
	/// <summary>
	/// Public so other code can place the console; the scroll viewport starts 60 units down to
	/// leave room for the title and toolbar. The content is 34 units narrower than the viewport for
	/// the scrollbar and starts at twice its height until the first repaint measures the entries.
	/// </summary>
	public void ResizeLogWindow(Rect lWindow)
	{
		m_WindowRect = lWindow;
		DoTitleBar();

        m_ScrollPos = Vector2.zero;
        m_ScrollPosRect = new Rect(m_WindowRect.x, m_WindowRect.y + 60, m_WindowRect.width, m_WindowRect.height-60);
        m_ScrollViewRect = new Rect(0, 0, m_ScrollPosRect.width-34, m_ScrollPosRect.height * 2);

        m_CalculateSize = true;
	}
	/// <summary>
	/// Draws the console through the instance with window ID 0, which skips the title bar and
	/// compact button; Draw_LogInit should set the rectangles first.
	/// </summary>
	public static void Draw_Log()
	{
		if(m_Instance!=null)
		{
			m_Instance.Draw_Log(0);
		}
	}
	public static void Draw_LogInit(Rect lWindow)
	{
		if(m_Instance!=null)
		{
			m_Instance.ResizeLogWindow(lWindow);
		}
	}
	/// <summary>
	/// The overlay window passes a positive ID, so only then are the title bar and compact toggle
	/// drawn.
	/// </summary>
	private void Draw_Log(int windowID)
	{
		if(windowID>0)
		{
			if (TopBar(Init_Menu)) return;
		
			if(m_Compact)
			{
				if(GUI.Button(m_OptionRect, "<"))
				{
					m_Compact = false;
					ResizeLogWindow(new Rect(0,0,m_ScreenWidth,m_ScreenHeight));
				}
			}
			else
			{
				if(GUI.Button(m_OptionRect, ">"))
				{
					m_Compact = true;
					// Compact mode keeps half of the longer side: on a 700x393 virtual screen the
					// console becomes 350 by about 354 units.
					if(m_ScreenHeight < m_ScreenWidth)
					{
						ResizeLogWindow(new Rect(0,0,m_ScreenWidth * 0.5f,m_ScreenHeight * 0.9f));
					}
					else
					{
						ResizeLogWindow(new Rect(0,0,m_ScreenWidth * 0.9f,m_ScreenHeight * 0.5f));
					}
				}
			}
		}

		m_ToolbarIndex = GUILayout.Toolbar(m_ToolbarIndex, m_LogToolbarLabels);
		// Switching tabs returns the scroll view to the top and asks for a new size measurement.
		if(GUI.changed)
		{
			m_ScrollPos = Vector2.zero;
			m_CalculateSize = true;
		}

		int lShownCount = 0;

		switch(m_ToolbarIndex)
		{
			case 0: // Console
				m_ScrollPos = GUI.BeginScrollView(m_ScrollPosRect, m_ScrollPos, m_ScrollViewRect);

				GUILayout.BeginArea(m_ScrollViewRect);
				GUILayout.BeginVertical();
				lShownCount = 0;
				for(int i = 0; i < m_ConsoleLog.Count; i++)
				{
					// An entry shows when its LogType bit is in m_FilterType and it shares at
					// least one page bit with m_Filter. A Warning (LogType 2, bit 4) tagged with
					// the first listed page (bit 2) shows only when m_FilterType has bit 4 and
					// m_Filter has bit 2.
					if((m_FilterType & 1 << (int)m_ConsoleLog[i].m_Type) != 0 && (m_Filter & m_ConsoleLog[i].m_Page) != 0)
					{
						m_ConsoleLog[i].Display(eLogPassage.Time);
						lShownCount++;
					}
				}
				// Content height follows the last shown entry each repaint; with nothing shown the
				// previous height is kept.
				if(Event.current.type == EventType.Repaint && lShownCount > 0)
				{
					Rect lGUIRect = GUILayoutUtility.GetLastRect();
					m_ScrollViewRect.height = lGUIRect.yMax + 4;
				}
				// Display leaves the last entry's colour in GUI.contentColor, so it is reset
				// before anything else is drawn.
				GUI.contentColor = Color.white;
				GUILayout.EndVertical();
				GUILayout.EndArea();

				GUI.EndScrollView();
				break;

			case 1: // Filter
				{
					m_ScrollPos = GUI.BeginScrollView(m_ScrollPosRect, m_ScrollPos, m_ScrollViewRect);
					GUILayout.BeginArea(m_ScrollViewRect);
					GUILayout.BeginVertical();

					GUILayout.BeginHorizontal();
					GUILayout.Label("Types:");
					if(GUILayout.Button("All"))
					{
						m_FilterType = -1;
					}
					if(GUILayout.Button("Invert"))
					{
						// -x-1 equals the bitwise complement ~x: -1 (all) becomes 0 and 5 becomes
						// -6, which flips every type bit.
						m_FilterType = -m_FilterType-1;
					}
					if(GUILayout.Button("None"))
					{
						m_FilterType = 0;
					}
					GUILayout.EndHorizontal();

					GUILayout.BeginHorizontal();
					GUILayout.Space(32);
					GUILayout.BeginVertical();

					int lValue = 0;
					// Walks the LogType values Error through Exception, 0 to 4, each owning bit 1
					// << value.
					for(LogType i = LogType.Error; i <= LogType.Exception; i++)
					{
						lValue = 1 << (int)i;
						m_FilterType = GUILayout.Toggle((m_FilterType & lValue) != 0, i.ToString())? (m_FilterType | lValue) : (m_FilterType & ~lValue);
					}

					GUILayout.EndVertical();
					GUILayout.EndHorizontal();

					GUILayout.Space(10);

					GUILayout.BeginHorizontal();
					GUILayout.Label("Pages:");
					if(GUILayout.Button("All"))
					{
						m_Filter = -1;
					}
					if(GUILayout.Button("Invert"))
					{
						m_Filter = -m_Filter-1;
					}
					if(GUILayout.Button("None"))
					{
						m_Filter = 0;
					}
					GUILayout.EndHorizontal();

					GUILayout.BeginHorizontal();
					GUILayout.Space(32);
					GUILayout.BeginVertical();

					// The Default page uses bit 0 and listed page i uses bit i + 1, matching the
					// bits set in UnityLogCallback.
					lValue = 1;
					m_Filter = GUILayout.Toggle((m_Filter & lValue) != 0, "Default")? (m_Filter | lValue) : (m_Filter & ~lValue);

					for(int i = 0; i < m_PageList.Count; i++)
					{
						lValue = 1 << (i+1);
						m_Filter = GUILayout.Toggle((m_Filter & lValue) != 0, m_PageList[i])? (m_Filter | lValue) : (m_Filter & ~lValue);
					}

					GUILayout.EndVertical();
					GUILayout.EndHorizontal();

					if(m_CalculateSize && Event.current.type == EventType.Repaint)
					{
						m_CalculateSize = false;
						Rect lGUIRect = GUILayoutUtility.GetLastRect();
						m_ScrollViewRect.height = lGUIRect.yMax + 4;
					}

					GUILayout.EndVertical();
					GUILayout.EndArea();

					GUI.EndScrollView();
				}
				break;

			// The Search tab draws nothing beyond the toolbar.
			case 2: // Search
				break;
		}

		// Only the compact console can be dragged; the full-screen one stays at the origin.
		if(m_Compact)
		{
			GUI.DragWindow();
		}
	}
	/// <summary>
	/// Adds an entry for each message unless the state is Off. Every bracketed name in the text
	/// that matches a listed page sets that page's bit; unmatched names are ignored and a message
	/// with no match goes to Default (bit 1). With pages {"Net","AI"}, "[AI][Net] lost" gets bits 4
	/// and 2, mask 6.
	/// </summary>
	private void UnityLogCallback(string condition, string stackTrace, LogType type)
	{
		if(m_State!=eBehaviors.Off)
		{
			m_tPageBits = 0;
			m_tPos = condition.IndexOf('[');
			m_tLength = 0;
			m_tPageName = "";
			while(m_tPos > -1)
			{
				m_tPos++;
				m_tLength = condition.IndexOf(']', m_tPos) - m_tPos;
				// A '[' with no later ']' ends the scan.
				if(m_tLength < 0) break;
				m_tPageName = condition.Substring(m_tPos, m_tLength);
				for(int i = 0; i < m_PageList.Count; i++)
				{
					if(m_PageList[i] == m_tPageName)
					{
						m_tPageBits |= 1 << (i + 1);
						break;
					}
				}
				// m_tPos + m_tLength is the index of the closing ']', so the next search starts
				// there.
				m_tPos = condition.IndexOf('[', m_tPos+m_tLength);
			}
			if(m_tPageBits == 0) m_tPageBits = 1;

			m_ConsoleLog.Add(new ConsoleLog(condition, stackTrace, type, m_tPageBits));
			// The cap applies only outside the editor; one removal per add keeps the count at
			// m_MaxLogs once it is reached.
			if(!Application.isEditor && m_ConsoleLog.Count > m_MaxLogs)
			{			
				m_ConsoleLog.RemoveAt(0);
			}
		}
	}

    /// <summary>
    /// The system window covers 90 percent of the width and half the height, at the origin.
    /// </summary>
    private void Init_System()
    {
        m_UpdateScreen = null;

        m_DrawScreen = Draw_System;
        m_ScrollPos = Vector2.zero;

        m_WindowRect = new Rect(0, 0, m_ScreenWidth * 0.9f, m_ScreenHeight * 0.5f);
        DoTitleBar();
    }
	/// <summary>
	/// Values are read live on every GUI event, so orientation, resolution and the joystick list
	/// stay current while the window is open.
	/// </summary>
	private void Draw_System(int windowID)
	{
		if (TopBar(Init_Menu)) return;
	
		m_ToolbarIndex = GUILayout.Toolbar(m_ToolbarIndex, m_SystemToolbarLabels);
		if(GUI.changed)
		{
			m_CalculateSize = true;
		}

		m_ScrollPos = GUILayout.BeginScrollView(m_ScrollPos);
		GUILayout.BeginHorizontal();
		GUILayout.Space(10);
		GUILayout.BeginVertical();

		switch(m_ToolbarIndex)
		{
			case 0: // Unity Application
				GUILayout.Label(string.Format("Data Path : {0}", Application.dataPath));
				GUILayout.Label(string.Format("Persistent Data Path : {0}", Application.persistentDataPath));
				GUILayout.Label(string.Format("Unity Version : {0}", Application.unityVersion));
				GUILayout.Label(string.Format("Platform Name : {0}", Application.platform.ToString()));
				GUILayout.Label(string.Format("Streamed Bytes : {0}", Application.streamedBytes));
				GUILayout.Label(string.Format("System Language : {0}", Application.systemLanguage));
				GUILayout.Label(string.Format("Genuine : {0}", Application.genuine));
				GUILayout.Label(string.Format("Level Count : {0}", Application.levelCount));
				GUILayout.Label(string.Format("Run In Background : {0}", Application.runInBackground));
				GUILayout.Label(string.Format("Web Security Enabled : {0}", Application.webSecurityEnabled));
				break;

			case 1: // System OS
				GUILayout.Label(string.Format("Device Model : {0}", SystemInfo.deviceModel));
				GUILayout.Label(string.Format("Device Name : {0}", SystemInfo.deviceName));
				GUILayout.Label(string.Format("Device Type : {0}", SystemInfo.deviceType));
				GUILayout.Label(string.Format("Device Unique Identifier : {0}", SystemInfo.deviceUniqueIdentifier));
				GUILayout.Label(string.Format("Vibration : {0}", SystemInfo.supportsVibration));
				GUILayout.Label(string.Format("Gyroscope : {0}", SystemInfo.supportsGyroscope));
				GUILayout.Label(string.Format("Accelerometer : {0}", SystemInfo.supportsAccelerometer));
				GUILayout.Label(string.Format("OS : {0}", SystemInfo.operatingSystem));
				GUILayout.Label(string.Format("System Memory Size : {0}", SystemInfo.systemMemorySize));
				GUILayout.Label(string.Format("Processor Type : {0}", SystemInfo.processorType));
				GUILayout.Label(string.Format("Processor Count : {0}", SystemInfo.processorCount));
				GUILayout.Label(string.Format("Device Orientation : {0}", Input.deviceOrientation.ToString()));
        
				string[] lJoystickNames = Input.GetJoystickNames();
				if(lJoystickNames != null && lJoystickNames.Length > 0)
				{
					for(int i = 0; i < lJoystickNames.Length; i++)
					{
						GUILayout.Label(string.Format("Joystick {0} : {1}", i.ToString(), lJoystickNames[i]));
					}
				}
				break;

			case 2: // System device
				GUILayout.Label(string.Format("Resolution : {0} x {1} @ {2}", Screen.currentResolution.width, Screen.currentResolution.height, Screen.currentResolution.refreshRate));
				GUILayout.Label(string.Format("Display : {0} x {1}", Screen.width, Screen.height));
				GUILayout.Label(string.Format("Graphics Device ID : {0}", SystemInfo.graphicsDeviceID));
				GUILayout.Label(string.Format("Graphics Device Name: {0}", SystemInfo.graphicsDeviceName));
				GUILayout.Label(string.Format("Graphics Device Vendor: {0}", SystemInfo.graphicsDeviceVendor));
				GUILayout.Label(string.Format("Graphics Device Version: {0}", SystemInfo.graphicsDeviceVersion));
				GUILayout.Label(string.Format("DPI {0}", Screen.dpi.ToString()));
				GUILayout.Label(string.Format("Orientation {0}", Screen.orientation.ToString()));
				GUILayout.Label(string.Format("Graphics Memory Size : {0}", SystemInfo.graphicsMemorySize));
				GUILayout.Label(string.Format("Shader Level : {0}", SystemInfo.graphicsShaderLevel));
				GUILayout.Label(string.Format("Max Texture Size : {0}", SystemInfo.maxTextureSize));
				GUILayout.Label(string.Format("Render Textures : {0}", SystemInfo.supportsRenderTextures));
				GUILayout.Label(string.Format("Shadows : {0}", SystemInfo.supportsShadows));
				GUILayout.Label(string.Format("Image Effects : {0}", SystemInfo.supportsImageEffects));
				GUILayout.Label(string.Format("Stencil : {0}", SystemInfo.supportsStencil));
				GUILayout.Label(string.Format("Sparse Textures : {0}", SystemInfo.supportsSparseTextures));
				GUILayout.Label(string.Format("Render To Cubemap : {0}", SystemInfo.supportsRenderToCubemap));
				GUILayout.Label(string.Format("Speaker Mode : {0}", AudioSettings.speakerMode));
				break;
		}

		GUILayout.EndVertical();
		GUILayout.EndHorizontal();

		GUILayout.EndScrollView();

		GUI.DragWindow();
	}

    /// <summary>
    /// Keeps the window position from the previous screen and sets it to half the virtual screen in
    /// each direction.
    /// </summary>
    private void Init_Application()
    {
        m_UpdateScreen = null;

        m_DrawScreen = Draw_Application;
        m_ScrollPos = Vector2.zero;

        m_WindowRect.width = m_ScreenWidth * 0.5f;
        m_WindowRect.height = m_ScreenHeight * 0.5f;
        DoTitleBar();
    }
	private void Draw_Application(int windowID)
	{
		if (TopBar(Init_Menu)) return;

		m_ToolbarIndex = GUILayout.Toolbar(m_ToolbarIndex, m_ApplicationToolbarLabels);
		if(GUI.changed)
		{
			m_CalculateSize = true;
		}

		m_ScrollPos = GUILayout.BeginScrollView(m_ScrollPos);

		// A page stays null until ApplicationData first writes to it.
		if(m_ApplicationList[m_ToolbarIndex] == null)
		{
			GUILayout.Label("NO DATA!");
		}
		else
		{
			for(int i = 0; i < m_ApplicationList[m_ToolbarIndex].Count; i++)
			{
				GUILayout.Label(m_ApplicationList[m_ToolbarIndex][i]);
			}
		}

		GUILayout.EndScrollView();

		GUI.DragWindow();
	}
	/// <summary>
	/// Creates a page's list on first write, so a page with no data shows the NO DATA label.
	/// </summary>
	private void _ApplicationData(int lPage, string lData)
	{
		if(lPage < m_ApplicationList.Length)
		{
			if(m_ApplicationList[lPage] == null)
			{
				m_ApplicationList[lPage] = new List<string>();
			}
			m_ApplicationList[lPage].Add(lData);
		}
	}

    /// <summary>
    /// Slot 0 of the selection list stands for the root level; HierarchyRefresh clears it and
    /// rebuilds the root list.
    /// </summary>
    private void Init_Hierarchy()
    {
        m_UpdateScreen = null;

        m_DrawScreen = Draw_Hierarchy;
        m_WindowRect.width = m_ScreenWidth * 0.75f;
        m_WindowRect.height = m_ScreenHeight * 0.75f;
        DoTitleBar();

        m_HierarchySelection = new List<Transform>(8);
        m_HierarchySelection.Add(null); // -> Transform 0
        HierarchyRefresh();
    }
    /// <summary>
    /// Shows the selected transform's details above a list of scene roots; inactive objects are
    /// drawn red. Only one root is expanded at a time because slot 0 holds a single transform.
    /// </summary>
    private void Draw_Hierarchy(int windowID)
    {
        if (TopBar(Init_Menu)) return;

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Refresh", GUILayout.Height(40))) { HierarchyRefresh(); }
        m_HierarchyTransformLocal = GUILayout.Toggle(m_HierarchyTransformLocal, "Local Transform", GUILayout.Height(32));
        GUILayout.EndHorizontal();

        HierarchyDisplayTransform(m_SelectedTransform);

        GUILayout.Box("", "Line", GUILayout.Height(2));

        m_ScrollPos = GUILayout.BeginScrollView(m_ScrollPos);
        for(m_tCount = 0; m_tCount < m_RootTransformList.Count; m_tCount++)
        {
			if(!m_RootTransformList[m_tCount].gameObject.activeSelf)
			{
				GUI.color = Color.red;
			}
            else
            {
				GUI.color = Color.white;
            }
            // Unticking an expanded root collapses it but leaves it selected in the detail panel;
            // ticking another root replaces slot 0 and selects it.
            if (m_HierarchySelection[0] == m_RootTransformList[m_tCount])
            {
                m_tNoData = GUILayout.Toggle(true, m_RootTransformList[m_tCount].name, GUILayout.Height(32));
				if(m_tNoData == false)
				{
					m_HierarchySelection[0] = null;
				}
				else
				if(m_RootTransformList[m_tCount].childCount > 0)
                {
                    Draw_Children(m_HierarchySelection[0], 1);
                }
            }
            else
            {
                m_tNoData = GUILayout.Toggle(false, m_RootTransformList[m_tCount].name, GUILayout.Height(32));
                if(m_tNoData)
				{
					m_HierarchySelection[0] = m_RootTransformList[m_tCount];
                    m_SelectedTransform = m_HierarchySelection[0];
				}
			}
        }
        GUILayout.EndScrollView();

        GUI.DragWindow();
    }
    /// <summary>
    /// Recurses one level per expanded child: depth n reads and writes slot n of
    /// m_HierarchySelection, adding a slot the first time that depth is opened. Deeper slots keep
    /// earlier picks, which show as expanded again only when the same transform appears there.
    /// </summary>
    private void Draw_Children(Transform lRoot, int lLevel)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Space(20);
        GUILayout.BeginVertical();
        {
			Transform lTransform;
			for(int i = 0; i < lRoot.childCount; i++)
			{
				lTransform = lRoot.GetChild(i);
				if(lTransform != null)
				{
					if(!lTransform.gameObject.activeSelf)
					{
						GUI.color = Color.red;
					}
					else
					{
						GUI.color = Color.white;
					}

					if(lLevel < m_HierarchySelection.Count && m_HierarchySelection[lLevel] == lTransform)
					{
						if(GUILayout.Toggle(true, lTransform.name, GUILayout.Height(32)) == false)
						{
							m_HierarchySelection[lLevel] = null;
						}
						else
						{
							Draw_Children(m_HierarchySelection[lLevel], lLevel+1);
						}
					}
					else
					{
						if(GUILayout.Toggle(false, lTransform.name, GUILayout.Height(32)))
						{
							if(lLevel>=m_HierarchySelection.Count)
							{
								m_HierarchySelection.Add(lTransform);
							}
							else
							{
								m_HierarchySelection[lLevel] = lTransform;
							}
							m_SelectedTransform = lTransform;
						}
					}
				}
			}
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
		// The colour is reset because rows above may have left it red.
		GUI.color = Color.white;
    }
    /// <summary>
    /// Draws an active toggle that writes activeSelf back on every GUI event, then either local or
    /// world position and rotation, the local scale and, when the object has a MeshRenderer with a
    /// main texture, a 100-unit preview near the window's right edge.
    /// </summary>
    private void HierarchyDisplayTransform(Transform lTransform)
    {
		if(lTransform!=null)
		{
			lTransform.gameObject.SetActive(GUILayout.Toggle(lTransform.gameObject.activeSelf, lTransform.name));
			if(m_HierarchyTransformLocal)
			{
				GUILayout.Label(string.Format("  localPos {0}", lTransform.localPosition.ToString("f3")));
				GUILayout.Label(string.Format("  localRot {0}", lTransform.localRotation.eulerAngles.ToString("f3")));
			}
			else
			{
				GUILayout.Label(string.Format("  WorldPos {0}", lTransform.position.ToString("f3")));
				GUILayout.Label(string.Format("  WorldRot {0}", lTransform.rotation.eulerAngles.ToString("f3")));
			}
			GUILayout.Label(string.Format("  localScale    {0}", lTransform.localScale.ToString("f3")));
            
            MeshRenderer lRender = lTransform.GetComponent<MeshRenderer>();
            if(lRender != null && lRender.material != null && lRender.material.mainTexture != null)
            {
                GUI.DrawTexture(new Rect(m_WindowRect.width-100, 80, 100, 100), lRender.material.mainTexture);
            }
		}
    }
    /// <summary>
    /// FindObjectsOfType returns only active objects, so roots deactivated later stay listed, drawn
    /// red, until the next refresh.
    /// </summary>
    private void HierarchyRefresh()
    {
		m_ScrollPos = Vector2.zero;
        m_HierarchySelection[0] = null;
        m_SelectedTransform = null;
		Transform[] lAllTransforms = FindObjectsOfType<Transform>();
        m_RootTransformList = new List<Transform>();
		for(int i = 0; i < lAllTransforms.Length; i++)
		{
			if(lAllTransforms[i].parent == null)
            {
                m_RootTransformList.Add(lAllTransforms[i]);
            }
		}
    }

    /// <summary>
    /// Builds both chains in a fixed order: Update_HelperStart first, each chosen helper next,
    /// Update_HelperFinish last. The helpers check m_Timeleft before Update_HelperFinish takes off
    /// a second, so they all refresh in the same frame about once a second; counters are reset so
    /// the first sample covers a fresh second.
    /// </summary>
    private void Init_Helpers()
    {
        m_CalculateSize = true;
        m_WindowRect.width = 260;
        DoTitleBar();

        m_UpdateScreen = Update_HelperStart;
        m_DrawScreen = Draw_Helpers;

        m_DrawSubScreen = null;

        m_fpsCurrentString = "";
        m_fpsMinString = "";
        m_fpsAverageString = "";
        m_MinFPS = 100.0f;
        m_Timeleft = 0.0f;
        m_Frames = 0;
        m_FPSTotal = 0.0f;
        m_FPSCount = 0;

        if (m_FPS)
        {
            m_UpdateScreen += Update_HelperFPS;
            m_DrawSubScreen += Draw_HelpersFPS;
        }

        if(m_TimeControls)
		{
			m_DrawSubScreen += Draw_HelpersTimeControls;
		}

        if (m_GameTime)
        {
            m_UpdateScreen += Update_HelpersGameTime;
            m_DrawSubScreen += Draw_HelpersGameTime;
        }

        if (m_Memory)
        {
            m_UpdateScreen += Update_HelperMemory;
            m_DrawSubScreen += Draw_HelpersMemory;
        }

        if(m_Position)
        {
            m_DrawSubScreen += Draw_HelpersPosition;
        }

        if(m_Timer)
        {
            m_DrawSubScreen += Draw_HelpersTimers;
        }

        if(m_Custom)
        {
            m_DrawSubScreen += Draw_HelpersCustom;
        }

        if(m_Screenshot)
		{
			m_DrawSubScreen += Draw_HelpersScreenshot;
		}
        m_UpdateScreen += Update_HelperFinish;
    }
    /// <summary>
    /// Unscaled time keeps the frame rate correct while the time controls slow or pause the game.
    /// </summary>
    private void Update_HelperStart()
    {
        m_Frames++;
        m_Timeleft += Time.unscaledDeltaTime;
    }
    private void Update_HelperFinish()
    {
        Update_HelperEnd();
    }
    /// <summary>
    /// Subtracting one second instead of zeroing keeps the surplus: 1.02 s leaves 0.02 s toward the
    /// next sample.
    /// </summary>
    private bool Update_HelperEnd()
    {
		if(m_Timeleft >= 1.0f)
		{
			m_Timeleft--;
			return true;
		}
		return false;
    }

	/// <summary>
	/// DoTitleBar inside Init_Menu resets the tab index, so the Helper tab is selected after it.
	/// </summary>
	private void Draw_ExitHelpers()
	{
		Init_Menu();
		m_ToolbarIndex = 1;
	}
	/// <summary>
	/// Draws the helper panels stacked under the title bar and measures the window height on the
	/// next repaint after opening.
	/// </summary>
	private void Draw_Helpers(int windowID)
    {
		if(TopBar(Draw_ExitHelpers)) return;

		m_DrawSubScreen();

        if (m_CalculateSize && Event.current.type == EventType.Repaint)
        {
            m_CalculateSize = false;
            Rect lGUIRect = GUILayoutUtility.GetLastRect();
            if (m_WindowRect.height == 0)
            {
                m_WindowRect.height = lGUIRect.yMax + 4;
                m_WindowRect.y = (m_ScreenHeight - m_WindowRect.height) / 2;
            }
            else
            {
                m_WindowRect.height = lGUIRect.yMax + 4;
            }
        }

        GUI.DragWindow();
    }
    private void Update_HelperFPS()
    {
        if (m_Timeleft >= 1.0f)
        {
            // Frames divided by elapsed unscaled time: 61 frames over 1.02 s gives 59.8. The
            // average is the mean of these once-a-second samples.
            float lFPS = m_Frames / m_Timeleft;
            if (lFPS < m_MinFPS)
            {
                m_MinFPS = lFPS;
            }
            if(lFPS > m_MaxFPS)
            {
                m_MaxFPS = lFPS;
            }
            m_FPSCount++;
            m_FPSTotal += lFPS;
            m_fpsCurrentString = string.Format("{0}", lFPS.ToString("f1"));
            m_fpsMinString = string.Format("{0}", m_MinFPS.ToString("f1"));
            m_fpsMaxString = string.Format("{0}", m_MaxFPS.ToString("f1"));
            m_fpsAverageString = string.Format("{0}", (m_FPSTotal / m_FPSCount).ToString("f1"));
            m_Frames = 0;
        }
    }
    /// <summary>
    /// Current, minimum, average and maximum appear left to right in white, red, yellow and green.
    /// </summary>
    private void Draw_HelpersFPS()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(m_fpsCurrentString);
        GUI.color = Color.red;
        GUILayout.Label(m_fpsMinString);
        GUI.color = Color.yellow;
        GUILayout.Label(m_fpsAverageString);
        GUI.color = Color.green;
        GUILayout.Label(m_fpsMaxString);
        GUILayout.EndHorizontal();
        GUI.color = Color.white;
    }
    private void Draw_HelpersTimeControls()
    {
        // A step set by ">I" runs the game at normal speed until the frame count passes the
        // marker, then pauses it; this check runs only while the panel is being drawn.
        if(m_TimeStep > 0 && Time.frameCount > m_TimeStep)
        {
            m_TimeStep = 0;
            Time.timeScale = 0;
        }
        GUILayout.BeginHorizontal();
        // Shows the time scale as a whole percentage; 0.015 from the slow button shows as 1.
        GUILayout.Label(string.Format("{0}", ((int)(100 * Time.timeScale)).ToString()), GUILayout.Width(32));
        if (GUILayout.Button("<", GUILayout.Width(32), GUILayout.Height(32)))
        {
            Time.timeScale = 0.015f;
        }
        if (GUILayout.Button(">", GUILayout.Width(30), GUILayout.Height(32)))
        {
            Time.timeScale = 1;
        }
        if (GUILayout.Button("II", GUILayout.Width(30), GUILayout.Height(32)))
        {
            Time.timeScale = 0;
        }
        if (GUILayout.Button(">I", GUILayout.Width(30), GUILayout.Height(32)))
        {
            m_TimeStep = Time.frameCount;
            Time.timeScale = 1;
        }

        if (GUILayout.Button("x2", GUILayout.Width(30), GUILayout.Height(32)))
        {
            Time.timeScale = 2;
        }

        if (GUILayout.Button("x4", GUILayout.Width(30), GUILayout.Height(32)))
        {
            Time.timeScale = 4;
        }

        if (GUILayout.Button("x8", GUILayout.Width(30), GUILayout.Height(32)))
        {
            Time.timeScale = 8;
        }
        GUILayout.EndHorizontal();

        // This runs after the buttons, so its range reaches x8 to keep what they set.
        Time.timeScale = GUILayout.HorizontalSlider(Time.timeScale, 0, 8);
    }

    /// <summary>
    /// Refreshes once a second: seconds since startup, and seconds since the stopwatch button was
    /// last pressed.
    /// </summary>
    private void Update_HelpersGameTime()
    {
        if(m_Timeleft >= 1.0f)
        {
            m_GameTimeString = string.Format("Boot:{0}", Time.realtimeSinceStartup.ToString("f2"));
            m_GameTimeString2 = (Time.realtimeSinceStartup - m_GameDateTime).ToString("f2");
        }
    }
    private void Draw_HelpersGameTime()
    {
        GUILayout.Box("", "Line", GUILayout.Height(2));
        GUILayout.BeginHorizontal();
        GUILayout.Label(m_GameTimeString);
        if (GUILayout.Button(m_GameTimeString2, GUILayout.Width(100), GUILayout.Height(32)))
        {
            m_GameDateTime = Time.realtimeSinceStartup;
        }
        GUILayout.EndHorizontal();
    }
    /// <summary>
    /// Converts bytes to mebibytes by dividing by 1048576, shown as used over reserved for the Mono
    /// heap and for all allocations.
    /// </summary>
    private void Update_HelperMemory()
    {
        if (m_Timeleft >= 1.0f)
        {
			m_MemString1 = string.Format("Mono: {0}/{1}", ((Int64)(Profiler.GetMonoUsedSize()) / 1048576.0f).ToString("f2"), ((Int64)(Profiler.GetMonoHeapSize()) / 1048576.0f).ToString("f2"));
			m_MemString2 = string.Format("Total: {0}/{1}", ((Int64)(Profiler.GetTotalAllocatedMemory()) / 1048576.0f).ToString("f2"), ((Int64)(Profiler.GetTotalReservedMemory()) / 1048576.0f).ToString("f2"));
        }
    }
    private void Draw_HelpersMemory()
    {
        GUILayout.Box("", "Line", GUILayout.Height(2));
        GUILayout.Label(m_MemString1);
        GUILayout.Label(m_MemString2);
    }
    /// <summary>
    /// Input.mousePosition counts y from the bottom, so it is subtracted from the height to get a
    /// top-origin position; the centre line also takes off half the width and height.
    /// </summary>
    private void Draw_HelpersPosition()
    {
        GUILayout.Box("", "Line", GUILayout.Height(2));
        GUILayout.Label(string.Format("TOP: X:{0} Y:{1}", Input.mousePosition.x, m_ScreenHeight - Input.mousePosition.y));
        GUILayout.Label(string.Format("CENTER: X:{0} Y:{1}", Input.mousePosition.x - m_ScreenWidth / 2, m_ScreenHeight - Input.mousePosition.y - m_ScreenHeight / 2));
        GUILayout.Label(string.Format("TOUCHES: {0}", Input.touchCount.ToString()));
        GUILayout.Label(string.Format("ACC: X:{0} Y:{1}", Input.acceleration.x.ToString("f2"), Input.acceleration.y.ToString("f2")));
    }
    /// <summary>
    /// Only timers that have finished at least once have text to show; with none, a placeholder
    /// line appears.
    /// </summary>
    private void Draw_HelpersTimers()
    {
        GUILayout.Box("", "Line", GUILayout.Height(2));

		m_tNoData = true;
		if(m_CodeTimer!=null)
        {
			for(int i = 0; i < m_CodeTimer.Count; i++)
			{
				if(m_CodeTimer[i].m_DisplayString != "")
				{
					GUILayout.Label(string.Format("T{0}:{1}", i.ToString(), m_CodeTimer[i].m_DisplayString));
					m_tNoData = false;
				}
			}
        }
        
		if(m_tNoData == true)
		{
			GUILayout.Label("~ NO CODE TIMERS ~");
		}
    }
    /// <summary>
    /// Lines carry their slot number, so C2 is the text set at index 2; empty slots are skipped.
    /// </summary>
    private void Draw_HelpersCustom()
    {
        GUILayout.Box("", "Line", GUILayout.Height(2));

		m_tNoData = true;
		if(m_CustomText!=null)
        {
			for(int i = 0; i < m_CustomText.Count; i++)
			{
				if(!string.IsNullOrEmpty(m_CustomText[i]))
				{
					GUILayout.Label(string.Format("C{0}:{1}", i.ToString(), m_CustomText[i]));
					m_tNoData = false;
				}
			}
        }
        
		if(m_tNoData == true)
		{
			GUILayout.Label("~ NO CUSTOM TEXT ~");
		}
    }

    /// <summary>
    /// Each button passes its size multiplier to the capture, so x2 saves an image twice the screen
    /// resolution.
    /// </summary>
    private void Draw_HelpersScreenshot()
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Take x1", GUILayout.Height(32)))
        {
            HelpersInitScreenshot(1);
        }

        if (GUILayout.Button("Take x2", GUILayout.Height(32)))
        {
            HelpersInitScreenshot(2);
        }

        if (GUILayout.Button("Take x4", GUILayout.Height(32)))
        {
            HelpersInitScreenshot(4);
        }
        GUILayout.EndHorizontal();
    }
    /// <summary>
    /// Hides the overlay and swaps in a three-step update sequence: wait for the next frame,
    /// capture, wait one more frame, then restore the saved screen and update chain.
    /// </summary>
    private void HelpersInitScreenshot(int lScale)
    {
        m_ScaleScreenshot = lScale;
        m_OldDrawScreen = m_DrawScreen;
        m_DrawScreen = null;
        m_OldUpdateScreen = m_UpdateScreen;

        m_TimeStep = Time.frameCount;

        m_UpdateScreen = HelpersScreenshotStart;
    }
    private void HelpersScreenshotStart()
    {
        // Waiting until the frame after the click means the overlay, already removed from
        // m_DrawScreen, is absent from the captured frame.
        if (Time.frameCount > m_TimeStep)
        {
            // The tick count makes each file name distinct, so repeated captures do not overwrite
            // each other.
            Application.CaptureScreenshot(string.Format("Screenshot{0}.png", System.DateTime.Now.Ticks.ToString()), m_ScaleScreenshot);
            m_TimeStep = Time.frameCount;

            m_UpdateScreen = HelpersScreenshotEnd;
        }

    }
    private void HelpersScreenshotEnd()
    {
        // Restores one frame after the capture request, so the overlay stays hidden through the
        // frame being captured.
        if (Time.frameCount > m_TimeStep)
        {
            m_TimeStep = 0;
            m_DrawScreen = m_OldDrawScreen;
            m_UpdateScreen = m_OldUpdateScreen;
        }
    }

	/// <summary>
	/// Creates five timers on first use; an index of 5 or more is ignored, and starting a running
	/// timer restarts it.
	/// </summary>
	protected void _StartTimer(int lTimerIndex)
	{
		if(m_CodeTimer == null)
		{
			m_CodeTimer = new List<CodeTimer>();
			for(int i = 0; i < 5; i++)
			{
				m_CodeTimer.Add(new CodeTimer());
			}
		}

		if(lTimerIndex < m_CodeTimer.Count)
		{
			m_CodeTimer[lTimerIndex].m_Time = Time.realtimeSinceStartup;
			m_CodeTimer[lTimerIndex].m_TimerStarted = true;
		}
	}

	/// <summary>
	/// Has an effect only for a started timer. The elapsed time is shown in milliseconds with six
	/// decimals: a start at 10.000 s and end at 10.0125 s shows "12.500000".
	/// </summary>
	protected void _EndTimer(int lTimerIndex)
	{
		if(m_CodeTimer != null && lTimerIndex < m_CodeTimer.Count && m_CodeTimer[lTimerIndex].m_TimerStarted)
		{
			m_CodeTimer[lTimerIndex].m_DisplayString = ((Time.realtimeSinceStartup-m_CodeTimer[lTimerIndex].m_Time) * 1000).ToString("f6");
			m_CodeTimer[lTimerIndex].m_TimerStarted = false;
		}
	}

	/// <summary>
	/// Creates six empty slots on first use.
	/// </summary>
	protected int _CustomText(int lIndex, string lText)
	{
		if(m_CustomText==null)
		{
			m_CustomText = new List<string>() { "", "", "", "", "", "" };
		}
		if(lIndex < m_CustomText.Count)
		{
			m_CustomText[lIndex] = lText;
			return lIndex;
		}
		return 0;
	}

	/// <summary>
	/// Creates 32 slots on first use. With index -1 the scan has no break, so the highest free slot
	/// wins: the first call gets 31 and the next 30; with all slots taken -1 is returned and
	/// nothing is written. An explicit index overwrites that slot, and an index of 32 or more is
	/// returned without being written.
	/// </summary>
	protected int _AddFunction(int lIndex, string lName, CustomFunctionCallback lCallback)
	{
        if(m_CustomFunctions == null)
        {
            m_CustomFunctions = new List<CustomFunction>();
            for(int i = 0; i < 32; i++)
            {
                m_CustomFunctions.Add(new CustomFunction());
            }
        }

		if(lIndex == -1)
		{
			for(int i = 0; i < 32; i++)
			{
				if(m_CustomFunctions[i].m_Callback == null)
				{
					lIndex = i;
				}
			}
		}

		if(lIndex != -1 && lIndex < m_CustomFunctions.Count)
		{
			m_CustomFunctions[lIndex].m_DisplayName = lName;
			m_CustomFunctions[lIndex].m_Callback = lCallback;
		}

		return lIndex;
	}
	/// <summary>
	/// Clearing both fields frees the slot for automatic placement and hides its button.
	/// </summary>
	protected void _RemoveFunction(int lIndex)
	{
		if(m_CustomFunctions != null && lIndex >= 0 && lIndex < m_CustomFunctions.Count)
		{
            m_CustomFunctions[lIndex].m_DisplayName = "";
			m_CustomFunctions[lIndex].m_Callback = null;
		}
	}

	/// <summary>
	/// Same placement rules as _AddFunction over its own 32 slots; the stored state is what the
	/// toggle shows until the user changes it.
	/// </summary>
	protected int _AddToggle(int lIndex, string lName, bool lState, CustomToggleCallback lCallback)
	{
        if(m_CustomToggles == null)
        {
            m_CustomToggles = new List<CustomToggles>();
            for(int i = 0; i < 32; i++)
            {
                m_CustomToggles.Add(new CustomToggles());
            }
        }

		if(lIndex == -1)
		{
			for(int i = 0; i < 32; i++)
			{
				if(m_CustomToggles[i].m_Callback == null)
				{
					lIndex = i;
				}
			}
		}

		if(lIndex != -1 && lIndex < m_CustomToggles.Count)
		{
			m_CustomToggles[lIndex].m_DisplayName = lName;
			m_CustomToggles[lIndex].m_State = lState;
			m_CustomToggles[lIndex].m_Callback = lCallback;
		}

		return lIndex;
	}
	protected void _RemoveToggle(int lIndex)
	{
		if(m_CustomToggles != null && lIndex >= 0 && lIndex < m_CustomToggles.Count)
		{
            m_CustomToggles[lIndex].m_DisplayName = "";
			m_CustomToggles[lIndex].m_Callback = null;
		}
	}

	/// <summary>
	/// Sixteen slots, created on first use; a slot is free while its name is empty, and with index
	/// -1 the highest free slot wins.
	/// </summary>
	public int _CustomVariable(int lIndex, string lText, ref float lValue, float lMin, float lMax)
	{
        if(m_CustomVariables == null)
        {
            m_CustomVariables = new List<CustomVariables>();
            for(int i = 0; i < 16; i++)
            {
                m_CustomVariables.Add(new CustomVariables());
            }
        }

		if(lIndex == -1)
		{
			for(int i = 0; i < 16; i++)
			{
				if(string.IsNullOrEmpty(m_CustomVariables[i].m_DisplayName))
				{
					lIndex = i;
				}
			}
		}

		if(lIndex != -1 && lIndex < m_CustomVariables.Count)
		{
			m_CustomVariables[lIndex].m_DisplayName = lText;
			m_CustomVariables[lIndex].m_Min = lMin;
			m_CustomVariables[lIndex].m_Max = lMax;
			m_CustomVariables[lIndex].m_Value = lValue;
		}

		return lIndex;
	}

	/// <summary>
	/// Bars are a 128th of the window width, so the 128 samples span the window: a 700-unit virtual
	/// screen gives a 560-unit window and 4-unit bars. The graph height is the window height less
	/// 130 units for the title, toolbar, toggle and label.
	/// </summary>
	private void Init_Profiler()
	{
		Profiler_Init();

        m_UpdateScreen = null;

		m_DrawScreen = Draw_Profiler;
		m_ScrollPos = Vector2.zero;

		m_WindowRect.width = m_ScreenWidth * 0.8f;
		m_WindowRect.height = m_ScreenHeight * 0.3f;
		DoTitleBar();

		m_BarWidth = (int)(m_WindowRect.width / 128);
        m_SectionHeight = m_WindowRect.height-130;
	}
	/// <summary>
	/// Each graph walks the ring backward from m_ProfilerIndex, wrapping at 0, so every sample is
	/// drawn once. The maximum found in this pass sets the scale and label for the next pass; the
	/// Other tab draws no graph.
	/// </summary>
	private void Draw_Profiler(int windowID)
	{
		if(TopBar(Init_Menu)) return;

		m_ToolbarIndex = GUILayout.Toolbar(m_ToolbarIndex, m_ProfilerToolbarLabels);
		bool lProfiler = GUILayout.Toggle(m_Profiler, "Record", GUILayout.Width(m_ButtonHalf));
		if(m_Profiler != lProfiler)
		{
			m_Profiler = lProfiler;
		}

		switch(m_ToolbarIndex)
		{
			case 0:
                // FPS here is derived from the largest delta time in the last pass, so it shows
                // the slowest frame in the window.
                GUILayout.Label(string.Format("Delta Time = {0} ---- FPS = {1}", m_SectionMax.ToString("f4"), (1.0f/m_SectionMax).ToString("f1")));
                GUILayout.Space(m_SectionHeight);
				
				GUILayout.BeginHorizontal();
				int lIndex = m_ProfilerIndex;
				m_SectionMax = 0;
				for(int i = 0; i < m_ProfilerFrames.Length; i++)
				{
					GUILayout.Box("", "Bar1", GUILayout.Width(m_BarWidth), GUILayout.Height(-m_ProfilerFrames[lIndex]*m_SectionScale));

                    if(m_ProfilerFrames[lIndex] > m_SectionMax)
                    {
                        m_SectionMax = m_ProfilerFrames[lIndex];
                    }
					lIndex--;
					if(lIndex<0) lIndex = m_ProfilerFrames.Length-1;
				}
				GUILayout.EndHorizontal();
                m_SectionScale = 1.0f / m_SectionMax * m_SectionHeight;
				break;

			case 1:
				GUILayout.Label(string.Format("Max Render Time = {0}", m_SectionRenderMax.ToString("f4")));
                GUILayout.Space(m_SectionHeight);
				
				GUILayout.BeginHorizontal();
				 lIndex = m_ProfilerIndex;
				m_SectionRenderMax = 0;
				for(int i = 0; i < m_ProfilerRenderFrames.Length; i++)
				{
					GUILayout.Box("", "Bar1", GUILayout.Height(-m_ProfilerRenderFrames[lIndex]*m_SectionRenderScale));

                    if(m_ProfilerRenderFrames[lIndex] > m_SectionRenderMax)
                    {
                        m_SectionRenderMax = m_ProfilerRenderFrames[lIndex];
                    }
					lIndex--;
					if(lIndex<0) lIndex = m_ProfilerRenderFrames.Length-1;
				}
				GUILayout.EndHorizontal();
                m_SectionRenderScale = 1.0f / m_SectionRenderMax * m_SectionHeight;
				break;
		}

		GUI.DragWindow();
	}
	/// <summary>
	/// Allocates both rings once; later calls keep the samples already recorded.
	/// </summary>
	private void Profiler_Init()
	{
		if(m_ProfilerFrames == null)
		{
			m_ProfilerFrames = new float[128];
			m_ProfilerRenderFrames = new float[128];
		}
	}
	/// <summary>
	/// Time.deltaTime follows the time scale, so slowed or paused play records smaller or zero
	/// samples.
	/// </summary>
	private void ProfilerRecord()
	{
		m_ProfilerFrames[m_ProfilerIndex] = Time.deltaTime;
        m_ProfilerIndex++;
		if(m_ProfilerIndex>=m_ProfilerFrames.Length) m_ProfilerIndex = 0;
    }

    /// <summary>
    /// Only a Passive instance changes state. Off drops the console list and the user slots, and
    /// UnityLogCallback then ignores messages because it checks the state first.
    /// </summary>
    private void _State(eBehaviors lState)
    {
        if(m_State == eBehaviors.Passive)
        {
            m_State = lState;
            switch(m_State)
            {
                case eBehaviors.On:
                    Init_Initial();
                    break;

                case eBehaviors.Off:
                    m_CodeTimer = null;
                    m_CustomText = null;
                    m_CustomFunctions = null;
                    m_CustomToggles = null;
                    m_ConsoleLog = null;
                    break;
            }
        }
    }

    /// <summary>
    /// Scales only when the screen is wider than the target: a 1920x1080 screen at 700 gets a scale
    /// of about 2.743, giving a 700 by 393 virtual screen. Narrower screens keep scale 1 and their
    /// real size.
    /// </summary>
    private void ScreenMatrix()
    {
        if (Screen.width > m_ScreenScaleWidth)
        {
            m_tScale = new Vector3((float)Screen.width / m_ScreenScaleWidth, (float)Screen.width / m_ScreenScaleWidth, 1.0f);
            m_ScreenWidth = (int)(Screen.width / m_tScale.x);
            m_ScreenHeight = (int)(Screen.height / m_tScale.y);
        }
        else
        {
            m_tScale = Vector3.one;
            m_ScreenWidth = Screen.width;
            m_ScreenHeight = Screen.height;
        }
        m_tMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, m_tScale);
    }

    /// <summary>
    /// Builds the title-bar rectangles relative to the window: the exit button fills the top-right
    /// 40x40, the option button sits left of it, and the minimise button sits at x 160, so it ends
    /// at the right edge of the 200-wide collapsed bar.
    /// </summary>
    private void DoTitleBar()
	{
		m_TitleRect.x = 0;
		m_TitleRect.y = 0;
		m_TitleRect.width = m_WindowRect.width;
		m_TitleRect.height = 40;

        m_ExitRect.x = m_WindowRect.width - 40;
		m_ExitRect.y = 0;
		m_ExitRect.width = 40;
		m_ExitRect.height = m_TitleRect.height;

        m_OptionRect = m_ExitRect;
        m_OptionRect.x -= m_ExitRect.width;

        m_MinimumRect = m_ExitRect;
		m_MinimumRect.x = 200 - m_MinimumRect.width;

        // Resetting here means every screen change starts its toolbar on the first tab.
        m_ToolbarIndex = 0;
        m_SubToolbarIndex = 0;
    }

	/// <summary>
	/// Returns true when minimise or exit was pressed, and the caller must stop drawing because the
	/// screen or window state has changed. Minimising copies the window position into the 200-wide
	/// collapsed bar.
	/// </summary>
	private bool TopBar(CustomFunctionCallback lExitCallback)
	{
		GUILayout.Box(m_MoonBugVersion, GUILayout.Height(40));
		if(GUI.Button(m_MinimumRect, "^"))
        {
            m_Minimum = true;
			m_MinimumWindowRect.x = m_WindowRect.x;
			m_MinimumWindowRect.y = m_WindowRect.y;
			m_MinimumWindowRect.width = 200;
			m_MinimumWindowRect.height = m_MinimumRect.height;
            return true;
        }
        else
        if (GUI.Button(m_ExitRect, "X"))
        {
			lExitCallback();
            return true;
        }
		return false;
	}
    /// <summary>
    /// Restoring copies the bar's position back, so dragging the collapsed bar also moves the full
    /// window.
    /// </summary>
    private void TopBarMinimum(int windowID)
    {
    	GUILayout.Box(m_MoonBugVersion, GUILayout.Height(40));
        if (GUI.Button(m_MinimumRect, "^"))
        {
            m_Minimum = false;
			m_WindowRect.x = m_MinimumWindowRect.x;
			m_WindowRect.y = m_MinimumWindowRect.y;
        }
        GUI.DragWindow();
    }

}

// Stand-in for NGUI, the UI library the game's screens are built with: the widgets, panels, buttons, layout
// helpers and event delegates the game calls. Nothing is drawn; EngineHost.ScreenText lists the active panels
// with their labels and buttons.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>Where an edge sits: at relative (0 the target's left or bottom, 1 its right or top) plus absolute pixels.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	[SerializeField] protected float mAlpha = 1f;

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);

	public virtual float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// <summary>Places the edges by their anchors; nothing has a size or is drawn here, so nothing moves.</summary>
	public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIPanel : UIRect
{
	[SerializeField] int mDepth;
	/// <summary>The clipped area: its centre (x, y) and size (z, w), in the panel's space.</summary>
	[SerializeField] Vector4 mClipRange;
	[SerializeField] Vector2 mClipOffset;

	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>A scroll view moves its panel and takes the move off this, so the clipped area stays in place.</summary>
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	/// <summary>The clipped area with the offset taken in: its centre (x, y) and size (z, w).</summary>
	public Vector4 finalClipRegion { get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); } }

	/// <summary>The corners of the clipped area in the world: bottom left, top left, top right, bottom right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x0 = mClipOffset.x + mClipRange.x - mClipRange.z * 0.5f, x1 = x0 + mClipRange.z;
			float y0 = mClipOffset.y + mClipRange.y - mClipRange.w * 0.5f, y1 = y0 + mClipRange.w;
			return new[] { transform.TransformPoint(new Vector3(x0, y0, 0f)), transform.TransformPoint(new Vector3(x0, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y1, 0f)), transform.TransformPoint(new Vector3(x1, y0, 0f)) };
		}
	}
}

public class UIProgressBar : UIWidget
{
	[SerializeField] protected float mValue = 1f;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return mValue; }
		set
		{
			float lValue = Mathf.Clamp01(value);
			if (lValue == mValue) return;
			mValue = lValue;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar { }

/// <summary>A sprite sheet; nothing is drawn here, so it holds nothing.</summary>
public class UIAtlas : MonoBehaviour { }

/// <summary>Runs its onClick delegates when clicked while enabled; UIButton.current is the button meanwhile.</summary>
public class UIButton : UIWidget
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool mIsEnabled = true;

	public bool isEnabled { get { return mIsEnabled && enabled; } set { mIsEnabled = value; } }

	/// <summary>The sprites shown in each state; nothing is drawn here, so they are only kept.</summary>
	public string normalSprite, hoverSprite, pressedSprite, disabledSprite;

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

/// <summary>A call to make later: a callback, or a method named on a target script.</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mCallback != null ? mCallback.Method.Name : mMethodName; } }

	/// <summary>An argument of the target method, given before the call.</summary>
	public class Parameter
	{
		public object value;
	}

	Parameter[] mParameters;

	/// <summary>One for each parameter of the target method.</summary>
	public Parameter[] parameters
	{
		get
		{
			if (mParameters == null)
			{
				MethodInfo lMethod = Method();
				mParameters = Array.ConvertAll(lMethod == null ? new ParameterInfo[0] : lMethod.GetParameters(), p => new Parameter());
			}
			return mParameters;
		}
	}

	MethodInfo Method()
	{
		MethodInfo lMethod = null;
		for (Type t = mTarget.GetType(); lMethod == null && t != null; t = t.BaseType)
			lMethod = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == mMethodName);
		return lMethod;
	}

	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo lMethod = Method();
		if (lMethod == null || lMethod.GetParameters().Length != parameters.Length)
		{
			Debug.LogError("[EventDelegate] " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
			return false;
		}
		lMethod.Invoke(mTarget, Array.ConvertAll(parameters, p => p.value));
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null) d.Execute();
	}
}

/// <summary>Moves its object from one local position to another over duration seconds, after delay.</summary>
public class TweenPosition : MonoBehaviour
{
	public Vector3 from;
	public Vector3 to;
	public float delay;
	public float duration = 1f;
	float mTime;
	bool mPlaying;

	public void SetStartToCurrentValue() { from = transform.localPosition; }

	public void ResetToBeginning()
	{
		mTime = 0f;
		transform.localPosition = from;
	}

	public void PlayForward() { mPlaying = true; }

	void Update()
	{
		if (!mPlaying) return;
		mTime += Time.deltaTime;
		float lT = duration > 0f ? Mathf.Clamp01((mTime - delay) / duration) : 1f;
		transform.localPosition = Vector3.Lerp(from, to, lT);
		if (lT >= 1f) mPlaying = false;
	}
}

/// <summary>Lays its active children out at Start, on Reposition(), and in the frame after repositionNow is set.</summary>
public abstract class UIWidgetContainer : MonoBehaviour
{
	public delegate void OnReposition();

	public bool hideInactive = true;
	public bool repositionNow;
	public OnReposition onReposition;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> lChildren = GetChildList();
		for (int i = 0; i < lChildren.Count; i++) lChildren[i].localPosition = Place(i, lChildren.Count, lChildren[i].localPosition.z);
		if (onReposition != null) onReposition();
	}

	/// <summary>The children that are laid out, in order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> lChildren = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) lChildren.Add(t);
		return lChildren;
	}

	protected abstract Vector3 Place(int index, int count, float z);
}

/// <summary>Cells of a fixed size, a row (or column) of maxPerLine at a time; pivot Center puts a single line's cells around the origin.</summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;

	protected override Vector3 Place(int index, int count, float z)
	{
		int lLine = maxPerLine > 0 ? index / maxPerLine : 0, lCell = maxPerLine > 0 ? index % maxPerLine : index;
		float lShift = pivot == UIWidget.Pivot.Center ? (Mathf.Min(count, maxPerLine > 0 ? maxPerLine : count) - 1) * 0.5f : 0f;
		return arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * (lCell - lShift), -cellHeight * lLine, z) : new Vector3(cellWidth * lLine, -cellHeight * (lCell - lShift), z);
	}
}

/// <summary>Rows of the given height, in the given number of columns (one when none), with padding around each.</summary>
public class UITable : UIWidgetContainer
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public float rowHeight = 100f;
	public float columnWidth = 100f;

	protected override Vector3 Place(int index, int count, float z)
	{
		int lRow = columns > 0 ? index / columns : index, lColumn = columns > 0 ? index % columns : 0;
		return new Vector3(lColumn * (columnWidth + padding.x * 2f), -lRow * (rowHeight + padding.y * 2f), z);
	}
}

/// <summary>
/// Its content moves with drags (NGUI's OnDrag on it), the panel's clipped area staying in place; a drag ends in the
/// first frame without one. ResetPosition puts it back where it started.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	Vector3 mStart;
	bool mStarted;
	int mDragFrame = -1;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	void Awake()
	{
		mStart = transform.localPosition;
		mStarted = true;
	}

	public void ResetPosition()
	{
		if (mStarted) MoveRelative(mStart - transform.localPosition);
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	void OnDrag(Vector2 delta)
	{
		if (mDragFrame < 0 && onDragStarted != null) onDragStarted();
		mDragFrame = Time.frameCount;
		MoveRelative(new Vector3(delta.x, delta.y, 0f));
	}

	void Update()
	{
		if (mDragFrame < 0 || mDragFrame == Time.frameCount) return;
		mDragFrame = -1;
		if (onDragFinished != null) onDragFinished();
	}
}

/// <summary>
/// Centres a child of its grid in the scroll view around it: CenterOn moves the view at once and says so through
/// onCenter, then onFinished follows in the next frame; after a drag it centres the child nearest the middle.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	public UIScrollView.OnDragNotification onFinished;
	bool mMoved;

	public GameObject centeredObject { get; private set; }

	UIScrollView ScrollView { get { return NGUITools.FindInParents<UIScrollView>(gameObject); } }

	void Start() { ScrollView.onDragFinished = Recenter; }

	/// <summary>Centres the child nearest the middle of the clipped area.</summary>
	public void Recenter()
	{
		Vector3 lMiddle = Middle();
		Transform lNearest = null;
		foreach (Transform t in transform)
			if (t.gameObject.activeSelf && (lNearest == null || Mathf.Abs(t.position.x - lMiddle.x) < Mathf.Abs(lNearest.position.x - lMiddle.x))) lNearest = t;
		if (lNearest != null) CenterOn(lNearest);
	}

	public void CenterOn(Transform target)
	{
		Vector3 lMiddle = Middle();
		Transform lParent = ScrollView.transform.parent;
		ScrollView.MoveRelative(lParent == null ? lMiddle - target.position : lParent.InverseTransformPoint(lMiddle) - lParent.InverseTransformPoint(target.position));
		centeredObject = target.gameObject;
		mMoved = true;
		if (onCenter != null) onCenter(centeredObject);
	}

	Vector3 Middle()
	{
		Vector3[] lCorners = ScrollView.panel.worldCorners;
		return (lCorners[0] + lCorners[2]) * 0.5f;
	}

	void Update()
	{
		if (!mMoved) return;
		mMoved = false;
		if (onFinished != null) onFinished();
	}
}

/// <summary>Plays its clip when its object is clicked; nothing is heard here, so it only keeps the clip.</summary>
public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
}

public static class NGUITools
{
	/// <summary>A copy of the prefab under the parent, in the parent's layer, with its local pose reset.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>The first T on the object or its parents, active or not.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}

/// <summary>Copies a field or property of one component into another every frame (NGUI's inspector binding).</summary>
public class PropertyBinding : MonoBehaviour
{
	public PropertyReference source;
	public PropertyReference target;

	void Update()
	{
		if (source != null && target != null) target.Set(source.Get());
	}
}

[Serializable]
public class PropertyReference
{
	[SerializeField] Component mTarget;
	[SerializeField] string mName;

	public object Get()
	{
		FieldInfo f = mTarget.GetType().GetField(mName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		return f != null ? f.GetValue(mTarget) : mTarget.GetType().GetProperty(mName).GetValue(mTarget);
	}

	public void Set(object value)
	{
		FieldInfo f = mTarget.GetType().GetField(mName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		Type lType = f != null ? f.FieldType : mTarget.GetType().GetProperty(mName).PropertyType;
		if (lType == typeof(string) && value != null) value = value.ToString();
		if (f != null) f.SetValue(mTarget, value);
		else mTarget.GetType().GetProperty(mName).SetValue(mTarget, value);
	}
}

/// <summary>What the active panels show, for EngineHost.ScreenText.</summary>
internal static class NGUIScreen
{
	internal static void Describe(StringBuilder text)
	{
		foreach (UIPanel lPanel in UnityEngine.Object.FindObjectsOfType<UIPanel>())
		{
			if (lPanel.alpha <= 0f) continue;
			text.AppendLine("== panel " + lPanel.name + " ==");
			DescribeChildren(lPanel.transform, text, lPanel);
		}
	}

	static void DescribeChildren(Transform parent, StringBuilder text, UIPanel panel)
	{
		foreach (Transform t in parent)
		{
			if (!t.gameObject.activeSelf || (t.GetComponent<UIPanel>() != null && t.GetComponent<UIPanel>() != panel)) continue;
			UILabel lLabel = t.GetComponent<UILabel>();
			UIButton lButton = t.GetComponent<UIButton>();
			UIProgressBar lBar = t.GetComponent<UIProgressBar>();
			if (lLabel != null && lLabel.enabled && lLabel.text.Length > 0) text.AppendLine("  | " + lLabel.text.Replace("\n", "\n    "));
			if (lButton != null) text.AppendLine("  [" + t.name + "]" + (lButton.isEnabled ? "" : " (disabled)"));
			if (lBar != null) text.AppendLine("  " + t.name + " " + lBar.value.ToString("0.00"));
			DescribeChildren(t, text, panel);
		}
	}
}

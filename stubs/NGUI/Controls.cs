// Stand-in for NGUI's controls and layout: UIButton, UIProgressBar, UISlider, UIScrollView, UIDragScrollView, UICenterOnChild, UIAnchor, UIViewport.
using System.Collections.Generic;
using UnityEngine;

// Enabled state lives in the object's collider, as in NGUI, so a disabled button can't be tapped.
public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public bool isEnabled
	{
		get
		{
			if (!enabled)
				return false;
			Collider c = GetComponent<Collider>();
			return c != null && c.enabled;
		}
		set
		{
			if (isEnabled == value)
				return;
			Collider c = GetComponent<Collider>();
			if (c != null)
				c.enabled = value;
			else
				enabled = value;
		}
	}

	void OnClick()
	{
		if (current != null || !isEnabled)
			return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

// value in 0..1; onChange runs when it changes, with current set. A sprite foreground shows it as its fill.
public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val)
				return;
			mValue = val;
			UIBasicSprite fill = foregroundWidget as UIBasicSprite;
			if (fill != null)
				fill.fillAmount = val;
			UIProgressBar before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}

// Dragged by the host (UICamera drags on this object, which needs a collider): a drag along its
// length, the width of its widget, moves value by as much (0 to 1), raising onChange.
public class UISlider : UIProgressBar
{
	void OnDrag(Vector2 delta) { value += delta.x / GetComponent<UIWidget>().width; }
}

// Dragged by the host (UICamera.DragStart/DragMove/DragEnd on this object, which needs a collider, or on a UIDragScrollView below it):
// moves along its axis; when the drag ends, a UICenterOnChild below it recentres.
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	[SerializeField] Vector3 mStartPos;
	[SerializeField] bool mHasStart;
	bool mPressed;
	bool mDragStarted;

	public bool isDragging { get { return mPressed && mDragStarted; } }

	void Awake() { Remember(); }

	void Remember()
	{
		if (!mHasStart)
		{
			mHasStart = true;
			mStartPos = transform.localPosition;
		}
	}

	// The world point seen at the middle of the view: where the scroll view first stood.
	public Vector3 viewCenter
	{
		get
		{
			Remember();
			Transform p = transform.parent;
			return p != null ? p.TransformPoint(mStartPos) : mStartPos;
		}
	}

	public Vector3 Restrict(Vector3 v)
	{
		if (movement == Movement.Horizontal)
			v.y = 0f;
		else if (movement == Movement.Vertical)
			v.x = 0f;
		v.z = 0f;
		return v;
	}

	public void ResetPosition()
	{
		Remember();
		transform.localPosition = mStartPos;
	}

	void OnPress(bool pressed)
	{
		mPressed = pressed;
		if (!pressed)
			mDragStarted = false;
	}

	void OnDragStart()
	{
		Remember();
		mDragStarted = true;
	}

	void OnDrag(Vector2 delta) { transform.localPosition += Restrict(delta); }

	void OnDragEnd()
	{
		mDragStarted = false;
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null)
			center.Recenter();
	}
}

// On a child of a scroll view, with a collider: the press and drag it gets go on to the scroll view.
public class UIDragScrollView : MonoBehaviour
{
	void OnPress(bool pressed) { Forward("OnPress", pressed); }

	void OnDragStart() { Forward("OnDragStart", null); }

	void OnDrag(Vector2 delta) { Forward("OnDrag", delta); }

	void OnDragEnd() { Forward("OnDragEnd", null); }

	void Forward(string message, object arg)
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv != null)
			sv.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}

// Centres a child of its object in the scroll view above it (at once, no spring).
public class UICenterOnChild : MonoBehaviour
{
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	public void Recenter()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		Vector3 center = sv != null ? sv.viewCenter : transform.position;
		Transform best = null;
		float bestDist = float.MaxValue;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeInHierarchy)
				continue;
			float d = (child.position - center).sqrMagnitude;
			if (d < bestDist)
			{
				bestDist = d;
				best = child;
			}
		}
		if (best != null)
			CenterOn(best);
	}

	public void CenterOn(Transform target)
	{
		if (target == null)
			return;
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		if (sv != null)
			sv.transform.position += sv.Restrict(sv.viewCenter - target.position);
		mCenteredObject = target.gameObject;
	}
}

// Keeps its object at a side of the screen plus relativeOffset (fractions of the screen) and pixelOffset, through the UI camera.
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	void Update()
	{
		Camera cam = uiCamera != null ? uiCamera : UICamera.currentCamera;
		if (cam == null)
			return;
		float x = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? 0f
			: side == Side.BottomRight || side == Side.Right || side == Side.TopRight ? 1f : 0.5f;
		float y = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? 0f
			: side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1f : 0.5f;
		Vector3 screen = new Vector3((x + relativeOffset.x) * Screen.width + pixelOffset.x, (y + relativeOffset.y) * Screen.height + pixelOffset.y, 0f);
		Vector3 w = cam.ScreenToWorldPoint(screen);
		transform.position = new Vector3(w.x, w.y, transform.position.z);
	}
}

// On a camera that shows the part of the screen between two markers seen by sourceCamera; fullSize is the orthographic size at full height.
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	void LateUpdate()
	{
		Camera cam = GetComponent<Camera>();
		if (sourceCamera == null)
			sourceCamera = Camera.main;
		if (cam == null || sourceCamera == null || topLeft == null || bottomRight == null)
			return;
		Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
		Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
		cam.rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
		cam.orthographicSize = fullSize * cam.rect.height;
	}
}

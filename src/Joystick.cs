using UnityEngine;

/// <summary>
/// Also runs in the editor, so Awake sizes the sprites while editing as well. bgSprite, fgSprite
/// and fgTrans must be assigned first.
/// </summary>
[ExecuteInEditMode]
public class Joystick : MonoBehaviour {

	private GameObject parentGo;
	private Transform parentTrans;
	private UIWidget parentWidget;
	
	public UISprite bgSprite;
	public UISprite fgSprite;
	public Transform fgTrans;
	
	private bool isLimitInCircle = true;
	
	// Joystick radius
	[SerializeField]
	private int radius = 100;

	// Joystick axis
	Vector2 joystickAxis = Vector2.zero;
	Vector2 lastJoystickAxis = Vector2.zero;

	bool isEnabled = true;

	#region Properties

	public bool IsLimitInCircle {
		get { return isLimitInCircle; }
	}

	public int Radius {
		get { return radius; }
	}

	public Vector2 JoystickAxis {
		get { return joystickAxis;}
	}

	public Vector2 LastJoystickAxis {
		get { return lastJoystickAxis; }
	}

	public bool IsEnabled {
		get {
			return isEnabled;
		}
	}
	#endregion

	#region EventHandler
	public delegate void JoystickEventHandler(GameObject go);
	
	public static event JoystickEventHandler onJoystickMoveStart;
	public static event JoystickEventHandler onJoystickMove;
	public static event JoystickEventHandler onJoystickMoveEnd;
	#endregion
	
	void Awake() {
		parentGo = gameObject;
		parentTrans = GetComponent<Transform>();
		parentWidget = GetComponent<UIWidget>();
		SetJoystickSize(radius);
	}

	void OnEnable() {
		ResetNGUIJoystick();
	}

	public void ResetNGUIJoystick() {
		// Drops NGUI's active touch so a drag in progress does not carry on into the re-enabled
		// joystick.
		if (UICamera.currentTouch != null) {
			UICamera.RemoveTouch(UICamera.currentTouchID);
			UICamera.currentTouch.last = null;
		}

		ResetJoystick();
		
		// Listeners get a move-end event even if no drag was in progress.
		if (onJoystickMoveEnd != null) {
			onJoystickMoveEnd(parentGo);
		}
	}

	/// <summary>
	/// Reset the joystick.
	/// </summary>
	private void ResetJoystick() {
		// Keeps the last non-reset axis readable through LastJoystickAxis after release.
		lastJoystickAxis = joystickAxis;
		
		joystickAxis = Vector2.zero;
		fgTrans.localPosition = Vector3.zero;
	}
	
	#region NGUI Event
	/// <summary>
	/// Called when [drag start].
	/// </summary>
	void OnDragStart() {
		if (!isEnabled) {
			return;
		}
		CalculateJoystickAxis();
		
		if (onJoystickMoveStart != null) {
			onJoystickMoveStart(parentGo);
		}
	}

	/// <summary>
	/// Called when [drag].
	/// </summary>
	/// <param name="delta">Delta.</param>
	void OnDrag(Vector2 delta) {
		if (!isEnabled) {
			return;
		}
		CalculateJoystickAxis();
		
		if (onJoystickMove != null) {
			onJoystickMove(parentGo);
		}
	}

	/// <summary>
	/// Called when [drag end].
	/// </summary>
	void OnDragEnd() {
		if (!isEnabled) {
			return;
		}

		ResetJoystick();
		
		if (onJoystickMoveEnd != null) {
			onJoystickMoveEnd (parentGo);
		}
	}
	#endregion
	
	/// <summary>
	/// Calculates the joystick axis.
	/// </summary>
	private void CalculateJoystickAxis() {
		// Get pointer position and convert to NGUI point
		Vector3 point = ScreenToNGUIPoint(UICamera.currentTouch.pos);
		// Makes the point relative to the joystick centre. This assumes the joystick's local
		// position is in the same space as the converted touch point.
		point -= parentTrans.localPosition;
		
		if (isLimitInCircle) {
			float magnitude = point.magnitude;
			// Normalized if magnitude > radius
			if (magnitude > radius) {
				// Clamps the knob to the rim. For example, with radius 100, a point at (300, 400)
				// becomes (60, 80).
				point = (point / magnitude) * radius;
			}
		}
		// Set foreground position
		fgTrans.localPosition = point;
		
		// Calclulate joystick axis
		lastJoystickAxis = joystickAxis;
		// Each component is in the range -1..1 when the knob is limited to the circle.
		joystickAxis = new Vector2(point.x / radius, point.y / radius);
	}

	public float Axis2Angle(bool inDegree = true) {
		// The arguments are (x, y), not (y, x), so 0 points up (+y) and 90 points right (+x),
		// measured clockwise like a compass.
		float angle = Mathf.Atan2(joystickAxis.x, joystickAxis.y);
		if (inDegree)
			return angle * Mathf.Rad2Deg;
		return angle;
	}

	public float Axis2Angle(Vector2 axis, bool inDegree = true) {
		float angle = Mathf.Atan2(axis.x, axis.y);
		if (inDegree)
			return angle * Mathf.Rad2Deg;
		return angle;
	}

	/// <summary>
	/// Screens to GUI point.
	/// </summary>
	/// <returns>The to GUI point.</returns>
	/// <param name="screenPos">Screen position.</param>
	private Vector3 ScreenToGUIPoint(Vector3 screenPos) {
		Vector3 guiPos = UICamera.currentCamera.ScreenToWorldPoint(screenPos);
		guiPos = UICamera.currentCamera.transform.InverseTransformPoint(guiPos);
		
		return guiPos;
	}

	/// <summary>
	/// Screens to NGUI point.
	/// </summary>
	/// <returns>The to NGU ipoint.</returns>
	/// <param name="screenPos">Screen position.</param>
	private Vector3 ScreenToNGUIPoint(Vector2 screenPos) {
		return ScreenToGUIPoint(new Vector3(screenPos.x, screenPos.y, 0f));
	}
	
	/// <summary>
	/// Sets the joystick size.
	/// </summary>
	/// <param name="radius">Radius.</param>
	private void SetJoystickSize(int radius) {
		parentWidget.width = 2 * radius;
		parentWidget.height = 2 * radius;
		bgSprite.width = parentWidget.width;
		bgSprite.height = parentWidget.height;
		// The knob is 40% of the base diameter. For example, with radius 100 the base is 200 and
		// the knob is 80.
		fgSprite.width = (int)(0.4f * parentWidget.width);
		fgSprite.height = (int)(0.4f * parentWidget.height);
	}

	// To use other function in side control 
	public void EnableJoystick() {
		// Both enable and disable centre the knob, so no stale axis survives a change of state.
		if (!isEnabled) {
			ResetJoystick();
			isEnabled = true;
		}
	}
	
	public void DisableJoystick() {
		if (isEnabled) {
			isEnabled = false;
			ResetJoystick();
		}
	}
}

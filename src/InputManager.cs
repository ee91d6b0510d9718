using UnityEngine;

// The player's control of the monster on the play screen: the joystick and the attack, crit and
// run buttons. While control is off (before a round, in fury, at game over, in the police
// close-up) the buttons and the joystick's release do nothing and the axis reads zero.
public class InputManager : Singleton<InputManager>
{
	public Joystick joystick;
	public GameObject attackButton;
	public GameObject critButton;
	public GameObject runButton;
	public UITicking critTicking;
	public UITicking runTicking;

	private bool isControlEnabled;

	public Vector2 JoystickAxis
	{
		get { return isControlEnabled ? joystick.JoystickAxis : Vector2.zero; }
	}

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(attackButton).onClick += OnClickAttackButton;
		UIEventListener.Get(critButton).onClick += OnClickCritButton;
		UIEventListener.Get(runButton).onClick += OnClickRunButton;
		Joystick.onJoystickMoveEnd += OnJoystickMoveEnd;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Joystick.onJoystickMoveEnd -= OnJoystickMoveEnd;
	}

	// Called by UIMain as a round's play screen opens: clears the cooldowns of the last round,
	// starts the traffic, hands control to the player and starts play.
	public void Init()
	{
		critTicking.Reset();
		runTicking.Reset();
		Singleton<VehicleManager>.Instance.Init();
		EnableJoystick();
		EnableControl();
		GameController.SetState(GameState.Playing);
	}

	public void EnableControl()
	{
		isControlEnabled = true;
	}

	public void DisableControl()
	{
		isControlEnabled = false;
	}

	public void EnableJoystick()
	{
		joystick.EnableJoystick();
	}

	public void DisableJoystick()
	{
		joystick.DisableJoystick();
	}

	public void ResetNGUIJoystick()
	{
		joystick.ResetNGUIJoystick();
	}

	// The run button waits from the press to the end of the cooldown: the sprint, then its interval.
	public void EnableRunTicking()
	{
		runTicking.SetMaxTime(PlayerController.runMaxTime + PlayerController.runIntervalTime);
		runTicking.Ticking();
	}

	public void EnableCritTicking()
	{
		critTicking.SetMaxTime(PlayerController.critIntervalTime);
		critTicking.Ticking();
	}

	private void OnClickAttackButton(GameObject button)
	{
		if (isControlEnabled)
		{
			Singleton<PlayerController>.Instance.Attack();
		}
	}

	private void OnClickCritButton(GameObject button)
	{
		if (isControlEnabled)
		{
			Singleton<PlayerController>.Instance.Crit();
		}
	}

	private void OnClickRunButton(GameObject button)
	{
		if (isControlEnabled)
		{
			Singleton<PlayerController>.Instance.Run();
		}
	}

	// Letting go of the stick stops the monster. Released during fury it keeps going.
	private void OnJoystickMoveEnd(GameObject go)
	{
		if (isControlEnabled)
		{
			Singleton<PlayerController>.Instance.OnJoystickMoveEnd(go.GetComponent<Joystick>());
		}
	}
}

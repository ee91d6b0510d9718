/*
 * Runs one tutorial step. On start it pauses the game, blocks escape, raises the panel depth,
 * reparents and shows the background, initialises each highlight, then hooks click or drag
 * listeners onto the targets. The first accepted tap or drag ends the step: it restores depth,
 * parent and colliders, records the step as finished, and unpauses. It then either asks
 * UIGuideManager to start the next index or turns guide mode off, and finally deactivates itself.
 */
using UnityEngine;

public class UIGuideTap : MonoBehaviour
{
	private int originPanelDepth;
	public UIPanel panel;
	/// <summary>
	/// Only values above zero change the depth; the old depth is saved in originPanelDepth and
	/// restored in GuideEnd.
	/// </summary>
	public int targetPanelDepth = -1;
	public Transform panelTrans;
	private Transform originPanelTrans;
	public bool isNeedSound;
	public GameObject background;
	public GameObject assistbackground;
	public GameObject[] target;
	public UIGuide[] guide;
	public bool isHighlightCanClick = true;
	public bool isClick = true;

	public int current = -1;
	public bool isEnableNext = true;
	
	public bool isWaitForTap = false;
	public float delayTimeWaitForTap;
	
	private bool isEventRegistered;
	private UIEventListener[] eventListener;
	
	private bool isClicked;
	
	private int next;
	
	public float delayTime = 0;
	public bool isTiming = false;

    public delegate void OnStarted();
    public event OnStarted onStarted;

    public delegate void OnFinished();
    public event OnFinished onFinished;

	void Awake()
	{
		// Listeners are stored by target index, so GetEventListener(i) and the register and
		// unregister loops all use the same order.
		eventListener = new UIEventListener[target.Length];
		for (int i = 0; i < target.Length; i++)
		{
			eventListener[i] = UIEventListener.Get(target[i]);
		}
		// This is computed once, so changing current after Awake does not change the following
		// step; for example, current 3 gives next 4.
		next = current + 1;
	}
	
	void OnEnable()
	{
		isClicked = false;
	}
	
	void OnDisable()
	{
		isClicked = false;
	}

	void Start()
	{
		GuideStart();
	}

	public void RegisterEvent()
	{
		if (isWaitForTap)
		{
			AutoRegisterEvent();
		}
	}
	
	void AutoRegisterEvent()
	{
		if (!isEventRegistered)
		{
			isEventRegistered = true;
			for (int i = 0; i < target.Length; i++)
			{
				if (isClick)
				{
					eventListener[i].onClick += new UIEventListener.VoidDelegate(OnClickTargetButton);
				}
				else
				{
					eventListener[i].onDrag += new UIEventListener.VectorDelegate(OnDragTargetButton);
				}
			}
		}
	}

	void AutoUnregisterEvent()
	{
		if (isEventRegistered)
		{
			isEventRegistered = false;
			for (int i = 0; i < target.Length; i++)
			{
				if (isClick)
				{
					eventListener[i].onClick -= new UIEventListener.VoidDelegate(OnClickTargetButton);
				}
				else
				{
					eventListener[i].onDrag -= new UIEventListener.VectorDelegate(OnDragTargetButton);
				}
			}
		}
	}

	public void GuideStart()
	{
		GameController.EnableEscape(false);
		GameController.Pause(true);
		
		if(Singleton<InputManager>.Instance) Singleton<InputManager>.Instance.ResetNGUIJoystick();
		
		if (isTiming)
		{
			PauseTimer.StartTimer();
		}
		if (targetPanelDepth > 0)
		{
			originPanelDepth = panel.depth;
			panel.depth = targetPanelDepth;
		}
		if (panelTrans != null && background != null)
		{
			// The background's parent is saved so GuideEnd can put it back; its local position is
			// zeroed both ways.
			originPanelTrans = background.transform.parent;
			background.transform.parent = panelTrans;
			background.transform.localPosition = Vector3.zero;
		}
		if (background != null)
		{
			NGUITools.SetActive(background, true);
		}
		for (int i = 0; i < guide.Length; i++)
		{
			if (!guide[i].gameObject.activeSelf) NGUITools.SetActive(guide[i].gameObject, true);
			guide[i].Init();
			if (!isHighlightCanClick)
			{
				guide[i].EnableCollider(false);
			}
		}

        if (onStarted != null)
        {
            onStarted();
        }

		if (!isEventRegistered)
		{
			// With isWaitForTap set, listeners are hooked here only after a delay of at least one
			// second; shorter delays leave registration to a RegisterEvent call.
			if(!isWaitForTap)
			{
				AutoRegisterEvent();
			}
			else if(delayTimeWaitForTap >= 1.0f)
			{
				MovementEffects.Timing.RunCoroutine(MyAction.PluginDelay(delayTimeWaitForTap, ()=>
				{
					AutoRegisterEvent();
				}));
			}
		}
		if(assistbackground) NGUITools.SetActive(assistbackground, true);
	}

	void GuideEnd()
	{
		if (targetPanelDepth > 0)
		{
			panel.depth = originPanelDepth;
		}
		if (panelTrans != null && background != null)
		{
			background.transform.parent = originPanelTrans;
			background.transform.localPosition = Vector3.zero;
		}
		for (int i = 0; i < guide.Length; i++)
		{
			guide[i].ResetData();
			if (!isHighlightCanClick)
			{
				guide[i].EnableCollider(true);
			}
		}
		
		GameData.SetGuideFinished(current);
		
		Platform.FlurrySend("Tutorial", "Tutorial", current.ToString());

		if (background != null)
		{
			NGUITools.SetActive(background, false);
		}
		if(assistbackground) NGUITools.SetActive(assistbackground, false);
		GameController.Pause(false);
		
		UIGuideManager.ResetGuideIndex();
		if (isEnableNext)
		{
			// A positive delayTime uses the manager's delayed overload; zero or a negative value
			// starts the next step at once.
			if (delayTime > 0)
			{
				Singleton<UIGuideManager>.Instance.GuideStart(next, delayTime);
			}
			else
			{
				Singleton<UIGuideManager>.Instance.GuideStart(next);
			}
		}
		else
		{
			GameController.EnableEscape(true);
			UIGuideManager.SetGuideState(false);
		}
		AutoUnregisterEvent();
		if (isTiming)
		{
			PauseTimer.EndTimer();
		}

        if (onFinished != null)
        {
            onFinished();
        }
		
		// Deactivating runs OnDisable, which clears isClicked for any later reuse.
		NGUITools.SetActive(gameObject, false);
	}
	
	private void OnClickTargetButton(GameObject button)
	{
		// Only the first click or drag after enabling ends the step, so repeated events cannot run
		// GuideEnd twice.
		if (!isClicked)
		{
			isClicked = true;
			if (isNeedSound)
			{
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
			}
			GuideEnd();
		}
	}


	private void OnDragTargetButton(GameObject button, Vector2 delta)
	{
		if (!isClicked)
		{
			isClicked = true;
			if (isNeedSound)
			{
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
			}
			GuideEnd();
		}
	}
	
	public UIEventListener GetEventListener(int i)
	{
		// An index at or past the end of target returns null.
		if (i < target.Length)
		{
			return eventListener[i];
		}
		return null;
	}
	
	
}

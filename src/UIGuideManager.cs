using UnityEngine;

/// <summary>
/// The tutorial director. It holds the 16 UIGuideTap steps (index = step = UIGuideTap.current),
/// shows one step at a time and starts each node at its first step unless GameData has the node's
/// last step saved. Nodes: first 0-4 (the first round), second 5 (fury), third 6-9 (game over,
/// monster store, upgrade, back to the stages), fourth 10 (police close-up), fifth 11 (endless),
/// ninth 15 (stage 10 mission panel). Nothing in the game starts steps 12-14, so
/// GameData.IsAllGuideFinished never holds and DestroyGuide is not reached.
/// </summary>
public class UIGuideManager : Singleton<UIGuideManager>
{
	public UIGuideTap[] guideTaps;

	private static int current = -1;
	private static bool isGuiding;
	private static bool isEnabled = true;

	// A step whose own Start has run (it raised onStarted) is restarted by calling GuideStart,
	// since Start runs only once per object.
	private bool[] started;
	private int pendingStep = -1;
	private float pendingTime;

	public static int Current
	{
		get { return current; }
	}

	public static bool IsGuiding
	{
		get { return isGuiding; }
	}

	protected override void Awake()
	{
		base.Awake();
		if (Instance == this)
		{
			current = -1;
			isGuiding = false;
			isEnabled = true;
		}
	}

	void Update()
	{
		if (pendingStep >= 0 && Time.realtimeSinceStartup >= pendingTime)
		{
			int step = pendingStep;
			pendingStep = -1;
			GuideStart(step);
		}
	}

	public static void SetGuideState(bool state)
	{
		isGuiding = state;
	}

	public static void ResetGuideIndex()
	{
		current = -1;
	}

	/// <summary>
	/// False from the end of a round until its game-over window shows: no node starts meanwhile.
	/// True starts the third node (steps 6-9) on that window once the first node is done.
	/// </summary>
	public static void EnableGuide(bool state)
	{
		isEnabled = state;
		if (state && Instance && current < 0 && GameData.IsFirstNodeGuideFinished() && !GameData.IsThirdNodeGuideFinished())
		{
			// While this node runs, the store opens on King Kang (UIMonster.Init).
			UIMonster.isGuiding = true;
			Instance.GuideStart(6);
		}
	}

	public void GuideStart(int step)
	{
		pendingStep = -1;
		UIGuideTap tap = GetUIGuideTap(step);
		if (tap == null)
		{
			current = -1;
			isGuiding = false;
			return;
		}
		if (current == step && tap.gameObject.activeSelf)
		{
			return;
		}
		current = step;
		isGuiding = true;
		HoldStore();
		tap.current = step;
		// The first activation runs the step's Start, which calls its GuideStart.
		NGUITools.SetActive(tap.gameObject, true);
		if (started[step])
		{
			tap.GuideStart();
		}
	}

	/// <summary>
	/// The step is current at once and shows after delay seconds of real time.
	/// </summary>
	public void GuideStart(int step, float delay)
	{
		current = step;
		isGuiding = true;
		HoldStore();
		pendingStep = step;
		pendingTime = Time.realtimeSinceStartup + delay;
	}

	// The store's carousel can't be dragged while step 7 is current, and drags again at any other.
	void HoldStore()
	{
		if (UIMain.Instance)
			UIMain.Instance.monsterController.InitMonsterView();
	}

	public UIGuideTap GetUIGuideTap(int step)
	{
		if (guideTaps == null || step < 0 || step >= guideTaps.Length)
		{
			return null;
		}
		if (started == null)
		{
			Hook();
		}
		return guideTaps[step];
	}

	void Hook()
	{
		started = new bool[guideTaps.Length];
		for (int i = 0; i < guideTaps.Length; i++)
		{
			int step = i;
			if (guideTaps[i] != null)
			{
				guideTaps[i].onStarted += delegate { started[step] = true; };
			}
		}
	}

	/// <summary>
	/// Hides whatever step is shown or waiting; the steps stay unfinished.
	/// </summary>
	public void StopAllGuides()
	{
		pendingStep = -1;
		current = -1;
		isGuiding = false;
		for (int i = 0; i < guideTaps.Length; i++)
		{
			UIGuideTap tap = guideTaps[i];
			if (tap != null && tap.gameObject.activeSelf)
			{
				for (int j = 0; j < tap.guide.Length; j++)
				{
					tap.guide[j].ResetData();
				}
				NGUITools.SetActive(tap.background, false);
				NGUITools.SetActive(tap.assistbackground, false);
				NGUITools.SetActive(tap.gameObject, false);
			}
		}
	}

	/// <summary>
	/// Removes the steps once all are finished; the manager itself stays.
	/// </summary>
	public void DestroyGuide()
	{
		StopAllGuides();
		for (int i = 0; i < guideTaps.Length; i++)
		{
			if (guideTaps[i] != null)
			{
				Destroy(guideTaps[i].gameObject);
			}
		}
		guideTaps = new UIGuideTap[0];
		started = null;
	}

	// A node starts at its first step only while guides are enabled, no other step is shown or
	// waiting, and the node is not finished.
	void StartNode(bool isFinished, int step)
	{
		if (isEnabled && current < 0 && !isFinished)
		{
			GuideStart(step);
		}
	}

	public void StartFirstNodeGuide()
	{
		StartNode(GameData.IsFirstNodeGuideFinished(), 0);
	}

	public void StartSecondNodeGuide()
	{
		StartNode(GameData.IsSecondNodeGuideFinished(), 5);
	}

	public void StartFourthNodeGuide()
	{
		StartNode(GameData.IsFourthNodeGuideFinished(), 10);
	}

	public void StartFifthNodeGuide()
	{
		StartNode(GameData.IsFifthNodeGuideFinished(), 11);
	}

	public void StartNinthNodeGuide()
	{
		StartNode(GameData.GetGuideFinished(15), 15);
	}
}

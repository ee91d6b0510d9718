/*
 * UI() builds the UI root and its windows and wires them into UIMain and the screen scripts, and
 * the helpers below each build the parts of one screen. Fields are set by hand first and Fill runs
 * after, because Fill creates objects only for fields that are still empty, so the hand-made
 * objects are kept and blank ones are added for the rest. The order between screens matters:
 * Upgrade needs ui.monsterController, and Guide reads the play screen's InputManager, UIFury and
 * UIMission and the upgrade screen's buy button, so it runs after Play and Upgrade. The root is
 * inactive while this runs, so no script here wakes before Load activates it with the other roots.
 */
using UnityEngine;

/// <summary>
/// The scene's UI root: the UI camera, every window with its tween, button, label and script, set
/// as UIMain and the screen scripts read them. One UI unit is one screen pixel, centred.
/// </summary>
public static partial class MainScene
{
	/// <summary>
	/// Called from Load after World and the main camera are made; everything is built under an
	/// inactive root.
	/// </summary>
	static void UI()
	{
		GameObject root = Root("UI Root");
		Transform r = root.transform;
		GameObject camGo = Node("Camera", r);
		Camera uiCam = camGo.AddComponent<Camera>();
		uiCam.orthographic = true;
		// Half the screen height in world units: a 640-pixel-high screen gives a size of 320,
		// which spans 640 units from top to bottom.
		uiCam.orthographicSize = Screen.height / 2f;
		camGo.AddComponent<UICamera>();
		UICamera.currentCamera = uiCam;

		// UIMain is never passed to Fill, so each of its fields that a screen uses is assigned by
		// hand below.
		UIMain ui = root.AddComponent<UIMain>();
		root.AddComponent<UIAchievementTiming>();
		// Receives each window's tween in turn; screens that UIMain plays as a group get it
		// wrapped in a one-element array.
		UITweener tween;

		ui.loadingWindow = Window("loadingWindow", r);
		ui.loadingWindow.AddComponent<UILoading>();

		ui.homeWindow = Window("homeWindow", r, out tween);
		ui.homeTween = new UITweener[] { tween };
		Transform home = ui.homeWindow.transform;
		ui.stageModeButton = Button("stageModeButton", home);
		ui.endlessModeButton = Button("endlessModeButton", home);
		// The lock script takes the endless button that was just made, so Fill leaves that field
		// alone later.
		UIEndlessLock endless = Add<UIEndlessLock>("endlessLock", home);
		endless.endlessButton = ui.endlessModeButton;
		endless.notify = Add<UINotify>("endlessNotify", home);
		// The notice window starts inactive and is the label's clone, under the home window rather
		// than the root.
		endless.notify.notifyWindow = Node("endlessNotifyWindow", home, false);
		endless.notify.notify = Add<UINotifyLabel>("notice", endless.notify.notifyWindow.transform);
		endless.notify.notify.clone = endless.notify.notifyWindow;
		// Fill must run before the text is set, since itemLabel exists only once Fill has made it;
		// the cast is needed because the field is not declared as UINotifyLabel.
		Fill(endless.notify.notify, endless.notify.notify.transform);
		((UINotifyLabel)endless.notify.notify).itemLabel.text = "Get 30 stars in stage mode to unlock";
		// endlessButton and notify are already set, so this adds only the lock's other fields,
		// under home.
		Fill(endless, home);
		ui.moreGamesButton = Button("moreGamesButton", home);
		ui.moreGamesButton.AddComponent<UIMoreGames>();
		ui.bonusButton = Button("bonusButton", home);
		// A child of the bonus button, so it sits and hides with the button.
		ui.bonusRoundParticle = Node("bonusRoundParticle", ui.bonusButton.transform);
		ui.bonusRoundParticle.AddComponent<UIRoundParticle>();
		ui.saleButton = Button("saleButton", home);
		ui.monsterButton = Button("monsterButton", home);
		ui.achievementButton = Button("achievementButton", home);
		// The badge script lives on a child of the achievement button rather than on the button
		// itself.
		Node("achievementBadge", ui.achievementButton.transform).AddComponent<UIAchievementNotify>();
		ui.homeSettingButton = Button("homeSettingButton", home);
		ui.homeCoinButton = Button("homeCoinButton", home);
		// The coin count: a label with UIUpdateLabel on the same object.
		Coins("homeCoinLabel", home);

		ui.quitGameWindow = Window("quitGameWindow", r);
		Fill(ui.quitGameWindow.AddComponent<UIQuit>(), ui.quitGameWindow.transform);

		// The settings panel is inactive and holds both the settings and credit windows; neither
		// is built with Window, so neither gets a UIPanel.
		ui.settingPanel = Node("settingPanel", r, false);
		ui.settingWindow = Node("settingWindow", ui.settingPanel.transform);
		ui.settingTween = ui.settingWindow.AddComponent<TweenAlpha>();
		// Switched off so the tween does not play as the panel wakes, only when it is played.
		ui.settingTween.enabled = false;
		Fill(ui.settingWindow.AddComponent<UISetting>(), ui.settingWindow.transform);
		ui.settingReturnButton = Button("settingReturnButton", ui.settingWindow.transform);
		ui.creditButton = Button("creditButton", ui.settingWindow.transform);
		ui.creditWindow = Node("creditWindow", ui.settingPanel.transform, false);
		ui.creditTween = ui.creditWindow.AddComponent<TweenAlpha>();
		ui.creditTween.enabled = false;
		UICredit credit = ui.creditWindow.AddComponent<UICredit>();
		// The credit script is given the settings window and its tween by hand, so Fill does not
		// make copies of them.
		credit.settingWindow = ui.settingWindow;
		credit.settingTween = ui.settingTween;
		Fill(credit, ui.creditWindow.transform);

		// Pause, sale and statistic keep their tween in a single UITweener field rather than an
		// array.
		ui.pauseWindow = Window("pauseWindow", r, out ui.pauseTween);
		ui.homeButtonOnPause = Button("homeButtonOnPause", ui.pauseWindow.transform);
		ui.resumeButtonOnPause = Button("resumeButtonOnPause", ui.pauseWindow.transform);

		ui.bonusWindow = Window("bonusWindow", r);
		// Seven children named 0 to 6, each with one child named Got, built by hand because Fill
		// makes objects only for fields.
		for (int i = 0; i < 7; i++)
			Node("Got", Node(i.ToString(), ui.bonusWindow.transform).transform);
		ui.bonusController = ui.bonusWindow.AddComponent<UIBonus>();
		Fill(ui.bonusController, ui.bonusWindow.transform);

		ui.saleWindow = Window("saleWindow", r, out ui.saleTween);
		ui.saleController = ui.saleWindow.AddComponent<UISale>();
		// The counts make buyButton and itemLabel arrays of three; any other array field gets one
		// entry.
		Fill(ui.saleController, ui.saleWindow.transform, "buyButton", 3, "itemLabel", 3);
		ui.saleReturnButton = Button("saleReturnButton", ui.saleWindow.transform);

		ui.monsterSelectionWindow = Node("monsterSelectionWindow", r, false);
		ui.monsterSelectionWindow.AddComponent<UIViewport>();
		UIViewportSelection view = ui.monsterSelectionWindow.AddComponent<UIViewportSelection>();
		// One model per monster, four in all, each with its index, two equip slots and an
		// Animation.
		view.equip = new UIEquip[4];
		view.anim = new Anim[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject model = Node("model" + i, ui.monsterSelectionWindow.transform);
			view.equip[i] = model.AddComponent<UIEquip>();
			view.equip[i].index = i;
			view.equip[i].euip = new GameObject[] { Node("equip0", model.transform), Node("equip1", model.transform) };
			Animation anim = model.AddComponent<Animation>();
			// Clips have no keys, so each is given its length by hand: 2 s for yuandi and 3 s for
			// yuandi2.
			anim.AddClip(new AnimationClip { name = "yuandi", length = 2f }, "yuandi");
			anim.AddClip(new AnimationClip { name = "yuandi2", length = 3f }, "yuandi2");
			// yuandi is the default clip of each model.
			anim.clip = anim.GetClip("yuandi");
			view.anim[i] = model.AddComponent<Anim>();
		}
		// Both viewport arrays are made with two entries.
		Fill(view, ui.monsterSelectionWindow.transform, "monsterViewport", 2, "achievementViewport", 2);
		ui.achievementSelectionWindow = Node("achievementSelectionWindow", r, false);
		// Both are bare inactive nodes with no script.
		ui.monsterBg = Node("monsterBg", r, false);

		ui.monsterWindow = Window("monsterWindow", r, out tween);
		ui.monsterTween = new UITweener[] { tween };
		ui.monsterController = ui.monsterWindow.AddComponent<UIMonster>();
		// The selection window is assigned before Fill so the monster screen shares the one built
		// above.
		ui.monsterController.monsterSelectionWindow = ui.monsterSelectionWindow;
		// Selection fills the scroll view, grid and cards first; Fill then leaves those fields and
		// makes the rest.
		Selection(ui.monsterController, ui.monsterWindow.transform);
		Fill(ui.monsterController, ui.monsterWindow.transform);
		// Fill gave coinUpdateLabel's object only the field's own component, so the UILabel is
		// added beside it.
		ui.monsterController.coinUpdateLabel.gameObject.AddComponent<UILabel>();
		ui.upgradeButton = Button("upgradeButton", ui.monsterWindow.transform);
		ui.monsterReturnButton = Button("monsterReturnButton", ui.monsterWindow.transform);
		ui.monsterSettingButton = Button("monsterSettingButton", ui.monsterWindow.transform);
		ui.monsterCoinButton = Button("monsterCoinButton", ui.monsterWindow.transform);

		ui.upgradeWindow = Window("upgradeWindow", r, out tween);
		ui.upgradeTween = new UITweener[] { tween };
		// Must come after monsterController is set, since the upgrade script takes it as
		// uiMonster.
		Upgrade(ui);
		ui.upgradeReturnButton = Button("upgradeReturnButton", ui.upgradeWindow.transform);
		ui.upgradeSettingButton = Button("upgradeSettingButton", ui.upgradeWindow.transform);
		ui.upgradeCoinButton = Button("upgradeCoinButton", ui.upgradeWindow.transform);

		ui.playWindow = Window("playWindow", r, out tween);
		ui.playTween = new UITweener[] { tween };
		// Builds the HUD under the play window; Guide later reads parts of it.
		Play(ui);

		ui.coinWindow = Window("coinWindow", r, out tween);
		ui.coinTween = new UITweener[] { tween };
		// Six buy buttons and six price labels, matched by index.
		Fill(ui.coinWindow.AddComponent<UICoin>(), ui.coinWindow.transform, "coinBuyButton", 6, "coinPriceLabel", 6);
		ui.coinReturnButton = Button("coinReturnButton", ui.coinWindow.transform);
		ui.coinSettingButton = Button("coinSettingButton", ui.coinWindow.transform);
		Coins("coinLabel", ui.coinWindow.transform);

		ui.gameOverWindow = Window("gameOverWindow", r, out tween);
		ui.gameOverTween = new UITweener[] { tween };
		Transform over = ui.gameOverWindow.transform;
		Fill(ui.gameOverWindow.AddComponent<UIGameOver>(), over);
		ui.homeButtonOnGameOver = Button("homeButtonOnGameOver", over);
		ui.restartButtonOnGameOver = Button("restartButtonOnGameOver", over);
		ui.monsterButtonOnGameOver = Button("monsterButtonOnGameOver", over);
		ui.gameOverCoinButton = Button("gameOverCoinButton", over);
		ui.gameOverSettingButton = Button("gameOverSettingButton", over);
		ui.gameOverSaleButton = Button("gameOverSaleButton", over);
		// Not passed to Fill; its two buttons are made and wired below.
		ui.rateWindow = Window("rateWindow", r);
		// Its two buttons: rate opens the store's rating; both close the window back to the results.
		EventDelegate.Callback closeRate = delegate { NGUITools.SetActive(ui.rateWindow, false); UIManager.Pop(); };
		UIButton rate = Button("rateButton", ui.rateWindow.transform).GetComponent<UIButton>();
		// EventDelegate runs its list in the order added, so the rating opens before the window
		// closes and UIManager.Pop runs.
		EventDelegate.Add(rate.onClick, Platform.Rating);
		EventDelegate.Add(rate.onClick, closeRate);
		EventDelegate.Add(Button("laterButton", ui.rateWindow.transform).GetComponent<UIButton>().onClick, closeRate);

		ui.achievementWindow = Window("achievementWindow", r, out tween);
		ui.achievementTween = new UITweener[] { tween };
		ui.achievementController = ui.achievementWindow.AddComponent<UIAchievement>();
		ui.achievementController.monsterSelectionWindow = ui.monsterSelectionWindow;
		Selection(ui.achievementController, ui.achievementWindow.transform);
		// Ten rows for the achievement list: each of the seven per-row arrays gets ten entries.
		Fill(ui.achievementController, ui.achievementWindow.transform, "claimButton", 10, "claimLabel", 10, "description", 10, "logo", 10,
			"progress", 10, "rewardSprite", 10, "rewardLabel", 10);
		ui.statisticButton = Button("statisticButton", ui.achievementWindow.transform);
		ui.achievementReturnButton = Button("achievementReturnButton", ui.achievementWindow.transform);
		ui.achievementSettingButton = Button("achievementSettingButton", ui.achievementWindow.transform);
		ui.achievementCoinButton = Button("achievementCoinButton", ui.achievementWindow.transform);

		// The statistic tween is a single field, filled through the out argument.
		ui.statisticWindow = Window("statisticWindow", r, out ui.statisticTween);
		Fill(ui.statisticWindow.AddComponent<UIAchievementStatistic>(), ui.statisticWindow.transform);
		ui.statisticReturnButton = Button("statisticReturnButton", ui.statisticWindow.transform);

		ui.stageWindow = Window("stageWindow", r, out tween);
		ui.stageTween = new UITweener[] { tween };
		// Builds the list and its items before the screen's own buttons are added.
		Stage(ui);
		ui.stageReturnButton = Button("stageReturnButton", ui.stageWindow.transform);
		ui.stageSettingButton = Button("stageSettingButton", ui.stageWindow.transform);
		ui.stageCoinButton = Button("stageCoinButton", ui.stageWindow.transform);

		UINotifyManager notices = root.AddComponent<UINotifyManager>();
		notices.notifyWindow = Node("notifyWindow", r, false);
		notices.notifyLabel = Add<UINotifyLabel>("notifyLabel", notices.notifyWindow.transform);
		// The notice window is both the label's clone and its parent.
		notices.notifyLabel.clone = notices.notifyWindow;
		Fill(notices.notifyLabel, notices.notifyLabel.transform);
		// Switched off so the label's slide does not play as the root wakes.
		notices.notifyLabel.GetComponent<TweenPosition>().enabled = false;

		// Runs last among the windows because every target it reads must already exist.
		Guide(ui, r);
		// The radar's label and markers are the play screen's, hidden with it after a round; its
		// script stays on the root, awake from the start.
		Fill(Add<UIRadar>("radar", r), ui.playWindow.transform);
	}

	// The tutorial's 16 steps, inactive until UIGuideManager shows them, each with its target, a
	// highlight, and whether a drag or a tap ends it and whether the next step follows.
	static void Guide(UIMain ui, Transform r)
	{
		// The guide manager sits on the root, outside every window.
		UIGuideManager manager = Add<UIGuideManager>("guide", r);
		// The true flag is needed: the play window is inactive, and without it
		// GetComponentInChildren skips inactive objects.
		InputManager input = ui.playWindow.GetComponentInChildren<InputManager>(true);
		GameObject fury = ui.playWindow.GetComponentInChildren<UIFury>(true).furyButton;
		GameObject mission = ui.playWindow.GetComponentInChildren<UIMission>(true).missionButton;
		// Sixteen targets, one per step; a null means the step gets its own button below.
		GameObject[] targets = { input.joystick.gameObject, input.attackButton, input.critButton, input.runButton, ui.viewButton, fury,
			ui.monsterButtonOnGameOver, ui.upgradeButton, ui.upgradeController.buyButton, null, null, mission, null, null, null, mission };
		// Sixteen flags, matched by index to targets, as are the sixteen hints.
		bool[] next = { true, true, true, true, false, false, true, true, true, false, false, false, false, false, false, false };
		string[] hints = { "Drag the joystick to walk", "Tap to attack", "Tap for a critical strike", "Tap to run", "Tap to change the view",
			"Fury is full: tap to rage", "Visit the monster store", "Upgrade your monster", "Buy a skill", "Go to the stages", "The police are here: tap",
			"Open your missions", "", "", "", "Check your missions" };
		// Sized by targets, so next and hints must be at least as long; all three have sixteen
		// entries.
		manager.guideTaps = new UIGuideTap[targets.Length];
		for (int i = 0; i < targets.Length; i++)
		{
			// Each step is inactive and named by its index: step0 to step15.
			GameObject step = Node("step" + i, manager.transform, false);
			UIGuideTap tap = step.AddComponent<UIGuideTap>();
			tap.current = i;
			tap.isEnableNext = next[i];
			// Only step 0, the joystick, is not a tap step.
			tap.isClick = i != 0;
			// A null target is replaced by a new button under the step: step 9 gets guideTarget9,
			// which then has a UIButton for the delegate added below.
			tap.target = new GameObject[] { targets[i] ?? Button("guideTarget" + i, step.transform) };
			// One highlight per step, a child of the step.
			tap.guide = new UIGuide[] { Add<UIGuide>("highlight", step.transform) };
			Label("hint", step.transform, hints[i]);
			manager.guideTaps[i] = tap;
		}
		// Steps 6 and 7, the monster store and the upgrade screen, each wait one second.
		manager.guideTaps[6].delayTime = 1f;
		manager.guideTaps[7].delayTime = 1f;
		// Step 9's own button leaves the upgrade screen for the stage list.
		EventDelegate.Add(manager.guideTaps[9].target[0].GetComponent<UIButton>().onClick, ui.StageGuide);
		// Step 10 holds until it is tapped.
		manager.guideTaps[10].isWaitForTap = true;
	}

	static void Coins(string name, Transform parent)
	{
		// Label and update script share one object, so the script finds the label as a sibling
		// component.
		Add<UILabel>(name, parent).gameObject.AddComponent<UIUpdateLabel>();
	}

	// A card carousel: the scroll view, dragged by its cards (each with a collider), the cards named with their index.
	static void Selection(UISelection s, Transform parent)
	{
		// The scroll view goes under parent, with the grid below it and the cards below the grid.
		s.mScrollView = Add<UIScrollView>("scrollView", parent);
		s.mCenterOnChild = Add<UICenterOnChild>("grid", s.mScrollView.transform);
		s.monsterTrans = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			s.monsterTrans[i] = Node("card" + i, s.mCenterOnChild.transform).transform;
			// Cards sit 300 units apart along x: card0 at 0 and card3 at 900.
			s.monsterTrans[i].localPosition = new Vector3(300f * i, 0f, 0f);
			s.monsterTrans[i].gameObject.AddComponent<BoxCollider>();
			// Both are on each card, so a drag that starts on a card reaches the scroll view.
			s.monsterTrans[i].gameObject.AddComponent<UIDragScrollView>();
		}
	}

	// The skill tree: for each monster a window of its 15 skill buttons, named by their table rows;
	// the buy button with its UIButton, and the two point dialogs with their buttons and labels inside.
	static void Upgrade(UIMain ui)
	{
		UIUpgrade up = ui.upgradeWindow.AddComponent<UIUpgrade>();
		ui.upgradeController = up;
		// Reads monsterController, so UI must have set it before calling this.
		up.uiMonster = ui.monsterController;
		up.monsterWindow = new GameObject[4];
		// Sixty slots: fifteen for each of the four monsters.
		up.skillButton = new GameObject[60];
		for (int m = 0; m < 4; m++)
		{
			up.monsterWindow[m] = Node("skills" + m, ui.upgradeWindow.transform);
			// Each monster writes only its own block: monster 2 fills slots 30 to 44.
			int i = m * 15;
			// Twenty candidate names, Atk Lv1 to Vit Lv5; a name is kept only if the monster's
			// table has that row, and at most fifteen per monster.
			foreach (string skill in new string[] { "Atk", "Def", "Dex", "Vit" })
				for (int lv = 1; lv <= 5; lv++)
				{
					string name = skill + " Lv" + lv;
					// If a table had all twenty rows, the first fifteen (Atk, Def, Dex) would be
					// kept and Vit dropped; with fewer rows the block's last slots stay null.
					if (i >= m * 15 + 15 || !SkillRow(m, name))
						continue;
					GameObject b = Button(name, up.monsterWindow[m].transform);
					// Each skill button has a child label named Label, empty until the screen
					// writes it.
					Label("Label", b.transform, "");
					up.skillButton[i++] = b;
				}
		}
		up.buyButton = Button("buyButton", ui.upgradeWindow.transform);
		up.buyUIButton = up.buyButton.GetComponent<UIButton>();
		// Both point dialogs are inactive windows with their tween; their yes and no buttons are
		// set before Fill.
		up.restoreSpWindow = Window("restoreSpWindow", ui.upgradeWindow.transform, out up.restoreSpTween);
		up.restoreSpYesButton = Button("restoreSpYesButton", up.restoreSpWindow.transform);
		up.restoreSpNoButton = Button("restoreSpNoButton", up.restoreSpWindow.transform);
		up.buySpWindow = Window("buySpWindow", ui.upgradeWindow.transform, out up.buySpTween);
		up.buySpYesButton = Button("buySpYesButton", up.buySpWindow.transform);
		up.buySpNoButton = Button("buySpNoButton", up.buySpWindow.transform);
		up.spNumLabel = Add<UILabel>("spNumLabel", up.buySpWindow.transform);
		up.spPriceLabel = Add<UILabel>("spPriceLabel", up.buySpWindow.transform);
		// Fills only what is still empty, which includes the two update labels handled next.
		Fill(up, ui.upgradeWindow.transform);
		foreach (UIUpdateLabel l in new UIUpdateLabel[] { up.spUpdateLabel, up.coinUpdateLabel })
			l.gameObject.AddComponent<UILabel>();
		// Only the point label is set to Sp; the coin label keeps the type's default.
		up.spUpdateLabel.uiType = UIUpdateLabel.UIType.Sp;
	}

	static bool SkillRow(int monster, string name)
	{
		// Loads the table named after the monster under Data/; without a table, or with no
		// matching row, no button is made.
		TextAsset table = Resources.Load("Data/" + GameController.monsterName[monster]) as TextAsset;
		// A row must start right after a newline with the name and a comma, so the table's first
		// line never matches, and "Atk Lv1" does not match a row "Atk Lv10,".
		return table != null && table.text.Contains("\n" + name + ",");
	}

	// The stage list: six items, each with its number, picture, stars and lock.
	static void Stage(UIMain ui)
	{
		UIStage stage = ui.stageWindow.AddComponent<UIStage>();
		ui.stageController = stage;
		// The list sits 300 units left of centre.
		stage.wrapContent = Add<NewWrapContent>("list", ui.stageWindow.transform);
		stage.wrapContent.transform.localPosition = new Vector3(-300f, 0f, 0f);
		// The items below become children of the list, which is the parent UIStage is given.
		stage.parent = stage.wrapContent.transform;
		for (int i = 0; i < 6; i++)
		{
			// Each of the six items has a collider for taps.
			GameObject item = Node("item" + i, stage.parent);
			item.AddComponent<BoxCollider>();
			// The item's parts are found by their short names and built by hand because they are
			// not fields: a label, a texture, a holder of three star sprites, and a lock holding a
			// label.
			Label("ST", item.transform, "");
			Add<UITexture>("FT", item.transform);
			Transform stars = Node("CD", item.transform).transform;
			foreach (string s in new string[] { "S1", "S2", "S3" })
				Add<UISprite>(s, stars);
			Label("LA", Node("UK", item.transform).transform, "");
		}
		// Fill adds the rest of UIStage's fields, with tex as an array of two.
		Fill(stage, ui.stageWindow.transform, "tex", 2);
	}

	// The play screen: the view and pause buttons and the HUD scripts, each on its own object.
	static void Play(UIMain ui)
	{
		Transform play = ui.playWindow.transform;
		ui.viewButton = Button("viewButton", play);
		// The view script sits on its button, with an inactive transition cover whose tween is
		// switched off.
		UIView view = ui.viewButton.AddComponent<UIView>();
		view.transitionWindow = Node("transitionWindow", play, false);
		view.transitionWindow.AddComponent<UIWidget>();
		view.transitionTween = view.transitionWindow.AddComponent<TweenAlpha>();
		view.transitionTween.enabled = false;
		ui.pauseButton = Button("pauseButton", play);
		ui.playCoinButton = Button("playCoinButton", play);
		UIStatus status = Add<UIStatus>("status", play);
		// Five entries for wantedLvGo, then a UILabel is added to the coin label's object.
		Fill(status, status.transform, "wantedLvGo", 5);
		status.playCoinLabel.gameObject.AddComponent<UILabel>();
		UIFury fury = Add<UIFury>("fury", play);
		// Made by hand with a switched-off TweenAlpha, so Fill keeps this button.
		fury.furyButton = Button("furyButton", fury.transform);
		fury.furyButton.AddComponent<TweenAlpha>().enabled = false;
		Fill(fury, fury.transform);
		UIMission mission = Add<UIMission>("mission", play);
		// Three missions, each with a label, a star and a progress label.
		Fill(mission, mission.transform, "missionLabel", 3, "starSprite", 3, "pgLabel", 3);
		InputManager input = Add<InputManager>("input", play);
		GameObject stick = Node("joystick", play);
		// With one unit per pixel from the centre, the stick sits 300 px left and 140 px below the
		// middle of the screen.
		stick.transform.localPosition = new Vector3(-300f, -140f, 0f);
		stick.AddComponent<UIWidget>();
		// A widget and a collider so that touches on the stick are caught.
		stick.AddComponent<BoxCollider>();
		input.joystick = stick.AddComponent<Joystick>();
		input.joystick.fgSprite = Add<UISprite>("fgSprite", stick.transform);
		// The stick's front sprite and its transform are set before Fill so they are the same
		// object.
		input.joystick.fgTrans = input.joystick.fgSprite.transform;
		Fill(input.joystick, stick.transform);
		input.critButton = Button("critButton", input.transform);
		input.runButton = Button("runButton", input.transform);
		input.critTicking = Add<UITicking>("ticking", input.critButton.transform);
		// Each cooldown display is a child of its own button, both named ticking.
		input.runTicking = Add<UITicking>("ticking", input.runButton.transform);
		// attackButton is still empty here, so Fill makes it; since its name contains Button, it
		// gets the sprite, collider and UIButton.
		Fill(input, input.transform);
	}
}

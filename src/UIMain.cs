/*
 * Runs the menu and in-game screens. It turns NGUI windows on and off, plays their tweens, and
 * keeps UIManager's state stack matched to what is on screen, so that Escape and the return
 * buttons know where to go. Start wires the buttons and runs Loading, which waits for TileManager
 * and then opens the bonus window, a sale, the home screen or the first guide. Most screen changes
 * follow one pattern: turn Escape off, play the current screen's tweens backward, swap the active
 * windows in the forward tween's start callback, then push or pop the state and turn Escape back
 * on in its finish callback. Several handlers read UIManager.Peek() to pick a source or a
 * destination.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMain : Singleton<UIMain>
{
	/// <summary>
	/// Root objects of the windows, switched with NGUITools.SetActive. Once the sale has ended,
	/// DestroySaleButton destroys saleWindow and sets it to null.
	/// </summary>
	public GameObject homeWindow;
	public GameObject quitGameWindow;
	public GameObject settingPanel;
	public GameObject settingWindow;
	public GameObject creditWindow;
	public GameObject pauseWindow;
	public GameObject bonusWindow;
	public GameObject saleWindow;
	public GameObject monsterWindow;
	public GameObject monsterSelectionWindow;
	public GameObject achievementSelectionWindow;
	public GameObject upgradeWindow;
	public GameObject playWindow;
	public GameObject coinWindow;
	public GameObject gameOverWindow;
	public GameObject rateWindow;
	public GameObject achievementWindow;
	public GameObject statisticWindow;
	public GameObject stageWindow;
	public GameObject loadingWindow;

	/// <summary>
	/// Buttons wired in InitListener. All the setting buttons share one handler, and so do all the
	/// coin buttons; those handlers read UIManager.Peek() to learn which screen they were pressed
	/// on.
	/// </summary>
	public GameObject stageModeButton;
	public GameObject endlessModeButton;
	public GameObject moreGamesButton;
	public GameObject bonusButton;
	public GameObject saleButton;
	public GameObject gameOverSaleButton;
	public GameObject monsterButton;
	public GameObject upgradeButton;
	public GameObject achievementButton;
	public GameObject statisticButton;
	public GameObject homeSettingButton;
	public GameObject monsterSettingButton;
	public GameObject achievementSettingButton;
	public GameObject upgradeSettingButton;
	public GameObject coinSettingButton;
	public GameObject gameOverSettingButton;
	public GameObject stageSettingButton;
	public GameObject creditButton;
	public GameObject viewButton;
	public GameObject pauseButton;
	public GameObject homeButtonOnPause;
	public GameObject resumeButtonOnPause;
	public GameObject homeButtonOnGameOver;
	public GameObject restartButtonOnGameOver;
	public GameObject monsterButtonOnGameOver;
	public GameObject homeCoinButton;
	public GameObject monsterCoinButton;
	public GameObject achievementCoinButton;
	public GameObject upgradeCoinButton;
	public GameObject playCoinButton;
	public GameObject gameOverCoinButton;
	public GameObject stageCoinButton;
	public GameObject saleReturnButton;
	public GameObject monsterReturnButton;
	public GameObject achievementReturnButton;
	public GameObject upgradeReturnButton;
	public GameObject settingReturnButton;
	public GameObject coinReturnButton;
	public GameObject statisticReturnButton;
	public GameObject stageReturnButton;

	/// <summary>
	/// Sub-window controllers. saleController becomes null after DestroySaleButton, so every use of
	/// it is guarded by !GameData.IsSaleEnd.
	/// </summary>
	public UISale saleController;
	public UIBonus bonusController;
	public UIMonster monsterController;
	public UIStage stageController;
	public UIUpgrade upgradeController;
	public UIAchievement achievementController;

	/// <summary>
	/// Latches to true inside DestroySaleButton, so the Destroy calls there run at most once.
	/// </summary>
	private bool isSaleDestroyed = false;

	/// <summary>
	/// Single tweeners are overlays that are reset and played forward in place. The arrays animate
	/// whole screens and go through the array PlayTween overload, where only element 0 carries the
	/// finish callback.
	/// </summary>
	public UITweener settingTween;
	public UITweener creditTween;
	public UITweener saleTween;
	public UITweener pauseTween;
	public UITweener statisticTween;
	public UITweener[] monsterTween;
	public UITweener[] achievementTween;
	public UITweener[] homeTween;
	public UITweener[] playTween;
	public UITweener[] upgradeTween;
	public UITweener[] gameOverTween;
	public UITweener[] coinTween;
	public UITweener[] stageTween;

	/// <summary>
	/// On low-end phones InitNotify sets this to null. On other phones it is deactivated when
	/// GetBonusDayCount returns -1.
	/// </summary>
	public GameObject bonusRoundParticle;

	/// <summary>
	/// Latch that makes StartGuide start the first guide at most once, even if it is called
	/// repeatedly.
	/// </summary>
	private bool isGuideStarted = false;
	/// <summary>
	/// Read and cleared by OnClickMonsterReturnButton. While it is true, leaving the monster window
	/// goes to the stage window instead of home.
	/// </summary>
	public bool IsReturnToStageFromUpgrade;
	
	/// <summary>
	/// Background turned on each time the monster window is shown.
	/// </summary>
	public GameObject monsterBg;

	/// <summary>
	/// Listeners are wired before anything else. Escape stays off and the game stays Paused until
	/// Loading finishes. Loading is pushed so that StartGuide's Peek() == Loading check can pass
	/// during startup.
	/// </summary>
	void Start()
	{
		InitReceiver();
		InitListener();
		GameController.EnableEscape(false);
		GameController.SetState(GameState.Paused);
		UIManager.Push(UIState.Loading);
		NGUITools.SetActive(loadingWindow, true);
		MovementEffects.Timing.RunCoroutine(Loading());
	}

	/// <summary>
	/// MovementEffects coroutine; each yield waits one frame. It waits until the loading window is
	/// really active, then two more frames, before hiding the platform loader, so the window is on
	/// screen first. It then waits for TileManager.IsInit and one more frame before leaving
	/// loading.
	/// </summary>
	IEnumerator<float> Loading()
	{
		while (!loadingWindow.activeInHierarchy)
			yield return MovementEffects.Timing.WaitForOneFrame;
		yield return MovementEffects.Timing.WaitForOneFrame;
		yield return MovementEffects.Timing.WaitForOneFrame;
		Platform.HideFakeLoading();
		while (!Singleton<TileManager>.Instance.IsInit)
			yield return MovementEffects.Timing.WaitForOneFrame;
		yield return MovementEffects.Timing.WaitForOneFrame;
		// confirm loading finished
		NGUITools.SetActive(loadingWindow, false);
		// The small full-screen ad is shown on every launch. The "AdShow" event is sent only for
		// users without ad-free.
		Platform.ShowFullScreenSmall();
		if (!Platform.IsAdFree())
			Platform.FlurrySend("AdShow");

		// Once the first guide is finished, the stack is reset to just Home. After that, a bonus
		// day takes priority, then a sale pop, then the plain home tween. Escape comes back on
		// only in the chosen path.
		if (GameData.IsFirstNodeGuideFinished())
		{
			UIManager.Clear();
			UIManager.Push(UIState.Home);
			// When the bonus window opens here, the home window is never activated.
			// CloseBonusWindow shows it later, because Home sits under Bonus on the stack.
			if (!OpenBonusWindowWhileLoading())
			{
				UISalePop.Instance.AddSalePop();
				if (UISalePop.Instance.IsPopSale())
				{
					// The sale window opens directly over the loading screen with Home under it,
					// so OnClickSaleReturnButton's Home case brings the home window in when the
					// sale is closed.
					PlayTween(saleTween, true, delegate()
					{
						NGUITools.SetActive(saleWindow, true);
					},
					delegate()
					{
						UIManager.Push(UIState.Sale);
						GameController.EnableEscape(true);
					}
					);
				}
				else
				{
					Platform.ShowFeatureView();
					PlayTween(homeTween, true, delegate()
					{
						NGUITools.SetActive(homeWindow, true);
						// false skips the online-time update that the default InitNotify call
						// performs.
						InitNotify(false);
					}, 
					delegate()
					{
						GameController.EnableEscape(true);
					});
				}
			}
		}
		else
		{
			// With the first guide unfinished, the guide starts here only if the full-screen ad is
			// not ready. Otherwise it waits for an outside call to the public StartGuide, which is
			// still allowed while Loading is on top.
			UISalePop.Instance.AddSalePop();
			if (!Platform.IsFullScreenSmallReady())
				StartGuide();
		}
		// DestroyGuide runs only after every guide has been finished.
		if (GameData.IsAllGuideFinished())
			Singleton<UIGuideManager>.Instance.DestroyGuide();
		Singleton<MusicManager>.Instance.Play();
	}
	
	/// <summary>
	/// Acts only while the first node guide is unfinished, has not been started, and Loading is
	/// still the top state. Once Loading has been cleared from the stack, later calls do nothing.
	/// </summary>
	public void StartGuide()
	{
		if (!GameData.IsFirstNodeGuideFinished() && !isGuideStarted && UIManager.Peek() == UIState.Loading)
		{
			isGuideStarted = true;
			PlayGuide();
			Singleton<UIGuideManager>.Instance.StartFirstNodeGuide();
		}
	}

	/// <summary>
	/// Refreshes the home-screen badges. It runs on every arrival at home, and also by default when
	/// returning from the coin window to Home. Passing false skips GameController.UpdateOnlineTime.
	/// </summary>
	void InitNotify (bool isUpdateTime = true)
	{
		Singleton<UIMoreGames>.Instance.Notify();
		if (isUpdateTime)
			GameController.UpdateOnlineTime(GameController.current, false);
		Singleton<UIAchievementNotify>.Instance.Notify();
		// Running this on each arrival at home removes the sale UI the first time home is shown
		// after the sale has ended.
		DestroySaleButton();
		if (Performance.IsLowPhone)
			bonusRoundParticle = null;
		else
		{
			// -1 from GetBonusDayCount means there is no bonus day, the same test
			// OpenBonusWindowWhileLoading and StageGuide use.
			if (Platform.GetBonusDayCount() == -1)
				NGUITools.SetActive(bonusRoundParticle, false);
		}
	}

	/// <summary>
	/// Destroys both sale buttons and the sale window, and nulls their fields along with
	/// saleController and saleTween. It does this only once GameData.IsSaleEnd is true and only the
	/// first time.
	/// </summary>
	public void DestroySaleButton()
	{
		if (GameData.IsSaleEnd && !isSaleDestroyed)
		{
			isSaleDestroyed = true;
			Destroy(saleButton);
			saleButton = null;
			Destroy(gameOverSaleButton);
			gameOverSaleButton = null;
			saleController = null;
			saleTween = null;
			Destroy(saleWindow);
			saleWindow = null;
		}
	}

	/// <summary>
	/// Opens the bonus window without any tween, because home is not showing yet during loading. It
	/// pushes Bonus on top of Home and returns true. It returns false when there is no bonus day or
	/// the first guide is unfinished.
	/// </summary>
	bool OpenBonusWindowWhileLoading()
	{
		if (Platform.GetBonusDayCount() != -1 && GameData.IsFirstNodeGuideFinished())
		{
			GameController.EnableEscape(false);
			NGUITools.SetActive(bonusWindow, true);
			bonusController.Init();
			UIManager.Push(UIState.Bonus);
			GameController.EnableEscape(true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same test as OpenBonusWindowWhileLoading, but it goes through OnClickBonusButton, which
	/// first tweens the home screen out.
	/// </summary>
	bool OpenBonusWindow()
	{
		if (Platform.GetBonusDayCount() != -1 && GameData.IsFirstNodeGuideFinished())
		{
			OnClickBonusButton(bonusWindow);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The start callback runs synchronously before Play, so windows activated in it are live from
	/// the tween's first frame. SetOnFinished replaces any earlier finish callback. Passing null
	/// clears the list so a stale callback from an earlier transition cannot fire again.
	/// </summary>
	public static void PlayTween(UITweener tweener, bool isForward, EventDelegate.Callback callbackOnStarted, EventDelegate.Callback callbackOnFinished)
	{
		if (callbackOnStarted != null)
			callbackOnStarted();
		if (callbackOnFinished != null)
			tweener.SetOnFinished(callbackOnFinished);
		else
			tweener.onFinished.Clear();
		tweener.Play(isForward);
	}
	
	/// <summary>
	/// Needs at least one element, because only tweener[0] gets or clears the finish callback. The
	/// finish callback therefore fires when element 0 ends, whatever the others are doing.
	/// </summary>
	public static void PlayTween(UITweener[] tweener, bool isForward, EventDelegate.Callback callbackOnStarted, EventDelegate.Callback callbackOnFinished)
	{
		if (callbackOnStarted != null)
			callbackOnStarted();
		if (callbackOnFinished != null)
			tweener[0].SetOnFinished(callbackOnFinished);
		else
			tweener[0].onFinished.Clear();
		for (int i = 0; i < tweener.Length; ++i)
		{
			tweener[i].Play(isForward);
		}
	}
	
	/// <summary>
	/// Does nothing unless UIEndlessLock.isEnabled. IsStageMode = false selects endless play. The
	/// stack becomes just Playing before the tweens start, while Escape is off.
	/// </summary>
	void OnClickEndlessButton(GameObject button)
	{
		if (UIEndlessLock.isEnabled)
		{
			GameController.EnableEscape(false);
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
			Platform.HideFeatureView();
			UIManager.Clear();
			UIManager.Push(UIState.Playing);
			GameController.IsStageMode = false;
			Singleton<CharacterStatus>.Instance.Init();
			// Chained transition: the home tweens run backward, and when they finish the play
			// tweens run forward. Pause and Escape come back on only after the mission display has
			// opened.
			PlayTween(homeTween, false, null, delegate() {
				PlayTween(playTween, true, delegate(){
					NGUITools.SetActive(homeWindow, false);
					NGUITools.SetActive(playWindow, true);
					Singleton<InputManager>.Instance.Init();
					Singleton<UIStatus>.Instance.Init();
					Singleton<UIRadar>.Instance.Init();
					Singleton<UIFury>.Instance.Init();
				}, delegate(){
					Singleton<UIMission>.Instance.OpenMission();
					GameController.EnableEscape(true);
					GameController.EnablePause(true);
				});
			});
		}
	}
	
	/// <summary>
	/// Entered only from StartGuide. It starts stage 1 with no home tween and no finish callback,
	/// so Escape is not turned back on here.
	/// </summary>
	void PlayGuide()
	{
		UIManager.Clear();
		UIManager.Push(UIState.Playing);
		GameController.IsStageMode = true;
		Singleton<StageManager>.Instance.Init(1);
		Singleton<CharacterStatus>.Instance.Init();
		PlayTween(playTween, true, delegate(){
			NGUITools.SetActive(playWindow, true);
			Singleton<InputManager>.Instance.Init();
			Singleton<UIStatus>.Instance.Init();
			Singleton<UIRadar>.Instance.Init();
			Singleton<UIFury>.Instance.Init();
		}, null);
	}
	
	/// <summary>
	/// Ends the guide's trip through the upgrade window. The stack is reset to Home. On a bonus
	/// day, Stage is pushed before Bonus, so CloseBonusWindow pops Bonus, sees Stage, and brings
	/// the stage window in. Without a bonus day it tweens straight to the stage screen.
	/// </summary>
	public void StageGuide()
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		UIManager.Clear();
		UIManager.Push(UIState.Home);
		if (Platform.GetBonusDayCount() != -1)
		{
			UIManager.Push(UIState.Stage);
			PlayTween(upgradeTween, false, null, delegate() {
				NGUITools.SetActive(upgradeWindow, false);
				NGUITools.SetActive(bonusWindow, true);
				bonusController.Init();
				UIManager.Push(UIState.Bonus);
				GameController.EnableEscape(true);
			});
		}
		else
		{
			PlayTween(upgradeTween, false, null, delegate() {
				PlayTween(stageTween, true, delegate() {
					NGUITools.SetActive(upgradeWindow, false);
					NGUITools.SetActive(stageWindow, true);
					stageController.Init();
					Platform.ShowFeatureView();
				}, delegate() {
					UIManager.Push(UIState.Stage);
					GameController.EnableEscape(true);
				});
			});
		}
	}
	
	/// <summary>
	/// index goes to StageManager.Init before the tweens start. For example, PlayStage(3) clears
	/// the stack to Playing, sets up stage 3, then swaps the stage window for the play window.
	/// </summary>
	public void PlayStage(int index)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		GameController.IsStageMode = true;
		Platform.HideFeatureView();
		UIManager.Clear();
		UIManager.Push(UIState.Playing);
		Singleton<StageManager>.Instance.Init(index);
		Singleton<CharacterStatus>.Instance.Init();
		PlayTween(stageTween, false, null, delegate() {
			PlayTween(playTween, true, delegate(){
				NGUITools.SetActive(stageWindow, false);
				NGUITools.SetActive(playWindow, true);
				Singleton<InputManager>.Instance.Init();
				Singleton<UIStatus>.Instance.Init();
				Singleton<UIRadar>.Instance.Init();
				Singleton<UIFury>.Instance.Init();
			}, delegate(){
				Singleton<UIMission>.Instance.OpenMission();
				GameController.EnableEscape(true);
				GameController.EnablePause(true);
			});
		});
	}
	
	/// <summary>
	/// Stage is pushed on top of Home, so OnClickStageReturnButton's Pop uncovers Home again.
	/// </summary>
	void OnClickStageButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		PlayTween(homeTween, false, null, delegate() {
			PlayTween(stageTween, true, delegate() {
				NGUITools.SetActive(homeWindow, false);
				NGUITools.SetActive(stageWindow, true);
				stageController.Init();
			}, delegate() {
				UIManager.Push(UIState.Stage);
				GameController.EnableEscape(true);
				GameController.EnablePause(true);
			});
		});
	}
	
	/// <summary>
	/// After the Pop, Home is on top. That is the state OnClickSaleButton needs to take its Home
	/// branch when IsPopOnMain asks for a sale.
	/// </summary>
	void OnClickStageReturnButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		PlayTween(stageTween, false, null, delegate() {
			PlayTween(homeTween, true, delegate() {
				NGUITools.SetActive(stageWindow, false);
				NGUITools.SetActive(homeWindow, true);
				InitNotify();
			}, delegate() {
				UIManager.Pop();
				GameController.EnableEscape(true);
				if (!GameData.IsSaleEnd)
					saleController.LoadTexture();
				if (UISalePop.Instance.IsPopOnMain())
					OnClickSaleButton(saleButton);
			});
		});
	}
	
	/// <summary>
	/// Opens the platform's more-games view without touching any window or the state stack.
	/// </summary>
	public void OnClickMoreGamesButton(GameObject button)
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		GameData.SetMoreGamesState();
		Singleton<UIMoreGames>.Instance.Notify();
		Platform.ShowMoreGames();
		Platform.FlurrySend("MoreGames");
	}
	
	void OnClickMoreGamesReturnButton()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
	}
	
	/// <summary>
	/// Monster is pushed over Home only after the tweens finish. The sale may then pop over it, and
	/// OnClickSaleButton takes its Monster branch.
	/// </summary>
	void OnClickMonsterButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		PlayTween(homeTween, false, null, delegate() {
			PlayTween(monsterTween, true, delegate() {
				NGUITools.SetActive(homeWindow, false);
				NGUITools.SetActive(monsterWindow, true);
				NGUITools.SetActive(monsterBg, true);
				NGUITools.SetActive(monsterSelectionWindow, true);
				monsterController.Init(true, -1);
				Singleton<UIViewportSelection>.Instance.Init(true);
			}, delegate() {
				UIManager.Push(UIState.Monster);
				GameController.EnableEscape(true);
				if (UISalePop.Instance.IsPopOnStore())
					OnClickSaleButton(saleButton);
			});
		});
	}
	
	/// <summary>
	/// Each branch saves the selected monster with SetMonster while swapping windows. The stage
	/// branch rebuilds the stack as Home then Stage, so Stage's own return button later pops back
	/// to Home.
	/// </summary>
	void OnClickMonsterReturnButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		if (IsReturnToStageFromUpgrade)
		{
			IsReturnToStageFromUpgrade = false;
			UIManager.Clear();
			UIManager.Push(UIState.Home);
			PlayTween(monsterTween, false, null, delegate() {
				PlayTween(stageTween, true, delegate() {
					NGUITools.SetActive(monsterWindow, false);
					Singleton<GameController>.Instance.SetMonster(monsterController.Current);
					NGUITools.SetActive(stageWindow, true);
					stageController.Init();
					Platform.ShowFeatureView();
				}, delegate() {
					UIManager.Push(UIState.Stage);
					GameController.EnableEscape(true);
				});
			});
		}
		else
		{
			PlayTween(monsterTween, false, null, delegate() {
				PlayTween(homeTween, true, delegate() {
					NGUITools.SetActive(monsterWindow, false);
					Singleton<GameController>.Instance.SetMonster(monsterController.Current);
					NGUITools.SetActive(homeWindow, true);
					InitNotify();
				}, delegate() {
					UIManager.Pop();
					GameController.EnableEscape(true);
					if (!GameData.IsSaleEnd)
						saleController.LoadTexture();
					if (UISalePop.Instance.IsPopOnMain())
						OnClickSaleButton(saleButton);
				});
			});
		}
	}
	
	void OnClickAchievementButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		PlayTween(homeTween, false, null, delegate() {
			PlayTween(achievementTween, true, delegate() {
				NGUITools.SetActive(homeWindow, false);
				NGUITools.SetActive(achievementWindow, true);
				NGUITools.SetActive(monsterSelectionWindow, true);
				achievementController.Init(true, -1);
				Singleton<UIViewportSelection>.Instance.Init(false);
			}, delegate() {
				UIManager.Push(UIState.Achievement);
				GameController.EnableEscape(true);
			});
		});
	}
	
	void OnClickAchievementReturnButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		PlayTween(achievementTween, false, null, delegate() {
			PlayTween(homeTween, true, delegate() {
				NGUITools.SetActive(achievementWindow, false);
				NGUITools.SetActive(homeWindow, true);
				InitNotify();
			}, delegate() {
				UIManager.Pop();
				GameController.EnableEscape(true);
				if (!GameData.IsSaleEnd)
					saleController.LoadTexture();
				if (UISalePop.Instance.IsPopOnMain())
					OnClickSaleButton(saleButton);
			});
		});
	}
	
	/// <summary>
	/// If the selected monster is locked (GetLock is true), the button buys it instead of opening
	/// the upgrade window.
	/// </summary>
	void OnClickUpgradeButton(GameObject button)
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		UIGameOver.SetSpTip(false);
		if (GameData.GetLock(monsterController.Current))
		{
			monsterController.BuyMonster();
		}
		else
		{
			GameController.EnableEscape(false);
			Platform.HideFeatureView();
			PlayTween(monsterTween, false, null, delegate() {
				PlayTween(upgradeTween, true, delegate() {
					NGUITools.SetActive(monsterWindow, false);
					NGUITools.SetActive(upgradeWindow, true);
					upgradeController.Init();
				}, delegate() {
					UIManager.Push(UIState.Upgrade);
					// At guide steps 8 and 9 of the third guide node, Escape stays off so the
					// guide cannot be left with the back key.
					if (!GameData.IsThirdNodeGuideFinished())
						if (UIGuideManager.Current == 8 || UIGuideManager.Current == 9)
						{
							GameController.EnableEscape(false);
							return;
						}
					GameController.EnableEscape(true);
				});
			});
		}
	}
	
	/// <summary>
	/// Pops Upgrade to uncover Monster again. Init(false, -1) is used here, while arriving from
	/// home uses Init(true, -1).
	/// </summary>
	void OnClickUpgradeReturnButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		PlayTween(upgradeTween, false, null, delegate() {
			PlayTween(monsterTween, true, delegate() {
				NGUITools.SetActive(upgradeWindow, false);
				NGUITools.SetActive(monsterWindow, true);
				NGUITools.SetActive(monsterBg, true);
				NGUITools.SetActive(monsterSelectionWindow, true);
				monsterController.Init(false, -1);
				Singleton<UIViewportSelection>.Instance.Init(true);
				Platform.ShowFeatureView();
			}, delegate() {
				UIManager.Pop();
				GameController.EnableEscape(true);
			});
		});
	}
	
	/// <summary>
	/// The selection window of the screen underneath is hidden while settings are open.
	/// OnClickSettingReturnButton turns it back on based on the state below Setting. Setting is
	/// pushed only after the tween finishes.
	/// </summary>
	void OnClickSettingButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		switch(UIManager.Peek())
		{
			case UIState.Monster:
				NGUITools.SetActive(monsterSelectionWindow, false);
				break;
			case UIState.Achievement:
				NGUITools.SetActive(achievementSelectionWindow, false);
				break;
		}
		NGUITools.SetActive(settingPanel, true);
		NGUITools.SetActive(creditWindow, false);
		settingTween.ResetToBeginning();
		settingTween.SetOnFinished(delegate() {
			UIManager.Push(UIState.Setting);
			GameController.EnableEscape(true);
		});
		settingTween.PlayForward();
	}

	/// <summary>
	/// Pops Setting first, so Peek() returns the screen underneath; Monster and Achievement then
	/// restore their selection views and animations. Escape is not turned off here.
	/// </summary>
	void OnClickSettingReturnButton(GameObject button)
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		NGUITools.SetActive(settingPanel, false);
		UIManager.Pop();
		switch (UIManager.Peek())
		{
			case UIState.Monster:
				NGUITools.SetActive(monsterSelectionWindow, true);
				Singleton<UIViewportSelection>.Instance.Init(true);
				monsterController.InitAnim();
				break;
			case UIState.Achievement:
				NGUITools.SetActive(achievementSelectionWindow, true);
				Singleton<UIViewportSelection>.Instance.Init(false);
				achievementController.InitAnim();
				break;
		}
		Singleton<MusicManager>.Instance.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Swaps the setting window for the credit window inside the open settings panel and pushes
	/// Credit over Setting once the tween finishes.
	/// </summary>
	void OnClickCreditButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		NGUITools.SetActive(settingWindow, false);
		NGUITools.SetActive(creditWindow, true);
		creditTween.ResetToBeginning();
		creditTween.SetOnFinished(delegate() {
			UIManager.Push(UIState.Credit);
			GameController.EnableEscape(true);
		});
		creditTween.PlayForward();
	}
	
	/// <summary>
	/// Statistic is pushed only after the tween finishes. The return button hides the window with
	/// no tween.
	/// </summary>
	void OnClickStatisticButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		NGUITools.SetActive(statisticWindow, true);
		statisticTween.ResetToBeginning();
		statisticTween.SetOnFinished(delegate() {
			UIManager.Push(UIState.Statistic);
			GameController.EnableEscape(true);
		});
		statisticTween.PlayForward();
	}
	
	void OnClickStatisticReturnButton(GameObject button)
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		NGUITools.SetActive(statisticWindow, false);
		UIManager.Pop();
	}

	/// <summary>
	/// Bonus is pushed over the current top, normally Home, so CloseBonusWindow can return to it.
	/// </summary>
	void OnClickBonusButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		Platform.HideFeatureView();
		PlayTween(homeTween, false, null, delegate() {
			NGUITools.SetActive(homeWindow, false);
			NGUITools.SetActive(bonusWindow, true);
			bonusController.Init();
			UIManager.Push(UIState.Bonus);
			GameController.EnableEscape(true);
		});
	}

	/// <summary>
	/// Without a monster, it pops Bonus and tweens back to whichever of Home or Stage is now on
	/// top; no other state is handled. With a monster, the stack becomes Home then Monster and the
	/// monster window opens with Init(true, 1).
	/// </summary>
	public void CloseBonusWindow(bool isGotMonster = false)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		if (!isGotMonster)
		{
			UIManager.Pop();
			switch (UIManager.Peek())
			{
				case UIState.Home:
					PlayTween(homeTween, true, delegate() {
						NGUITools.SetActive(bonusWindow, false);
						NGUITools.SetActive(homeWindow, true);
						InitNotify();
						Platform.ShowFeatureView();
					}, delegate() {
						if (!GameData.IsSaleEnd)
							saleController.LoadTexture();
						GameController.EnableEscape(true);
					});
					break;
				case UIState.Stage:
					PlayTween(stageTween, true, delegate() {
						NGUITools.SetActive(bonusWindow, false);
						NGUITools.SetActive(stageWindow, true);
						stageController.Init();
						Platform.ShowFeatureView();
					}, delegate() {
						GameController.EnableEscape(true);
					});
					break;
			}
		}
		else
		{
			UIManager.Clear();
			UIManager.Push(UIState.Home);
			NGUITools.SetActive(bonusWindow, false);
			PlayTween(monsterTween, true, delegate() {
				NGUITools.SetActive(monsterWindow, true);
				NGUITools.SetActive(monsterBg, true);
				NGUITools.SetActive(monsterSelectionWindow, true);
				monsterController.Init(true, 1);
				Singleton<UIViewportSelection>.Instance.Init(true);
			}, delegate() {
				UIManager.Push(UIState.Monster);
				GameController.EnableEscape(true);
				if (UISalePop.Instance.IsPopOnStore())
					OnClickSaleButton(saleButton);
			});
		}
	}

	/// <summary>
	/// Acts only when IsPauseEnable. It freezes time with a time scale of 0 and starts PauseTimer.
	/// It resets the joysticks so no held direction survives the pause. Paused is pushed when the
	/// overlay tween finishes.
	/// </summary>
	void OnClickPauseButton(GameObject button)
	{
		if (GameController.IsPauseEnable)
		{
			GameController.EnableEscape(false);
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
			GameController.SetState(GameState.Paused);
			GameController.SetTimeScale(0f);
			PauseTimer.StartTimer();
			NGUITools.SetActive(pauseWindow, true);
			pauseTween.ResetToBeginning();
			pauseTween.SetOnFinished(delegate() {
				UIManager.Push(UIState.Paused);
				GameController.EnableEscape(true);
			});
			pauseTween.PlayForward();
			Singleton<InputManager>.Instance.DisableJoystick();
			Singleton<InputManager>.Instance.ResetNGUIJoystick();
			Platform.ShowFeatureView();
		}
	}
	
	/// <summary>
	/// Acts only while the game is paused. It undoes OnClickPauseButton without a tween: time scale
	/// back to 1, timer stopped, joystick on, Paused popped.
	/// </summary>
	void OnClickResumeButtonOnPause(GameObject button)
	{
		if (GameController.IsPaused)
		{
			GameController.SetTimeScale(1f);
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
			PauseTimer.EndTimer();
			NGUITools.SetActive(pauseWindow, false);
			Singleton<InputManager>.Instance.EnableJoystick();
			UIManager.Pop();
			GameController.SetState(GameState.Playing);
			Platform.HideFeatureView();
		}
	}
	
	/// <summary>
	/// Mission effects and FX are cleared and the pause overlay is hidden before the play tweens
	/// reverse. The loading window and LoadingHomeCoroutine then take over.
	/// </summary>
	void OnClickHomeButtonOnPause(GameObject button)
	{
		GameController.SetTimeScale(2f);
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		Platform.HideFeatureView();
		if (Singleton<UIRadar>.Instance)
			Singleton<UIRadar>.Instance.RemoveMissionFX();
		Singleton<UIMission>.Instance.CloseMission();
		ClearFX();
		NGUITools.SetActive(pauseWindow, false);
		GameController.SetTimeScale(1f);
		PlayTween(playTween, false, null, delegate() {
			NGUITools.SetActive(playWindow, false);
			NGUITools.SetActive(loadingWindow, true);
			MovementEffects.Timing.RunCoroutine(LoadingHomeCoroutine());
		});
	}
	
	/// <summary>
	/// The stack is left empty until the home tween finishes and pushes Home. OnApplicationFocus
	/// checks UIManager.Count before calling Peek for this reason. Data is saved before the wait.
	/// </summary>
	IEnumerator<float> LoadingHomeCoroutine()
	{
		GameController.SetState(GameState.Paused);
		Singleton<GameController>.Instance.ResetData();
		UIManager.Clear();
		GameData.SaveData();
		while (!Singleton<TileManager>.Instance.IsInit)
			yield return MovementEffects.Timing.WaitForOneFrame;
		Resources.UnloadUnusedAssets();
		yield return MovementEffects.Timing.WaitForOneFrame;
		NGUITools.SetActive(loadingWindow, false);
		NGUITools.SetActive(homeWindow, true);
		InitNotify();
		Platform.ShowFeatureView();
		// The home window is already active; this short 0.1 second wait comes before its tween
		// starts.
		yield return MovementEffects.Timing.WaitForSeconds(0.1f);
		PlayTween(homeTween, true, null, delegate() {
			UIManager.Push(UIState.Home);
			GameController.EnableEscape(true);
			if (!GameData.IsSaleEnd)
				saleController.LoadTexture();
			if (UISalePop.Instance.IsPopOnMain())
				OnClickSaleButton(saleButton);
		});
	}
	
	/// <summary>
	/// The CurState check makes repeat calls do nothing once GameOver is set. KillCoroutines stops
	/// every running MovementEffects coroutine. The time scale stays at 2 until the game-over tween
	/// finishes, then goes back to 1.
	/// </summary>
	public void GameOver()
	{
		if (GameController.CurState != GameState.GameOver)
		{
			GameController.EnableEscape(false);
			GameController.SetState(GameState.GameOver);
			GameController.SetTimeScale(2f);
			UIManager.Clear();
			UIManager.Push(UIState.GameOver);
			Singleton<AudioManager>.Instance.PlaySound(AudioManager.GAME_OVER);
			if (Singleton<UIGuideManager>.Instance)
				Singleton<UIGuideManager>.Instance.StopAllGuides();
			MovementEffects.Timing.KillCoroutines();
			if (Singleton<UIRadar>.Instance)
				Singleton<UIRadar>.Instance.RemoveMissionFX();
			if (Singleton<UIMission>.Instance)
				Singleton<UIMission>.Instance.CloseMission();
			ClearFX();
			
			// A sale can pop up only in stage mode, and the check used depends on
			// UIGameOver.isStageSuccess.
			bool isPopSale = false;
			if (GameController.IsStageMode)
			{
				if (UIGameOver.isStageSuccess)
				{
					if (UISalePop.Instance.IsPopOnStageSuccess())
						isPopSale = true;
				}
				else
				{
					if (UISalePop.Instance.IsPopOnStageFail())
						isPopSale = true;
				}
			}
			PlayTween(playTween, false, null, delegate() {
				PlayTween(gameOverTween, true, delegate() {
					NGUITools.SetActive(playWindow, false);
					NGUITools.SetActive(gameOverWindow, true);
					UIGuideManager.EnableGuide(true);
					// The first game over while not rated shows the rate window, pushes Rating
					// over GameOver and turns Escape on; SetRate makes this happen once. In later
					// game overs the ad is shown only when no sale will pop and the ad is ready.
					// HandleStatics gets true when the rate window or the ad was shown.
					if (!GameData.IsRated)
					{
						Singleton<UIGameOver>.Instance.HandleStatics(true);
						NGUITools.SetActive(rateWindow, true);
						UIManager.Push(UIState.Rating);
						GameController.EnableEscape(true);
						GameData.SetRate();
					}
					else
					{
						Platform.ShowFeatureView();
						if (!isPopSale && Platform.IsFullScreenSmallReady())
						{
							Platform.ShowFullScreenSmall();
							Singleton<UIGameOver>.Instance.HandleStatics(true);
							if (!Platform.IsAdFree())
								Platform.FlurrySend("AdShow");
						}
						else
							Singleton<UIGameOver>.Instance.HandleStatics(false);
					}
					if (UIGameOver.isStageSuccess)
						NGUITools.SetActive(gameOverSaleButton, false);
					else
					{
						// When the sale has already ended, DestroySaleButton removes the button
						// that was just activated.
						NGUITools.SetActive(gameOverSaleButton, true);
						DestroySaleButton();
					}
				}, delegate() {
					// Escape is not turned back on here, and ReturnByEscapeKey has no GameOver
					// case, so the back key is inert on the game-over screen.
					GameController.EnablePause(true);
					GameController.SetTimeScale(1f);
					if (!GameData.IsSaleEnd)
						saleController.LoadTexture();
					if (isPopSale)
						OnClickSaleButton(gameOverSaleButton);
				});
			});
		}
	}
	
	void OnClickHomeButtonOnGameOver(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		UIGameOver.SetSpTip(false);
		Singleton<UIGameOver>.Instance.KillCoroutines();
		Platform.HideFeatureView();
		GameController.SetTimeScale(1f);
		PlayTween(gameOverTween, false, null, delegate() {
			NGUITools.SetActive(gameOverWindow, false);
			NGUITools.SetActive(loadingWindow, true);
			MovementEffects.Timing.RunCoroutine(LoadingHomeCoroutine());
		});	
	}
	
	/// <summary>
	/// In stage mode, when IsNotEnoughForUnlockNextStage is true, Restart leads to stage selection
	/// through LoadingStageCoroutine instead of replaying.
	/// </summary>
	void OnClickRestartButtonOnGameOver(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		UIGameOver.SetSpTip(false);
		Singleton<UIGameOver>.Instance.KillCoroutines();
		Platform.HideFeatureView();
		GameController.SetTimeScale(1f);
		if (GameController.IsStageMode && Singleton<StageManager>.Instance.IsNotEnoughForUnlockNextStage())
		{
			PlayTween(gameOverTween, false, null, delegate() {
				MovementEffects.Timing.RunCoroutine(LoadingStageCoroutine());
			});	
		}
		else
		{
			PlayTween(gameOverTween, false, null, delegate() {
				NGUITools.SetActive(gameOverWindow, false);
				NGUITools.SetActive(loadingWindow, true);
				MovementEffects.Timing.RunCoroutine(LoadingPlayCoroutine());
			});	
		}
	}
	
	/// <summary>
	/// Leaves the stack as Home then Stage, the same as entering from home, so stage return pops
	/// back to Home.
	/// </summary>
	IEnumerator<float> LoadingStageCoroutine()
	{
		GameController.SetState(GameState.Paused);
		Singleton<GameController>.Instance.ResetData();
		UIManager.Clear();
		UIManager.Push(UIState.Home);
		GameData.SaveData();
		NGUITools.SetActive(gameOverWindow, false);
		NGUITools.SetActive(loadingWindow, true);
		while (!Singleton<TileManager>.Instance.IsInit)
			yield return MovementEffects.Timing.WaitForOneFrame;
		yield return MovementEffects.Timing.WaitForOneFrame;
		Platform.ShowFeatureView();
		NGUITools.SetActive(loadingWindow, false);
		NGUITools.SetActive(stageWindow, true);
		stageController.Init();
		yield return MovementEffects.Timing.WaitForOneFrame;
		PlayTween(stageTween, true, null, delegate() {
			UIManager.Push(UIState.Stage);
			GameController.EnableEscape(true);
		});
	}
	
	/// <summary>
	/// The stack is reset to Playing. In stage mode StageManager.Init is called with no index
	/// before the wait for TileManager.
	/// </summary>
	IEnumerator<float> LoadingPlayCoroutine()
	{
		GameController.SetState(GameState.Paused);
		Singleton<GameController>.Instance.ResetData();
		UIManager.Clear();
		UIManager.Push(UIState.Playing);
		if (GameController.IsStageMode)
			Singleton<StageManager>.Instance.Init();
		while (!Singleton<TileManager>.Instance.IsInit)
			yield return MovementEffects.Timing.WaitForOneFrame;
		Resources.UnloadUnusedAssets();
		yield return MovementEffects.Timing.WaitForOneFrame;
		PlayTween(playTween, true, delegate() {
			NGUITools.SetActive(loadingWindow, false);
			NGUITools.SetActive(playWindow, true);	
			Singleton<InputManager>.Instance.Init();
			Singleton<UIStatus>.Instance.Init();
			Singleton<UIRadar>.Instance.Init();
			Singleton<UIFury>.Instance.Init();
		}, delegate() {
			Singleton<UIMission>.Instance.OpenMission();
			GameController.EnableEscape(true);
		});
	}

	/// <summary>
	/// Its coroutine itself swaps the game-over window for the loading window, so the tween
	/// callback only has to start it.
	/// </summary>
	void OnClickMonsterButtonOnGameOver(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		Singleton<UIGameOver>.Instance.KillCoroutines();
		Platform.HideFeatureView();
		GameController.SetTimeScale(1f);
		PlayTween(gameOverTween, false, null, delegate() {
			MovementEffects.Timing.RunCoroutine(LoadingMonsterCoroutine());
		});
	}
	
	/// <summary>
	/// Leaves the stack as Home then Monster. At guide step 7 of the third node, Escape stays off
	/// and the sale is not offered. The sale pops only once that guide node is finished.
	/// </summary>
	IEnumerator<float> LoadingMonsterCoroutine()
	{
		GameController.SetState(GameState.Paused);
		Singleton<GameController>.Instance.ResetData();
		UIManager.Clear();
		UIManager.Push(UIState.Home);
		GameData.SaveData();
		NGUITools.SetActive(gameOverWindow, false);
		NGUITools.SetActive(loadingWindow, true);
		while (!Singleton<TileManager>.Instance.IsInit)
			yield return MovementEffects.Timing.WaitForOneFrame;
		yield return MovementEffects.Timing.WaitForOneFrame;
		NGUITools.SetActive(loadingWindow, false);
		NGUITools.SetActive(monsterWindow, true);
		NGUITools.SetActive(monsterBg, true);
		NGUITools.SetActive(monsterSelectionWindow, true);
		monsterController.Init(true, -1);
		Singleton<UIViewportSelection>.Instance.Init(true);
		yield return MovementEffects.Timing.WaitForSeconds(0.1f);
		PlayTween(monsterTween, true, delegate() {
			Platform.ShowFeatureView();
		}, delegate() {
			UIManager.Push(UIState.Monster);
			if (!GameData.IsThirdNodeGuideFinished() && UIGuideManager.Current == 7)
			{
				GameController.EnableEscape(false);
				return;
			}
			else
			{
				GameController.EnableEscape(true);
				if (GameData.IsThirdNodeGuideFinished() && UISalePop.Instance.IsPopOnStore())
					OnClickSaleButton(saleButton);
			}
		});
	}

	/// <summary>
	/// Only Home, GameOver and Monster are handled. Home and Monster swap their window for the sale
	/// window. GameOver lays the sale over the game-over screen and calls UpdateUI. Sale is pushed
	/// on top after the tween.
	/// </summary>
	void OnClickSaleButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		Platform.HideFeatureView();
		switch (UIManager.Peek())
		{
			case UIState.Home:
				PlayTween(homeTween, false, null, delegate() {
					PlayTween(saleTween, true, delegate () {
						NGUITools.SetActive(homeWindow, false);
						NGUITools.SetActive(saleWindow, true);
					}, delegate () {
						UIManager.Push(UIState.Sale);
						GameController.EnableEscape(true);
					});
				});
				break;
			case UIState.GameOver:
				PlayTween(saleTween, true, delegate () {
					NGUITools.SetActive(saleWindow, true);
					saleController.UpdateUI();
				}, delegate () {
					UIManager.Push(UIState.Sale);
					GameController.EnableEscape(true);
				});
				break;
			case UIState.Monster:
				PlayTween(monsterTween, false, null, delegate() {
					PlayTween(saleTween, true, delegate () {
						NGUITools.SetActive(monsterWindow, false);
						NGUITools.SetActive(saleWindow, true);
					}, delegate () {
						UIManager.Push(UIState.Sale);
						GameController.EnableEscape(true);
					});
				});
				break;
		}
	}
	
	/// <summary>
	/// Public path to the same close logic the sale return button uses.
	/// </summary>
	public void CloseSaleWindow()
	{
		OnClickSaleReturnButton(saleReturnButton);
	}
	
	/// <summary>
	/// Pops Sale and then animates back to the state now on top.
	/// </summary>
	void OnClickSaleReturnButton(GameObject go)
	{
		// Pops Sale first, so Peek() gives the screen to restore. The GameOver branch only hides
		// the sale and does not turn Escape back on.
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		UIManager.Pop();
		switch (UIManager.Peek())
		{
			case UIState.Home:
				PlayTween(saleTween, false, null, delegate () {
					PlayTween(homeTween, true, delegate () {
						NGUITools.SetActive(saleWindow, false);
						NGUITools.SetActive(homeWindow, true);
						InitNotify();
						Platform.ShowFeatureView();
					}, delegate () {
						if (!GameData.IsSaleEnd)
							saleController.LoadTexture();
						GameController.EnableEscape(true);
					});
				});
				break;
			case UIState.GameOver:
				PlayTween(saleTween, false, null, delegate() {
					NGUITools.SetActive(saleWindow, false);
					if (!GameData.IsSaleEnd)
						saleController.LoadTexture();
					Platform.ShowFeatureView();
				});
				break;
			case UIState.Monster:
				PlayTween(saleTween, false, null, delegate() {
					PlayTween(monsterTween, true, delegate() {
						NGUITools.SetActive(saleWindow, false);
						NGUITools.SetActive(monsterWindow, true);
						NGUITools.SetActive(monsterBg, true);
						NGUITools.SetActive(monsterSelectionWindow, true);
						monsterController.Init(false, -1);
						Singleton<UIViewportSelection>.Instance.Init(true);
						Platform.ShowFeatureView();
					}, delegate() {
						GameController.EnableEscape(true);
					});
				});
				break;
		}
	}
	
	/// <summary>
	/// The outgoing screen is picked from the top state and defaults to home. From Playing, the
	/// game state is set to Paused without changing the time scale; from Upgrade, the feature view
	/// is left alone. For example, from Stage, stageTween reverses, the stage window is swapped for
	/// the coin window, and Coin is pushed.
	/// </summary>
	public void OpenCoinWindow()
	{
		GameController.EnableEscape(false);
		UITweener[] targetTween = homeTween;
		GameObject currentWindow = homeWindow;
		switch (UIManager.Peek())
		{
			case UIState.Playing:
				GameController.SetState(GameState.Paused);
				targetTween = playTween;
				currentWindow = playWindow;
				break;
			case UIState.Home:
				Platform.HideFeatureView();
				break;
			case UIState.Monster:
				Platform.HideFeatureView();
				targetTween = monsterTween;
				currentWindow = monsterWindow;
				break;
			case UIState.Achievement:
				Platform.HideFeatureView();
				targetTween = achievementTween;
				currentWindow = achievementWindow;
				break;
			case UIState.Upgrade:
				targetTween = upgradeTween;
				currentWindow = upgradeWindow;
				break;
			case UIState.Stage:
				Platform.HideFeatureView();
				targetTween = stageTween;
				currentWindow = stageWindow;
				break;
			case UIState.GameOver:
				Platform.HideFeatureView();
				targetTween = gameOverTween;
				currentWindow = gameOverWindow;
				break;
		}
		PlayTween(targetTween, false, null, delegate ()
		{
			PlayTween(coinTween, true, delegate ()
			{
				NGUITools.SetActive(currentWindow, false);
				NGUITools.SetActive(coinWindow, true);
			}, delegate()
			{
				UIManager.Push(UIState.Coin);
				GameController.EnableEscape(true);
			});
		});
	}
	
	void OnClickCoinButton(GameObject button)
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		OpenCoinWindow();
	}
	
	/// <summary>
	/// Pops Coin and restores the screen below. Despite its name, forwardOnFinished runs in the
	/// forward tween's start callback, right after the window is activated. From Playing, the state
	/// is set to Playing at once and again inside that callback, after UIStatus, UIFury and UIRadar
	/// recover.
	/// </summary>
	void OnClickCoinReturnButton(GameObject button)
	{
		GameController.EnableEscape(false);
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		UITweener[] targetTween = homeTween;
		GameObject targetWindow = homeWindow;
		EventDelegate.Callback forwardOnFinished = null;
		UIManager.Pop();
		switch (UIManager.Peek())
		{
			case UIState.Home:
				forwardOnFinished = delegate ()
				{
					InitNotify();
					Platform.ShowFeatureView();
				};
				break;
			case UIState.Playing:
				targetTween = playTween;
				targetWindow = playWindow;
				forwardOnFinished = delegate ()
				{
					Singleton<UIStatus>.Instance.Recover();
					Singleton<UIFury>.Instance.Recover();
					Singleton<UIRadar>.Instance.Recover();
					GameController.SetState(GameState.Playing);
				};
				GameController.SetState(GameState.Playing);
				break;
			case UIState.Monster:
				targetTween = monsterTween;
				targetWindow = monsterWindow;
				forwardOnFinished = delegate ()
				{
					NGUITools.SetActive(monsterBg, true);
					NGUITools.SetActive(monsterSelectionWindow, true);
					monsterController.Init(false, -1);
					Singleton<UIViewportSelection>.Instance.Init(true);
					Platform.ShowFeatureView();
				};
				break;
			case UIState.Stage:
				targetTween = stageTween;
				targetWindow = stageWindow;
				forwardOnFinished = delegate ()
				{
					stageController.Init();
					Platform.ShowFeatureView();
				};
				break;
			case UIState.Achievement:
				targetTween = achievementTween;
				targetWindow = achievementWindow;
				forwardOnFinished = delegate ()
				{
					NGUITools.SetActive(monsterSelectionWindow, true);
					achievementController.Init(false, -1);
					Singleton<UIViewportSelection>.Instance.Init(false);
					Platform.ShowFeatureView();
				};
				break;
			case UIState.Upgrade:
				targetTween = upgradeTween;
				targetWindow = upgradeWindow;
				forwardOnFinished = delegate ()
				{
					upgradeController.Init();
				};
				break;
			case UIState.GameOver:
				targetTween = gameOverTween;
				targetWindow = gameOverWindow;
				break;
		}
		PlayTween(coinTween, false, null, delegate ()
		{
			PlayTween(targetTween, true, delegate ()
			{
				NGUITools.SetActive(coinWindow, false);
				NGUITools.SetActive(targetWindow, true);
				if (forwardOnFinished != null)
					forwardOnFinished();
			}, delegate ()
			{
				// After going back to GameOver, Escape stays off, matching GameOver's own
				// handling.
				if (UIManager.Peek() != UIState.GameOver)
					GameController.EnableEscape(true);
			}
			);
		});
	}
	
	/// <summary>
	/// Opens the quit dialog from Home with no tween and pushes Quit at once. UIQuit.Init receives
	/// true when the exit ad is shown alongside it.
	/// </summary>
	void QuitGameConfirm()
	{
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);
		Platform.HideFeatureView();
		if (Platform.IsFullScreenSmallReady())
		{
			Platform.ShowFullScreenExitSmall();
			NGUITools.SetActive(quitGameWindow, true);
			Singleton<UIQuit>.Instance.Init(true);
			if (!Platform.IsAdFree())
				Platform.FlurrySend("AdShow");
		}
		else
		{
			NGUITools.SetActive(quitGameWindow, true);
			Singleton<UIQuit>.Instance.Init(false);
		}
		UIManager.Push(UIState.Quit);
	}

	void Update()
	{	
		// The per-frame check runs only while GameController.IsEscapeEnable is true, which every
		// transition turns off while it plays.
		if (Input.GetKeyDown(KeyCode.Escape) && GameController.IsEscapeEnable)
			ReturnByEscapeKey();
	}
	
	/// <summary>
	/// Maps the top state to its close or back action. Any other state, including Credit, Quit,
	/// GameOver and Rating, is ignored.
	/// </summary>
	void ReturnByEscapeKey()
	{
		switch (UIManager.Peek())
		{
			case UIState.Playing:
				OnClickPauseButton(pauseWindow);
				break;
			case UIState.Paused:
				OnClickResumeButtonOnPause(resumeButtonOnPause);
				break;
			case UIState.Home:
				QuitGameConfirm();
				break;
			case UIState.Sale:
				OnClickSaleReturnButton(saleReturnButton);
				break;
			case UIState.Bonus:
				CloseBonusWindow();
				break;
			case UIState.Setting:
				OnClickSettingReturnButton(settingReturnButton);
				break;
			case UIState.Achievement:
				OnClickAchievementReturnButton(achievementReturnButton);
				break;
			case UIState.Statistic:
				OnClickStatisticReturnButton(statisticReturnButton);
				break;
			case UIState.Coin:
				OnClickCoinReturnButton(coinReturnButton);
				break;
			case UIState.Monster:
				OnClickMonsterReturnButton(monsterReturnButton);
				break;
			case UIState.Upgrade:
				OnClickUpgradeReturnButton(upgradeReturnButton);
				break;
			case UIState.Stage:
				OnClickStageReturnButton(stageReturnButton);
				break;
		}
	}
	
	/// <summary>
	/// Every handler takes a GameObject so it matches UIEventListener's onClick. Both sale buttons
	/// share OnClickSaleButton, which branches on the top state rather than on which button was
	/// pressed.
	/// </summary>
	void InitListener()
	{
		// home window
		UIEventListener.Get(stageModeButton).onClick += OnClickStageButton;
		UIEventListener.Get(endlessModeButton).onClick += OnClickEndlessButton;
		UIEventListener.Get(moreGamesButton).onClick += OnClickMoreGamesButton;
		UIEventListener.Get(bonusButton).onClick += OnClickBonusButton;
		
		UIEventListener.Get(pauseButton).onClick += OnClickPauseButton;
		
		UIEventListener.Get(monsterButton).onClick += OnClickMonsterButton;
		UIEventListener.Get(achievementButton).onClick += OnClickAchievementButton;
		UIEventListener.Get(upgradeButton).onClick += OnClickUpgradeButton;
		UIEventListener.Get(saleButton).onClick += OnClickSaleButton;
		UIEventListener.Get(gameOverSaleButton).onClick += OnClickSaleButton;
		UIEventListener.Get(statisticButton).onClick += OnClickStatisticButton;
		UIEventListener.Get(creditButton).onClick += OnClickCreditButton;
		
		UIEventListener.Get(homeSettingButton).onClick += OnClickSettingButton;
		UIEventListener.Get(monsterSettingButton).onClick += OnClickSettingButton;
		UIEventListener.Get(achievementSettingButton).onClick += OnClickSettingButton;
		UIEventListener.Get(upgradeSettingButton).onClick += OnClickSettingButton;
		UIEventListener.Get(coinSettingButton).onClick += OnClickSettingButton;
		UIEventListener.Get(gameOverSettingButton).onClick += OnClickSettingButton;
		UIEventListener.Get(stageSettingButton).onClick += OnClickSettingButton;
		
		UIEventListener.Get(homeCoinButton).onClick += OnClickCoinButton;
		UIEventListener.Get(monsterCoinButton).onClick += OnClickCoinButton;
		UIEventListener.Get(achievementCoinButton).onClick += OnClickCoinButton;
		UIEventListener.Get(upgradeCoinButton).onClick += OnClickCoinButton;
		UIEventListener.Get(playCoinButton).onClick += OnClickCoinButton;
		UIEventListener.Get(gameOverCoinButton).onClick += OnClickCoinButton;
		UIEventListener.Get(stageCoinButton).onClick += OnClickCoinButton;
		
		UIEventListener.Get(homeButtonOnPause).onClick += OnClickHomeButtonOnPause;
		
		UIEventListener.Get(resumeButtonOnPause).onClick += OnClickResumeButtonOnPause;
		
		UIEventListener.Get(homeButtonOnGameOver).onClick += OnClickHomeButtonOnGameOver;
		UIEventListener.Get(restartButtonOnGameOver).onClick += OnClickRestartButtonOnGameOver;
		UIEventListener.Get(monsterButtonOnGameOver).onClick += OnClickMonsterButtonOnGameOver;
		
		UIEventListener.Get(settingReturnButton).onClick += OnClickSettingReturnButton;
		UIEventListener.Get(statisticReturnButton).onClick += OnClickStatisticReturnButton;
		UIEventListener.Get(achievementReturnButton).onClick += OnClickAchievementReturnButton;
		UIEventListener.Get(monsterReturnButton).onClick += OnClickMonsterReturnButton;
		UIEventListener.Get(upgradeReturnButton).onClick += OnClickUpgradeReturnButton;
		UIEventListener.Get(coinReturnButton).onClick += OnClickCoinReturnButton;
		UIEventListener.Get(saleReturnButton).onClick += OnClickSaleReturnButton;
		UIEventListener.Get(stageReturnButton).onClick += OnClickStageReturnButton;
	}
	
	/// <summary>
	/// On the very first login, this only records that login. On later launches, a scheduled
	/// notification is canceled when notifications are on. OnApplicationQuit schedules it again.
	/// </summary>
	void InitReceiver()
	{
		if (!GameData.IsFirstLogin)
		{
            if (GameData.GetNotification())
                Platform.CancelNotification();
		}
		else
			GameData.SetFirstLogin();
	}
	
	/// <summary>
	/// Turns the colliders off so the buttons stay visible but ignore touches; the coin button
	/// follows the pause button.
	/// </summary>
	public void EnablePauseButtonOnPlayUI(bool state)
	{
		pauseButton.GetComponent<Collider>().enabled = state;
		playCoinButton.GetComponent<Collider>().enabled = state;
	}
	
	public void EnableViewButtonOnPlayUI(bool state)
	{
		viewButton.GetComponent<Collider>().enabled = state;
	}

	/// <summary>
	/// When notifications are on, the notification is scheduled, the online time is updated with
	/// true, and the data is saved before the app exits.
	/// </summary>
	void OnApplicationQuit()
	{
		if (GameData.GetNotification())
			Platform.SetNotification();
		GameController.UpdateOnlineTime(GameController.current, true);
		GameData.SaveData();
	}

	void OnApplicationFocus(bool isFocus)
	{
        // Android only. The game auto-pauses when focus is lost during Playing with no guide
        // running (Current < 0). Count is checked first so Peek is never called on an empty stack.
        if (!isFocus && Application.platform == RuntimePlatform.Android && UIManager.Count > 0 && UIManager.Peek() == UIState.Playing && UIGuideManager.Current < 0)
        {
            OnClickPauseButton(pauseButton);
        }
	}

    void ClearFX()
    {
        // Skipped on low-end phones, the same Performance.IsLowPhone split InitNotify uses for the
        // bonus particle.
        if (!Performance.IsLowPhone)
        {
            FXManager.Instance.Clear();
            CharacterFXManager.Instance.Clear();
            Singleton<MissileManager>.Instance.Clear();
        }
    }
}

/*
 * Drives the in-play HUD: damage and health tweens, wanted-level icons, the coin label and a hit
 * effect, plus a static play timer. The timer counts only while this object is enabled: OnEnable
 * marks a start, and OnDisable adds the span since that start. Init zeroes the total and resets
 * PauseTimer.
 */
using UnityEngine;
using PreviewLabs;

public class UIStatus : Singleton<UIStatus> {
  public TweenULLabel damageTween;
  public TweenProgress healthTween;
  public GameObject[] wantedLvGo;
  public UIUpdateLabel playCoinLabel;

  private static float endTime;
  private static float elapsedTime;
  public static float ElapsedTime {
    get {
      return elapsedTime;
    }
  }
  private static float startTime = 0;
  public TweenCurve dropHpTween;
  public GameObject playGuideBg;

  public void Init() {
    dropHpTween.ResetState();
    Recover();
    damageTween.Init(0);
    float maxHealth = SkillManager.hp[GameData.current];
    healthTween.SetMaxValue(maxHealth);
    healthTween.Init(maxHealth);

    ResetTimer();
  }

  public void Recover() {
    for (int i = 0; i < Singleton<CharacterStatus>.Instance.WantedLevel; i++) {
      NGUITools.SetActive(wantedLvGo[i], true);
    }
    // Icons from the current wanted level up to the maximum are hidden, so level 2 shows exactly
    // the first two.
    for (int i = Singleton<CharacterStatus>.Instance.WantedLevel; i < CharacterStatus.maxWantedLevel; i++) {
      NGUITools.SetActive(wantedLvGo[i], false);
    }
    NGUITools.SetActive(playGuideBg, false);
  }

  private void OnEnable() {
    startTime = Time.time;
  }

  private void OnDisable() {
    RecordTimer();
  }

  public static void RecordTimer() {
    endTime = Time.time;
    // Moving startTime forward keeps a later call or OnDisable from counting the same span twice.
    elapsedTime += endTime - startTime;
    startTime = endTime;
  }

  private void ResetTimer() {
    elapsedTime = 0;
    PauseTimer.ResetTimer();
  }

  public void UpdateWantedLevel(int wantedLv) {
    // wantedLv is one-based: level 3 lights wantedLvGo[2].
    NGUITools.SetActive(wantedLvGo[wantedLv - 1], true);
  }

  public void UpdateDamage(ulong from, ulong to) {
    damageTween.Play(from, to);
  }

  public void UpdateHp(float from, float to) {
    healthTween.Play(from, to);
  }

  public void UpdateCoinLabel() {
    playCoinLabel.UpdateUI();
  }

  public void PlayDropHpFx() {
    dropHpTween.Play();
  }
}

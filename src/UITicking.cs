/*
 * Draws a countdown by draining the fill of the sprite on this object. Ticking starts it full, and
 * onTickingFinished fires when it empties or when Reset clears it.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UITicking : MonoBehaviour {
  private UISprite fg;
  private float maxTime = 3f;
  private float countTime = 0f;
  private float intervalTime = 1f;
  private float progress;
  public UIBasicSprite.FillDirection fillDirection = UIBasicSprite.FillDirection.Radial360;
  public bool IsTicking { get; private set; }

  public delegate void OnTickingFinished();
  public event OnTickingFinished onTickingFinished;

  private void Awake() {
    fg = GetComponent<UISprite>();
  }

  private void Start() {
    IsTicking = false;
    fg.fillDirection = fillDirection;
  }

  public void SetMaxTime(float maxTime) {
    this.maxTime = maxTime;
  }

  public void Reset() {
    IsTicking = false;
    countTime = 0f;
    fg.fillAmount = 0f;
    progress = 1f;
    if (onTickingFinished != null) {
      onTickingFinished();
    }
  }

  public void Ticking() {
    IsTicking = true;
    countTime = 0f;
    progress = 1f;
    fg.fillAmount = 1f;
  }

  private void Update() {
    if (IsTicking) {
      countTime += Time.deltaTime;
      // The fill drops in steps: only after more than intervalTime passes is progress cut by the
      // elapsed share of maxTime. With maxTime 3 and steps of about 1.02 s, progress goes 0.66,
      // 0.32, then below zero, where it clamps to 0 and finishes.
      if (countTime > intervalTime) {
        progress -= countTime / maxTime;
        if (progress < 0) {
          progress = 0;
          IsTicking = false;
          if (onTickingFinished != null) {
            onTickingFinished();
          }
        }
        fg.fillAmount = progress;
        countTime = 0f;
      }
    }
  }
}

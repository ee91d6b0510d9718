/*
 * Handles the view-switch button and a fade transition. A click turns off Escape, switches the
 * camera view and turn speed, then plays the fade. Escape is turned back on when the fade ends,
 * unless a guide is running.
 */
using UnityEngine;

public class UIView : Singleton<UIView> {
  private GameObject viewButton;

  public GameObject transitionWindow;
  public TweenAlpha transitionTween;

  private void Start() {
    viewButton = gameObject;
    UIEventListener.Get(viewButton).onClick += OnClickAlterViewButton;
  }

  private void OnClickAlterViewButton(GameObject go) {
    GameController.EnableEscape(false);
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    Singleton<CameraManager>.Instance.AlterView();
    Singleton<PlayerController>.Instance.SetTurnSpeed();
    TransitionView(() => {
      NGUITools.SetActive(transitionWindow, false);
      if (!UIGuideManager.IsGuiding) {
        GameController.EnableEscape(true);
      }
    });
  }

  public void TransitionView() {
    NGUITools.SetActive(transitionWindow, true);
    // Resetting first lets the fade replay from its start on every call.
    transitionTween.ResetToBeginning();
    transitionTween.SetOnFinished(() => {
      NGUITools.SetActive(transitionWindow, false);
      if (!UIGuideManager.IsGuiding) {
        GameController.EnableEscape(true);
      }
    });
    transitionTween.Play(true);
  }

  public void TransitionView(EventDelegate.Callback onFinished) {
    NGUITools.SetActive(transitionWindow, true);
    transitionTween.ResetToBeginning();
    transitionTween.SetOnFinished(() => {
      // The caller's callback runs before the window is hidden and Escape restored.
      if (onFinished != null) {
        onFinished();
      }
      NGUITools.SetActive(transitionWindow, false);
      if (!UIGuideManager.IsGuiding) {
        GameController.EnableEscape(true);
      }
    });
    transitionTween.Play(true);
  }

  public float GetDuration() {
    return transitionTween.duration;
  }
}

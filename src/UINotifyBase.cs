/*
 * Slides a notification with a TweenPosition and hides the clone object when the tween ends.
 * Notify sets the path only when idle, then Play starts or restarts the tween; isPlaying guards
 * both steps, and DisableNotify runs the finish step early.
 */
using UnityEngine;

[RequireComponent(typeof(TweenPosition))]
public class UINotifyBase : MonoBehaviour {
    
    public GameObject clone;

    protected TweenPosition tweenPos;
    protected bool isPlaying;

    public bool IsPlaying {
        get {
            return isPlaying;
        }
    }

    void Awake() {
        // Without an assigned clone, the component hides its own object.
        if(clone == null){
            clone = gameObject;
        }

        tweenPos = GetComponent<TweenPosition>();
    }

    protected void SetPosition(Vector3 from, Vector3 to) {
        tweenPos.from = from;
        tweenPos.to = to;
    }

    public virtual void SetTweenPosition() {
        // With UIState.Coin on top of the UI stack the slide runs from 60 to 100 in y; otherwise
        // it runs from 0 to 60.
        if(UIManager.Peek() == UIState.Coin) {
            SetTweenPosition(new Vector3(0f, 60f, 0f), new Vector3(0f, 100f, 0f));
        } else {
            SetPosition(new Vector3(0f, 0f, 0f), new Vector3(0f, 60f, 0f));
        }
    }

    public virtual void SetTweenPosition(Vector3 from, Vector3 to) {
        SetPosition(from, to);
    }

    protected void Play() {
        // A call made while playing rewinds the tween so it replays from the start.
        if(isPlaying) {
            tweenPos.ResetToBeginning();
        } else {
            isPlaying = true;
        }

        tweenPos.SetOnFinished(OnFinished);
        tweenPos.PlayForward();
    }

    protected virtual void OnFinished() {
        NGUITools.SetActive(clone, false);
        tweenPos.ResetToBeginning();
        isPlaying = false;
    }

    public void DisableNotify() {
        if(isPlaying){
            OnFinished();
        }
    }

    public virtual void Notify() {
        if(!isPlaying) {
            SetTweenPosition();
        }
        Play();
    }

    /// <summary>
    /// The base version ignores msg and fontSize; UINotifyLabel overrides it to show text.
    /// </summary>
    public virtual void Notify(string msg, int fontSize = 22) {
        if(!isPlaying) {
            SetTweenPosition();
        }
        Play();
    }
}

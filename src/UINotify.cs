/*
 * Activates the notify window when needed and starts its animation only if none is playing;
 * DisableNotify ends the animation before hiding the window.
 */
using UnityEngine;

public class UINotify : MonoBehaviour {

    public GameObject notifyWindow;
    public UINotifyBase notify;

    public void Notify() {
        if (!NGUITools.GetActive(notifyWindow)) {
            NGUITools.SetActive(notifyWindow, true);
        }

        if (!notify.IsPlaying) {
            notify.Notify();
        }
    }

    public void DisableNotify() {
        notify.DisableNotify();
        if (NGUITools.GetActive(notifyWindow)) {
            NGUITools.SetActive(notifyWindow, false);
        }
    }
}

/*
 * Entry point for text notifications: it activates the notify window if needed and passes the
 * message and font size to its label. DisableNotify stops the label, then hides the window.
 */
using UnityEngine;

public class UINotifyManager : Singleton<UINotifyManager> {

    public GameObject notifyWindow;
    public UINotifyLabel notifyLabel;

    public void Notify(string msg, int fontSize = 22) {
        if(!NGUITools.GetActive(notifyWindow)) {
            NGUITools.SetActive(notifyWindow, true);
        }

        notifyLabel.Notify(msg, fontSize);
    }

    public void DisableNotify() {
        notifyLabel.DisableNotify();
        if(NGUITools.GetActive(notifyWindow)) {
            NGUITools.SetActive(notifyWindow, false);
        }
    }
}

/*
 * Notification label whose label and background are resized to fit each new message before it
 * slides.
 */
using UnityEngine;

public class UINotifyLabel : UINotifyBase {

    public UISprite background;
    public UILabel itemLabel;
    bool isInit;
    int width = 300;
    int height = 60;

    void Init() {
        isInit = true;
        width = itemLabel.width;
        height = itemLabel.height;
    }

    void OnEnable() {
        // The first enable records the label's original size.
        if(!isInit){
            Init();
        }
    }

    void ResetRect() {
        itemLabel.width = width;
        itemLabel.height = height;
        background.width = width;
        background.height = height;
    }

    void SetRect(int width, int height) {
        itemLabel.width = width;
        itemLabel.height = height;
        background.width = width;
        background.height = height;
    }

    public override void Notify(string msg, int fontSize = 22) {
        // Lays out again only when idle or when the text changes; repeating the same message while
        // playing just restarts the slide.
        if(!isPlaying || !itemLabel.text.Equals(msg)) {
            itemLabel.fontSize = fontSize;
            itemLabel.text = msg;
            // Adds 10 pixels to the printed size, rounded up: a printed size of 183.2 by 27 gives
            // 194 by 37.
            int width = Mathf.CeilToInt(itemLabel.printedSize.x) + 10;
            int height = Mathf.CeilToInt(itemLabel.printedSize.y) + 10;
            SetRect(width, height);
            SetTweenPosition();
        }
        Play();
    }
}

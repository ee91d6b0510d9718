/*
 * Scales the widget's width by UIScreen.Scale once on Awake, rounding up: 200 at 1.5 becomes 300.
 */
using UnityEngine;

public class UIWidgetAdapter : MonoBehaviour {
  private UIWidget widget;

  private int originWidth;
  
  private void Awake() {
    widget = GetComponent<UIWidget>();
    originWidth = widget.width;
    Init();
  }
  
  private void Init() {
    widget.width = Mathf.CeilToInt(UIScreen.Scale * originWidth);
  }
}

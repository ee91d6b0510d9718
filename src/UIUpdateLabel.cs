/*
 * Writes a coin, star or skill point count from GameData into the UILabel on this object. The
 * label refreshes on enable unless isSpecial is set, in which case callers pass the number to
 * UpdateUI(int).
 */
using PreviewLabs;
using UnityEngine;

public class UIUpdateLabel : MonoBehaviour {

  public enum UIType {
    Coin, Sp, Star, 
  }

  private UILabel label;
  
  public UIUpdateLabel.UIType uiType;

  public bool isSpecial = false;
  
  private void Awake() {
    label = GetComponent<UILabel>();
  }
  
  void OnEnable() {
    if (!isSpecial) {
      UpdateUI();
    }
  }
  
  public void UpdateUI() {
    switch (uiType) {
    case UIType.Coin:
      label.text = GameData.coinNum.ToString();
      break;
    case UIType.Star:
      label.text = GameData.stageStar.ToString();
      break;
    case UIType.Sp:
      label.text = GameData.sp[GameData.current].ToString();
      break;
    default:
      break;
    }
  }

  public void UpdateUI(int num) {
    label.text = num.ToString();
  }
}

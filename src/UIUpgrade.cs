/*
 * Runs the skill upgrade screen for one of four monsters. Skill buttons sit fifteen per monster in
 * a 60-slot array starting at current * 15. A skill's unlock state is keyed by button name plus
 * monster index, so "Atk Lv1" for monster 2 is "Atk Lv12". Init picks the monster from uiMonster,
 * selects its first skill and wires that block once. Buying spends coins and skill points; a point
 * shortfall opens a window selling points. The restore and buy-point dialogs are pushed on
 * UIManager's stack and closed by their buttons or Escape.
 */
using UnityEngine;
using PreviewLabs;

public class UIUpgrade : MonoBehaviour {

  public UIMonster uiMonster;
  public GameObject[] monsterWindow;
  
  public UILabel skillName;
  public UILabel skillDetail;
  public UILabel skillPrice;
  public GameObject buyButton;
  public UIButton buyUIButton;

  public GameObject noticeGo;

  public GameObject restoreSpButton;
  public GameObject restoreSpWindow;
  public UITweener restoreSpTween;
  public GameObject restoreSpYesButton;
  public GameObject restoreSpNoButton;

  public GameObject buySpWindow;
  public UITweener buySpTween;
  public GameObject buySpYesButton;
  public GameObject buySpNoButton;
  public UILabel spNumLabel;
  public UILabel spPriceLabel;
  private int spNum;
  private int spPrice;

  public Transform curSkillTrans;
  private GameObject curSkillGo;
  private string curSkillName = "Atk Lv1";
  private SkillInfo curSkillInfo;
  
  private int current;
  
  private static string[] spriteName = new string[] {
    "ui_skill_locked", "ui_skill_unlocked", "ui_skill_cur"
  };

  /// <summary>
  /// Null slots in a block of fifteen are skipped by every loop.
  /// </summary>
  public GameObject[] skillButton = new GameObject[60];
  private UISprite[] skillSprite = new UISprite[60];
  private UILabel[] skillPointLabel = new UILabel[60];
  
  public UIUpdateLabel spUpdateLabel;
  public UIUpdateLabel coinUpdateLabel;

  private void Start() {
    UIEventListener.Get(buyButton).onClick += OnClickBuyButton;
    UIEventListener.Get(restoreSpButton).onClick += OnClickRestoreSpButton;
    UIEventListener.Get(restoreSpYesButton).onClick += OnClickRestoreSpYesButton;
    UIEventListener.Get(restoreSpNoButton).onClick += OnClickRestoreSpNoButton;
    UIEventListener.Get(buySpYesButton).onClick += OnClickBuySpYesButton;
    UIEventListener.Get(buySpNoButton).onClick += OnClickBuySpNoButton;
  }

  /// <summary>
  /// One flag per monster, so each block's click handlers are added only once; a second add would
  /// run OnClickSkillButton twice per click.
  /// </summary>
  private bool[] isDataLoaded = new bool[4];
  public void LoadData() {
    if (!isDataLoaded[current]) {
      isDataLoaded[current] = true;
      int start = current * 15;
      int end = start + 15;
      for (int i = start; i < end; i++) {
        if (skillButton[i] != null) {
          UIEventListener.Get(skillButton[i]).onClick += OnClickSkillButton;
          skillSprite[i] = skillButton[i].GetComponent<UISprite>();
          if (DataManager.unlockedDict[skillButton[i].name + current]) {
            skillSprite[i].spriteName = spriteName[1];
          } else {
            skillSprite[i].spriteName = spriteName[0];
          }
          skillPointLabel[i] = skillButton[i].transform.Find("Label").GetComponent<UILabel>();
          skillPointLabel[i].text = DataManager.skillDict[current][skillButton[i].name].pointCost.ToString();
          // Gray marks skills whose prerequisites are still locked; UpdateUI turns them white once
          // met.
          if (!IsAllPriorUnlocked(skillButton[i].name)) {
            skillSprite[i].color = Color.gray;
          }
        }
      }
    }
  }

  public void Init() {
    current = uiMonster.Current;
    for (int i = 0; i < 4; i++) {
      if (i == current) {
        NGUITools.SetActive(monsterWindow[i], true);
      } else {
        NGUITools.SetActive(monsterWindow[i], false);
      }
    }
    spUpdateLabel.UpdateUI(GameData.sp[current]);

    // The first button of the block becomes the selection each time Init runs.
    curSkillGo = skillButton[current * 15];
    NGUITools.SetActive(curSkillTrans.gameObject, true);
    SetCurrentSkill();
    LoadData();
  }

  private void OnClickSkillButton(GameObject go) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    curSkillGo = go;
    SetCurrentSkill();
  }

  private void SetCurrentSkill() {
    // The marker is reparented under the chosen button and reset to its origin at unit scale, so
    // it sits on that button.
    curSkillTrans.parent = curSkillGo.transform;
    curSkillTrans.localPosition = Vector3.zero;
    curSkillTrans.localScale = Vector3.one;
    curSkillName = curSkillGo.name;
    curSkillInfo = DataManager.skillDict[current][curSkillName];
    skillName.text = curSkillInfo.skillName + ":";
    skillDetail.text = curSkillInfo.skillDetail;
    skillPrice.text = "$" + curSkillInfo.coinCost;

    UpdateSpNotice();
    // Skill points are not required to enable buying. When points fall short, the notice shows and
    // a click opens the point purchase window instead.
    if (!DataManager.unlockedDict[curSkillName + current] && curSkillInfo.coinCost <= GameData.coinNum && IsAllPriorUnlocked(curSkillName)) {
      buyUIButton.isEnabled = true;
    } else {
      buyUIButton.isEnabled = false;
    }
  }

  private void UpdateSpNotice() {
    if (curSkillInfo.pointCost <= GameData.sp[current]) {
      NGUITools.SetActive(noticeGo, false);
    } else {
      NGUITools.SetActive(noticeGo, true);
    }
  }

  private void OnClickBuyButton(GameObject go) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    string skillName = curSkillName + current;
    if (!DataManager.unlockedDict[skillName]) {
      if (curSkillInfo.coinCost <= GameData.coinNum) {
        if (curSkillInfo.pointCost <= GameData.sp[current]) {
          // Disabling first keeps the skill, now unlocked, from being bought again.
          buyUIButton.isEnabled = false;

          GameData.sp[current] -= curSkillInfo.pointCost;
          GameData.SetSP(current, GameData.sp[current]);
          GameData.SetCoin(GameData.coinNum - curSkillInfo.coinCost);

          DataManager.unlockedDict[skillName] = true;
          // The unlock is kept in unlockedDict for this session and in PlayerPrefs under the same
          // suffixed key.
          PreviewLabs.PlayerPrefs.SetBool(skillName, true);

          spUpdateLabel.UpdateUI(GameData.sp[current]);
          coinUpdateLabel.UpdateUI();

          UpdateUI();

          // A registered action applies the skill's effect right after purchase.
          if (SkillManager.actionDict.ContainsKey(skillName)) {
            SkillManager.actionDict[skillName]();
          }

          curSkillGo.GetComponent<UISprite>().spriteName = spriteName[1];
          if (!GameData.IsThirdNodeGuideFinished() && UIGuideManager.Current == 8) {
            GameData.SetGuideSkillName(skillName);
          }

          Singleton<UIMain>.Instance.IsReturnToStageFromUpgrade = true;
          Platform.FlurrySend("Skill", current.ToString(), curSkillName);
        } else {
          // The price rises by 500 per point bought before and per extra point in this order. With
          // 3 points missing and 2 bought before, the points cost 6000, 6500 and 7000, so spPrice
          // is 19500.
          spNum = curSkillInfo.pointCost - GameData.sp[current];
          int cost = 5000 + GameData.spTimePurchased[current] * 500;
          spPrice = cost;
          for (int i = 1; i < spNum; i++) {
            cost += 500;
            spPrice += cost;
          }
          OpenBuySpWindow();
        }
      }
    }
  }

  /// <summary>
  /// A skill names up to two prerequisites in unlock1 and unlock2; a null or empty name counts as
  /// met, and each is checked for the current monster only.
  /// </summary>
  private bool IsAllPriorUnlocked(string name) {
    string unlockStr = DataManager.skillDict[current][name].unlock1;
    if (!string.IsNullOrEmpty(unlockStr) && !DataManager.unlockedDict[unlockStr + current]) {
      return false;
    }
    unlockStr = DataManager.skillDict[current][name].unlock2;
    if (!string.IsNullOrEmpty(unlockStr) && !DataManager.unlockedDict[unlockStr + current]) {
      return false;
    }
    return true;
  }

  private void OnClickRestoreSpButton(GameObject go) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    NGUITools.SetActive(restoreSpWindow, true);
    restoreSpTween.ResetToBeginning();
    restoreSpTween.PlayForward();
    UIManager.Push(UIState.RestoreSP);
  }

  private void OnClickRestoreSpYesButton(GameObject go) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    // Restoring costs 2000 coins and refunds the point cost of every unlocked skill of this
    // monster while relocking it. With fewer coins, the dialog closes and the coin window opens.
    if (GameData.coinNum >= 2000) {
      int start = current * 15;
      int end = start + 15;
      string skillName;
      for (int i = start; i < end; i++) {
        if (skillButton[i] != null) {
          skillName = skillButton[i].name + current;
          if (DataManager.unlockedDict[skillName]) {
            GameData.sp[current] += DataManager.skillDict[current][skillButton[i].name].pointCost;
            DataManager.unlockedDict[skillName] = false;
            PreviewLabs.PlayerPrefs.SetBool(skillName, false);
            skillSprite[i].spriteName = spriteName[0];
          }
        }
      }

      GameData.SetSP(current, GameData.sp[current]);
      GameData.SetCoin(GameData.coinNum - 2000);
      coinUpdateLabel.UpdateUI();

      SkillManager.RestoreSp(current);
      spUpdateLabel.UpdateUI(GameData.sp[current]);
      SetCurrentSkill();
      // Relocking can leave prerequisites unmet again, so those buttons are grayed anew.
      for (int i = start; i < end; i++) {
        if (skillButton[i] != null && !IsAllPriorUnlocked(skillButton[i].name)) {
          skillSprite[i].color = Color.gray;
        }
      }
      Platform.FlurrySend("Skill", current.ToString(), "RestoreSp");

      NGUITools.SetActive(restoreSpWindow, false);
      UIManager.Pop();
    } else {
      NGUITools.SetActive(restoreSpWindow, false);
      UIManager.Pop();
      Singleton<UIMain>.Instance.OpenCoinWindow();
    }
  }

  private void OnClickRestoreSpNoButton(GameObject go) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    NGUITools.SetActive(restoreSpWindow, false);
    UIManager.Pop();
  }

  private void OpenBuySpWindow() {
    NGUITools.SetActive(buySpWindow, true);
    spNumLabel.text = spNum.ToString();
    spPriceLabel.text = "$ " + spPrice;
    buySpTween.ResetToBeginning();
    buySpTween.PlayForward();
    UIManager.Push(UIState.BuySP);
  }

  private void OnClickBuySpYesButton(GameObject go) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    if (GameData.coinNum >= spPrice) {
      GameData.sp[current] += spNum;
      GameData.SetSP(current, GameData.sp[current]);
      // Bought points raise spTimePurchased, so the next point purchase starts at a higher price.
      GameData.spTimePurchased[current] += spNum;
      GameData.SetSpTimePurchased(current, GameData.spTimePurchased[current]);
      GameData.SetCoin(GameData.coinNum - spPrice);
      coinUpdateLabel.UpdateUI();
      spUpdateLabel.UpdateUI(GameData.sp[current]);
      UpdateSpNotice();

      NGUITools.SetActive(buySpWindow, false);
      UIManager.Pop();
    } else {
      NGUITools.SetActive(buySpWindow, false);
      UIManager.Pop();
      Singleton<UIMain>.Instance.OpenCoinWindow();
    }
  }

  private void OnClickBuySpNoButton(GameObject go) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    NGUITools.SetActive(buySpWindow, false);
    UIManager.Pop();
  }

  private void Update() {
    // Escape closes whichever of the two dialogs is on top of the UI stack; other states are left
    // alone.
    if (Input.GetKey(KeyCode.Escape)) {
      if (UIManager.Peek() == UIState.RestoreSP) {
        OnClickRestoreSpNoButton(restoreSpNoButton);
      } else if (UIManager.Peek() == UIState.BuySP) {
        OnClickBuySpNoButton(buySpNoButton);
      }
    }
  }

  private void UpdateUI() {
    int start = current * 15;
    int end = start + 15;
    for (int i = start; i < end; i++) {
      if (skillButton[i] != null) {
        // Only grayed buttons are checked, turning white once all their prerequisites are
        // unlocked.
        if (skillSprite[i].color == Color.gray) {
          if (IsAllPriorUnlocked(skillButton[i].name)) {
            skillSprite[i].color = Color.white;
          }
        }
      }
    }
  }
}

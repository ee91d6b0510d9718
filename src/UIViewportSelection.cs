/*
 * Points the viewport on this object at either the monster or the achievement corner transforms,
 * and shows the achievement name window only in the latter case. It then re-initializes the first
 * four equips; anim entries are driven by monster index.
 */
using UnityEngine;

public class UIViewportSelection : Singleton<UIViewportSelection> {
  private UIViewport viewport;

  public Transform[] monsterViewport;
  public Transform[] achievementViewport;

  public GameObject achievementNameWindow;

  public UIEquip[] equip;
  public Anim[] anim;

  protected override void Awake() {
    base.Awake();
    viewport = GetComponent<UIViewport>();
  }

  public void Init(bool isMonsterUI) {
    if (isMonsterUI) {
      viewport.topLeft = monsterViewport[0];
      viewport.bottomRight = monsterViewport[1];
      NGUITools.SetActive(achievementNameWindow, false);
    } else {
      viewport.topLeft = achievementViewport[0];
      viewport.bottomRight = achievementViewport[1];
      NGUITools.SetActive(achievementNameWindow, true);
    }

    for (int i = 0; i < 4; i++) {
      equip[i].Init();
    }
  }

  public void PlayIdleLongAnim(int index) {
    anim[index].PlayIdleLong();
  }

  public void PlayAnim(int index) {
    anim[index].Play();
  }

  public void StopAnim(int index) {
    anim[index].Stop();
  }
}

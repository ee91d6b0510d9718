/*
 * Fills a pool of six stage items recycled by a wrap-content list. Awake caches each item's child
 * widgets by fixed child names, and the wrap content calls back with a pooled slot and a stage
 * index to redraw that slot. Init refreshes the unlocked and current stage from StageManager,
 * converting both to zero-based. Clicking an unlocked stage records which stage sits second from
 * the left, so the next Init can pass it back to the list.
 */
using UnityEngine;

public class UIStage : MonoBehaviour {
  private const int maxNum = 6;

  public Transform parent;
  public Texture[] tex;
  public NewWrapContent wrapContent;

  /// <summary>
  /// These caches are indexed by pooled slot, not by stage; starSprite has one column per mission.
  /// </summary>
  private Transform[] itemTrans = new Transform[maxNum];
  private UILabel[] stageLabel = new UILabel[maxNum];
  private UITexture[] frontTex = new UITexture[maxNum];
  private GameObject[] starGo = new GameObject[maxNum];
  private UISprite[,] starSprite = new UISprite[maxNum, UIMission.missionNum];
  private GameObject[] unlockGo = new GameObject[maxNum];
  private UILabel[] unlockLabel = new UILabel[maxNum];

  private bool isFirstTime = true;
  private float[] pos = new float[maxNum];

  private string stageStr = "ST";
  private string frontStr = "FT";
  private string star1Str = "S1";
  private string star2Str = "S2";
  private string star3Str = "S3";
  private string starBgStr = "CD";
  private string unlockStr = "UK";
  private string labelStr = "LA";

  public static int curStage {
    get;
    private set;
  }

  public static int current {
    get;
    private set;
  }

  public static int previous {
    get;
    private set;
  }

  private void Awake() {
    previous = 0;
    
    Transform childTrans;
    for (int i = 0; i < maxNum; i++) {
      itemTrans[i] = parent.GetChild(i);
      stageLabel[i] = itemTrans[i].FindChild(stageStr).GetComponent<UILabel>();
      frontTex[i] = itemTrans[i].FindChild(frontStr).GetComponent<UITexture>();

      childTrans = itemTrans[i].FindChild(starBgStr);
      starGo[i] = childTrans.gameObject;
      starSprite[i, 0] = childTrans.FindChild(star1Str).GetComponent<UISprite>();
      starSprite[i, 1] = childTrans.FindChild(star2Str).GetComponent<UISprite>();
      starSprite[i, 2] = childTrans.FindChild(star3Str).GetComponent<UISprite>();

      childTrans = itemTrans[i].FindChild(unlockStr);
      unlockGo[i] = childTrans.gameObject;
      unlockLabel[i] = childTrans.FindChild(labelStr).GetComponent<UILabel>();

      UIEventListener.Get(itemTrans[i].gameObject).onClick += OnClickStageButton;
    }

    wrapContent.onInitializeItem += OnUpdateItem;
  }

  public void Init() {
    if (Singleton<StageManager>.Instance.UpdateStage()) {
      Singleton<StageManager>.Instance.UpdateCurrent();
    }
    curStage = Singleton<StageManager>.Instance.CurStage - 1;
    current = Singleton<StageManager>.Instance.Current - 1;

    // After Awake or a stage click, the list is moved using previous and the stage before current;
    // otherwise it is reset and rewrapped in place.
    if (isFirstTime) {
      isFirstTime = false;
      wrapContent.MoveRelative(previous, current - 1);
    } else {
      wrapContent.Reset();
      wrapContent.WrapContent();
    }
  }

  private void OnUpdateItem(Transform go, int index, int realIndex) {
    UpdateState(index, realIndex);
  }

  /// <summary>
  /// index picks the pooled slot and realIndex the zero-based stage. Stages up to curStage show one
  /// lit or unlit star per mission state. Later stages show the star count from stageDict, keyed by
  /// the one-based stage number. The front texture is tex[0] for the current stage, none for other
  /// unlocked stages and tex[1] for locked ones.
  /// </summary>
  private void UpdateState(int index, int realIndex) {
    int stageNo = realIndex + 1;
    stageLabel[index].text = stageNo.ToString();

    if (realIndex <= curStage) {
      NGUITools.SetActive(unlockGo[index], false);
      NGUITools.SetActive(starGo[index], true);
      for (int i = 0; i < UIMission.missionNum; i++) {
        if (GameData.stageMissionState[realIndex, i]) {
          starSprite[index, i].spriteName = UIMission.starStr[1];
        } else {
          starSprite[index, i].spriteName = UIMission.starStr[0];
        }
      }
    } else {
      NGUITools.SetActive(starGo[index], false);
      NGUITools.SetActive(unlockGo[index], true);
      unlockLabel[index].text = DataManager.stageDict[stageNo].unlockStar.ToString();
    }

    if (realIndex != current) {
      if (realIndex <= curStage) {
        frontTex[index].mainTexture = null;
      } else {
        frontTex[index].mainTexture = tex[1];
      }
    } else {
      frontTex[index].mainTexture = tex[0];
    }
  }

  private void OnClickStageButton(GameObject button) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    int index = wrapContent.GetRealIndex(button.transform);
    // Clicks on locked stages are ignored; PlayStage takes the one-based stage number.
    if (index <= curStage) {
      isFirstTime = true;
      UpdatePrevIndex();
      Singleton<UIMain>.Instance.PlayStage(index + 1);
    }
  }

  private void UpdatePrevIndex() {
    for (int i = 0; i < maxNum; i++) {
      pos[i] = itemTrans[i].localPosition.x;
    }

    float x = -1;
    int index = 0;
    // Runs two passes of a selection scan over the x positions. The first pass finds the smallest
    // and moves pos[i] into its slot, so the second pass finds the second smallest. For positions
    // 300, -300, 0, -150, 150, 450 the loop ends with x = -150.
    for (int i = 0; i < 2; i++) {
      x = pos[i];
      index = i;
    for (int j = i + 1; j < maxNum; j++) {
      if (pos[j] < x) {
        index = j;
        x = pos[j];
      }
    }

    if (i != index) {
      pos[index] = pos[i];
    }
    }

    previous = wrapContent.GetRealIndex(x);
  }
}

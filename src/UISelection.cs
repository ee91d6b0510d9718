/*
 * Runs a horizontally scrolled picker that centers on one of the transforms in monsterTrans, and
 * keeps current and previous as the selected and last selected index. The index changes either
 * when a drag ends, read back from the centered child, or from the prev/next buttons. Each change
 * runs UpdateButton, UpdateAnim, UpdateDetail and OnDragFinished in that order. Subclasses fill in
 * those empty virtual hooks and InitAnim, and Init runs the same chain with InitAnim in place of
 * UpdateAnim.
 */
using UnityEngine;

public class UISelection : MonoBehaviour {
  protected int current;

  public Transform[] monsterTrans;

  protected static readonly string[] monsterName = new string[] { 
    "KING KANG", "GODZZILRA", "PHANTOM", "FROSTINA"
  };

  protected bool isIndexUpdating;

  public UIScrollView mScrollView;
  public UICenterOnChild mCenterOnChild;

  public GameObject prevButton;
  public GameObject nextButton;

  [HideInInspector]
  public int maxNum = 4;

  protected int previous = -1;

  public int Current {
    get {
      return current;
    }
  }

  public int Previous {
    get {
      return previous;
    }
  }

  protected virtual void Awake() {
    // maxNum follows the array length, so the default of 4 only holds until Awake; the button
    // bounds and clamping depend on it.
    maxNum = monsterTrans.Length;

    UIEventListener.Get(prevButton).onClick += OnClickPrevButton;
    UIEventListener.Get(nextButton).onClick += OnClickNextButton;
  }

  public virtual void Init(bool isResetIndex, int target = -1) {
    int index = current;
    // Only a positive target moves the selection, clamped to the last item: target 7 with four
    // items selects 3. Otherwise current and previous stay unchanged.
    if (target > 0) {
      index = Mathf.Min(target, maxNum - 1);
      previous = current;
      current = index;
    }

    mCenterOnChild.CenterOn(monsterTrans[index]);
    InitAnim();
    UpdateButton();
    UpdateDetail();
    OnDragFinished();
  }

  public virtual void InitAnim() {

  }

  private void Update() {
    // The flag is raised while dragging, and the index is read only on the first frame after the
    // drag stops.
    if (mScrollView.isDragging && !isIndexUpdating) {
      isIndexUpdating = true;
    }

    if (isIndexUpdating && !mScrollView.isDragging) {
      isIndexUpdating = false;
      UpdateIndex(GetIndex());
    }
  }

  private void UpdateIndex(int index) {
    if (current != index) {
      previous = current;
      current = index;

      UpdateButton();
      UpdateAnim();
      UpdateDetail();
      OnDragFinished();
    }
  }

  private int GetIndex() {
    string name = mCenterOnChild.centeredObject.name;
    // Relies on the centered child's name ending in a single digit: a child named "Monster2"
    // yields '2' - '0' = 2.
    return name[name.Length - 1] - '0';
  }

  private void OnClickPrevButton(GameObject button) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    int index = current - 1;
    if (index >= 0) {
      MoveToIndex(index);
    }
  }

  private void OnClickNextButton(GameObject button) {
    Singleton<AudioManager>.Instance.PlaySound(AudioManager.BUTTON);

    int index = current + 1;
    if (index < maxNum) {
      MoveToIndex(index);
    }
  }

  private void MoveToIndex(int index) {
    // The index and hooks are updated before centering, so current already holds the new value
    // when CenterOn runs.
    UpdateIndex(index);
    mCenterOnChild.CenterOn(monsterTrans[current]);
  }

  protected virtual void UpdateAnim() {

  }

  /// <summary>
  /// Hides an arrow at either end and shows the other; between the ends, shows an arrow again when
  /// moving off the end it was hidden at. This relies on previous holding the last index.
  /// </summary>
  protected virtual void UpdateButton() {
    if (current == 0) {
      NGUITools.SetActive(prevButton, false);
      NGUITools.SetActive(nextButton, true);
    } else if (current == maxNum - 1) {
      NGUITools.SetActive(nextButton, false);
      NGUITools.SetActive(prevButton, true);
    } else if (previous == 0) {
      NGUITools.SetActive(prevButton, true);
    } else if (previous == maxNum - 1) {
      NGUITools.SetActive(nextButton, true);
    }
  }

  protected virtual void UpdateDetail() {

  }

  protected virtual void OnDragFinished() {
    
  }
}

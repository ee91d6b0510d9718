/*
 * Quit dialog: Yes exits the application, No or Escape closes it and pops its UI state, and a
 * third button goes to UIMain's more-games handler. Init places the title and buttons at the small
 * offsets when isAdShow is true and at maxOffset otherwise. Hide animates them from the small
 * offsets to maxOffset.
 */
using UnityEngine;

public class UIQuit : Singleton<UIQuit> {

	public UIAnchor quitTop;
	public UIAnchor quitBottom;

    public GameObject quitGameYesButton;
    public GameObject quitGameNoButton;
    public GameObject quitGameMoreGamesButton;

    private float countTime;
    private bool isAnim;
    private float minButtonOffset = 0.11f;
    private float minTitleOffset = 0.12f;
    private float maxOffset = 0.35f;
    private float speed = 3f;

    protected override void Awake() {
        base.Awake();

        // The small offsets are divided by UIScreen.Scale only once, here, before Init or Hide
        // uses them.
        minButtonOffset /= UIScreen.Scale;
        minTitleOffset /= UIScreen.Scale;

        UIEventListener.Get(quitGameYesButton).onClick += OnClickQuitGameYesButton;
        UIEventListener.Get(quitGameNoButton).onClick += OnClickQuitGameNoButton;
        UIEventListener.Get(quitGameMoreGamesButton).onClick += UIMain.Instance.OnClickMoreGamesButton;
    }

    public void Init(bool isAdShow) {
        if (isAdShow == true)
        {
            quitBottom.relativeOffset = new Vector2(0f, minButtonOffset);
            quitTop.relativeOffset = new Vector2(0f, -minTitleOffset);
        }
        else
        {
            quitBottom.relativeOffset = new Vector2(0f, maxOffset);
            quitTop.relativeOffset = new Vector2(0f, -maxOffset);
        }
    }

    void Update() {
        // Escape counts as No only while the quit state is on top of the UI stack.
        if (Input.GetKeyDown(KeyCode.Escape) && UIManager.Peek() == UIState.Quit) {
            OnClickQuitGameNoButton(gameObject);
        }

        if (isAnim) {
            // countTime rises by deltaTime times speed, so the slide takes about a third of a
            // second; Mathf.Lerp clamps the last step that goes past 1.
            if (countTime <= 1f) {
                countTime += Time.deltaTime * speed;
                quitBottom.relativeOffset = new Vector2(0f, Mathf.Lerp(minButtonOffset, maxOffset, countTime));
                quitTop.relativeOffset = new Vector2(0f, Mathf.Lerp(-minTitleOffset, -maxOffset, countTime));
            } else {
                isAnim = false;
                countTime = 0f;
            }
        }
    }

    public void Hide() {
        isAnim = true;
        countTime = 0f;
    }

    void OnClickQuitGameYesButton(GameObject button) {
        AudioManager.Instance.PlaySound(AudioManager.BUTTON);

        Application.Quit();
    }

    void OnClickQuitGameNoButton(GameObject button) {
        AudioManager.Instance.PlaySound(AudioManager.BUTTON);

        // Before the dialog closes, the small fullscreen view is hidden if it is showing, and the
        // feature view is shown.
        if (Platform.IsFullScreenSmallShowing()) {
            Platform.HideFullScreenSmall();
        }

        Platform.ShowFeatureView();

        NGUITools.SetActive (gameObject, false);
        UIManager.Pop();
    }
}

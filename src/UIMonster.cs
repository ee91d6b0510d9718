/*
 * Monster selection screen built on UISelection. It shows the selected monster's name, level,
 * experience bar, stats and skill points, shows the price while the monster is locked, and buys it
 * with coins. During the unfinished third-node guide it forces the first monster and turns that
 * monster's collider on or off, and it shows a skill point tip while UIGameOver flags one.
 */
using UnityEngine;

public class UIMonster : UISelection {

	public GameObject monsterSelectionWindow;
    public UILabel buyLabel;
    public UILabel nameLabel;
    public UILabel lvLabel;
    public UIProgressBar expProgressBar;
    public UILabel hpLabel;
    public UILabel atkLabel;
    public UILabel furyBonusLabel;
    public UILabel skillPointLabel;
    public GameObject maxLvGo;
    public UIUpdateLabel coinUpdateLabel;
	BoxCollider monster0Collider;
    public GameObject spTip;
    const string UPGRADE_STR = "UPGRADE";

    static readonly int[] price = { 5000, 18000, 96000, 180000 };

    protected override void Awake() {
        base.Awake();
        monster0Collider = monsterTrans[0].GetComponent<BoxCollider>();
    }

    public static bool isGuiding = false;
    public override void Init(bool isResetIndex, int target = -1) {
        // A reset starts on the monster used in play; during the unfinished third-node guide with
        // isGuiding set, index 0 is forced before the base Init runs.
        if(isResetIndex){
            current = GameController.current;
        }

        if (!GameData.IsThirdNodeGuideFinished() && isGuiding) {
            current = 0;
        }

        base.Init(isResetIndex, target);
        // The tip shows only when no guide is running.
        if (!UIGuideManager.IsGuiding && UIGameOver.IsSpTip) {
            SetActiveTip(true);
        } else {
            SetActiveTip(false);
        }
	}

	public void InitMonsterView() {
		// Turns the first monster's collider off during guide step 7 of the unfinished third-node
		// guide, and back on otherwise.
		if (!GameData.IsThirdNodeGuideFinished() && UIGuideManager.Current == 7) {
			EnableScrollViewDrag (false);
		} else {
			EnableScrollViewDrag (true);
		}
	}

    void OnDisable() {
		NGUITools.SetActive (monsterSelectionWindow, false);
    }

    protected override void UpdateButton() {
        base.UpdateButton();
        // Locked monsters show their price, looked up by the selected index; unlocked ones show
        // the upgrade caption.
        if (GameData.GetLock(current)) {
            buyLabel.text = "$ " + price[current];
        } else {
            buyLabel.text = UPGRADE_STR;
        }
    }

    public override void InitAnim() {
        UIViewportSelection.Instance.PlayAnim(current);
    }

    protected override void UpdateAnim() {
        UIViewportSelection.Instance.StopAnim(previous);
        UIViewportSelection.Instance.PlayAnim(current);
    }

    protected override void UpdateDetail() {
        nameLabel.text = monsterName[current];
        if (GameData.level[current] < GameController.maxLevel[current]) {
            NGUITools.SetActive(maxLvGo, false);
        } else {
            NGUITools.SetActive(maxLvGo, true);
        }
        lvLabel.text = GameData.level[current].ToString();
        int level = GameData.level[current];
        // At max level the bar uses the previous level's threshold so the levelExp index stays in
        // range; with a max level of 10, level 10 reads levelExp[9].
        if (level >= GameController.maxLevel[current]) {
            level--;
        }
        expProgressBar.value = (float)GameData.exp[current] / GameController.levelExp[level];
        // Bonus amounts appear after the base value only when positive, in green markup, and the
        // colour then returns to white.
        hpLabel.text = SkillManager.hp[current] + (SkillManager.hpExtra[current] > 0 ? "([00FF00]+" + SkillManager.hpExtra[current] + "[FFFFFF])" : string.Empty);
        atkLabel.text = SkillManager.attack[current] + (SkillManager.attackExtra[current] > 0 ? "([00FF00]+" + SkillManager.attackExtra[current] + "[FFFFFF])" : string.Empty);
        // Only the first two monsters can show a fury bonus extra, and only when the base ratio is
        // at least 0.05; ratios are multiplied by 100 to print as percentages.
        if (current < 2) {
            furyBonusLabel.text = SkillManager.furyBonus[current] * 100 + (SkillManager.furyBonus[current] >= 0.05 ? "%([00FF00]+" + SkillManager.furyBonusExtra[current] * 100 + " %[FFFFFF])" : "%");
        } else {
            furyBonusLabel.text = SkillManager.furyBonus[current] * 100 + "%";
        }
        skillPointLabel.text = "[00FF00]"+GameData.sp[current];
    }

    public void BuyMonster() {
        if (GameData.GetLock(current)) {
            // A purchase needs coins at least equal to the price; it unlocks the monster, deducts
            // the coins, refreshes the coin label, plays the idle animation and sends a Store
            // event. With too few coins it opens the coin window instead.
            if (price[current] <= GameData.coinNum) {
                GameData.SetLock(current, false);
                GameData.SetCoin(GameData.coinNum - price[current]);
                buyLabel.text = UPGRADE_STR;
                coinUpdateLabel.UpdateUI();
                UIViewportSelection.Instance.PlayIdleLongAnim(current);
                Platform.FlurrySend("Store", "Monster", GameController.monsterName[current]);
            } else {
                UIMain.Instance.OpenCoinWindow ();
            }
        }
    }

	void EnableScrollViewDrag(bool state) {
        // Looked up again here in case Awake has not run yet.
        if (monster0Collider == null) {
            monster0Collider = monsterTrans[0].GetComponent<BoxCollider>();
        }
        if (monster0Collider != null) {
            monster0Collider.enabled = state;
        }
	}

    void SetActiveTip(bool state) {
        NGUITools.SetActive(spTip, state);
    }

    protected override void OnDragFinished() {
        // Dragging to a monster other than the one used in play turns the skill point tip flag
        // off.
        if (UIGameOver.IsSpTip && Current != GameController.current) {
            UIGameOver.SetSpTip(false);
            NGUITools.SetActive(spTip, false);
        }
    }
}

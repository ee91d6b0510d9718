// The screens on UIManager's stack; NullError (the first value) is what an empty stack reports.
public enum UIState
{
	NullError,
	Loading,
	Home,
	Playing,
	Paused,
	GameOver,
	Stage,
	Monster,
	Upgrade,
	Achievement,
	Statistic,
	Setting,
	Credit,
	Bonus,
	Sale,
	Coin,
	Quit,
	Rating,
	Mission,
	RestoreSP,
	BuySP
}

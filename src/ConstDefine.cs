public static class ConstDefine
{
	// The monster index (GameController.current), as the last digit of its skill keys.
	public enum Monster
	{
		Floor,
		Land,
		Fly,
		Robort
	}
}

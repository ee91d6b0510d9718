/// <summary>
/// Three player states; Idle, listed first, is 0 and so the default value.
/// </summary>
public enum PlayerState
{
	Idle,
	Walking,
	Attacking
}

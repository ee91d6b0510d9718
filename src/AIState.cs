/// <summary>
/// Two AI states; Walking has the value 0 and Shooting 1.
/// </summary>
public enum AIState
{
	Walking,
	Shooting
}

/// <summary>
/// Named layer numbers; VEHICLE is 11, given to the vehicle prefabs MainScene builds.
/// </summary>
public enum Layer
{
	VEHICLE = 11
}

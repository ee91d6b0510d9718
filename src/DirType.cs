// Army's names for the road directions; the same values as Direction.
public enum DirType
{
	Up = Direction.BACK,
	Right = Direction.RIGHT,
	Down = Direction.FRONT,
	Left = Direction.LEFT
}

/// <summary>
/// A mutable integer x, y pair, copied by value; Zero is (0, 0).
/// </summary>
public struct IntPoint
{
	public static readonly IntPoint Zero = new IntPoint(0, 0);

	public int x;
	public int y;

	public IntPoint(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}

// The four road directions, in Quad order of Tile.tileTag: BACK -z, RIGHT +x, FRONT +z, LEFT -x.
// FORWARD and BACKWARD are the same headings as BACK and FRONT.
public static class Direction
{
	public const int BACK = 0, RIGHT = 1, FRONT = 2, LEFT = 3;
	public const int FORWARD = BACK, BACKWARD = FRONT;
}

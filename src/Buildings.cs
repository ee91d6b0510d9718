// A tile's edges and quadrants in Quad order (x, y, z, w): North is -z, East +x, South +z, West -x.
public enum Buildings
{
	North,
	East,
	South,
	West
}

// The building type of a tile quadrant (Tile.buildingTag): high-rises, apartments, villas, malls.
public enum Faction
{
	GaoLou,
	Radiation,
	Nuclear,
	Goverment
}

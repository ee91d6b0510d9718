// Indexes into TileManager.specPrefab of the two counted multi-building targets: the oil furnace
// tanks (buildingType 14, which explode) and the sport college (buildingType 5).
public enum SpecId
{
	OilFurnace = 3,
	SportCollege = 5
}

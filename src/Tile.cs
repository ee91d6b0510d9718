using UnityEngine;

// The component on each tile prefab: the tile's roads (tileTag, in Direction order), the building
// type of each quadrant (buildingTag, in Buildings order) and the objects TileManager puts on it.
// Tiles are pooled, so Init clears what a previous use left.
public class Tile : MonoBehaviour
{
	public int tileType;
	public int rotation;
	public Vector3 position;
	public Quad<bool> tileTag;
	public Quad<int> buildingTag;
	public bool isSpec;
	public bool isInitBuilding;
	public bool[] isBuilding;
	public Transform[] buildingTrans;
	public Transform[] debrisTrans;
	public Transform[] grassTrans;
	public Transform[] treeTrans;
	public Transform firePlugTrans;
	public Transform trashTrans;
	public Transform benchTrans;
	public Transform mTrans;

	public void Init(int type, int rotation, Vector3 position, Quad<bool> tileTag, Quad<int> buildingTag)
	{
		mTrans = transform;
		tileType = type;
		this.rotation = rotation;
		this.position = position;
		this.tileTag = tileTag;
		this.buildingTag = buildingTag;
		isSpec = false;
		isInitBuilding = false;
		isBuilding = new bool[4];
		buildingTrans = new Transform[4];
		debrisTrans = new Transform[4];
		grassTrans = new Transform[4];
		treeTrans = new Transform[4];
		firePlugTrans = null;
		trashTrans = null;
		benchTrans = null;
	}
}

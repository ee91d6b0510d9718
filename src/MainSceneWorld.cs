/*
 * Prefabs() builds every prefab under the inactive Prefabs holder before any scene root exists:
 * the ones that others load by path are registered with Resources.Register, and the ones that
 * managers take through fields are kept in the static fields here. World() runs later in Load and
 * hands those fields to TileManager, HospitalPool and VehicleManager, so it depends on Prefabs
 * having run first. Buildings, ornaments, the monster and the vehicles get colliders and layers,
 * sized in world units. Each manager sits on its own root, which Load wakes with the rest.
 */
using UnityEngine;

/// <summary>
/// The scene's world managers and the prefabs: monsters, tiles, buildings, props, vehicles,
/// missiles, effects and sounds, with blank art. Building names are rows of Data/Building.
/// </summary>
public static partial class MainScene
{
	/// <summary>
	/// Layer numbers for the prefabs below; vehicles take Layer.VEHICLE, 11, instead.
	/// </summary>
	const int BuildingLayer = 9, OrnamentLayer = 10, PlayerLayer = 12;

	/// <summary>
	/// specNames and specTypes are parallel, fourteen entries each: entry i of specTypes is the
	/// buildingType of specNames[i].
	/// </summary>
	static readonly string[] specNames = { "ziyounvshen", "jiayouzhan", "yiyuan1", "youguan", "yiyuan2", "caochang", "fadianzhan", "jiaotang", "jingchaju", "jinianbei", "zhengfu", "yiyuan3", "hedianzhan", "dibaita" };
	static readonly int[] specTypes = { 8, 14, 4, 14, 4, 5, 9, 11, 10, 13, 12, 4, 6, 16 };

	/// <summary>
	/// Set by Prefabs and read by World; they stay null if World runs first.
	/// </summary>
	static Transform[] tilePrefabs, gaolou, gongyu, bieshu, shangchang, specs;
	static NonHostileVehicle[] civilPrefabs;
	static HostileVehicle[] hostilePrefabs;
	static Helicopter helicopterPrefab;
	static Fighter fighterPrefab;
	static Army armyPrefab;
	static Transform deadArmyPrefab, hospitalMarker;

	static void World()
	{
		GameObject tiles = Root("TileManager");
		// The timing component shares the TileManager root.
		tiles.AddComponent<MovementEffects.Timing>();
		TileManager tm = tiles.AddComponent<TileManager>();
		tm.tilePrefab = tilePrefabs;
		tm.gaolouPrefab = gaolou;
		tm.gongyuPrefab = gongyu;
		tm.bieshuPrefab = bieshu;
		tm.shangchangPrefab = shangchang;
		tm.specPrefab = specs;
		Root("BuildingPool").AddComponent<BuildingPool>();
		Root("FXManager").AddComponent<FXManager>();
		Root("FracturedManager").AddComponent<FracturedManager>();
		// The same marker fills both slots of the pool.
		Root("HospitalPool").AddComponent<HospitalPool>().fXPrefab = new Transform[] { hospitalMarker, hospitalMarker };
		// An empty preload list rather than null.
		Root("AudioManager").AddComponent<AudioManager>().preLoadClip = new AudioClip[0];
		Root("MusicManager").AddComponent<MusicManager>();
		VehicleManager vm = Root("VehicleManager").AddComponent<VehicleManager>();
		vm.nonHostilePrefab = civilPrefabs;
		// The vehicle manager takes every vehicle prefab through fields, none through Resources.
		vm.hostilePrefab = hostilePrefabs;
		vm.helicopterPrefab = helicopterPrefab;
		vm.fighterPrefab = fighterPrefab;
		vm.armyPrefab = armyPrefab;
		vm.deadArmyPrefab = deadArmyPrefab;
		Root("ArmyManager").AddComponent<ArmyManager>();
		Root("MissileManager").AddComponent<MissileManager>();
	}

	static void Prefabs()
	{
		for (int i = 0; i < 4; i++)
		{
			// Monster registers the character at Character/<name>; a bare prefab under UI/ shares
			// the name, one for each of the four monsterName entries.
			Monster(i);
			Prefab("UI/" + GameController.monsterName[i], GameController.monsterName[i]);
		}
		tilePrefabs = new Transform[5];
		for (int i = 0; i < 5; i++)
		{
			// Tiles have no path, so they are reached only through TileManager's field.
			tilePrefabs[i] = Prefab(null, "tile" + i).transform;
			tilePrefabs[i].gameObject.AddComponent<Tile>();
		}
		// Names run from prefix1 to prefix<count>: gaolou1 to gaolou6, each of type 0 and one
		// part.
		gaolou = Buildings("gaolou", 6, 0, new Vector3(40f, 120f, 40f));
		gongyu = Buildings("gongyu", 8, 2, new Vector3(40f, 60f, 40f));
		bieshu = Buildings("bieshu", 4, 1, new Vector3(30f, 25f, 30f));
		shangchang = Buildings("shangchang", 4, 3, new Vector3(100f, 40f, 100f));
		specs = new Transform[specNames.Length];
		for (int i = 0; i < specNames.Length; i++)
		{
			// Specials 1, 3 and 5 are built in three parts; the others in one.
			bool parts = i == 1 || i == 3 || i == 5;
			// Every special uses a 50-unit cube with its type from specTypes.
			specs[i] = Building(specNames[i], specTypes[i], new Vector3(50f, 50f, 50f), parts ? 3 : 1);
		}
		string[] lawns = { "Lawn0", "Lawn1", "Lawn2", "Lawn3" };
		string[] debris = { "feixu1", "feixu2", "feixu3", "feixu4" };
		for (int i = 0; i < 4; i++)
		{
			// Lawns and debris are bare, registered under Lawn/ and Debris/.
			Prefab("Lawn/" + lawns[i], lawns[i]);
			Prefab("Debris/" + debris[i], debris[i]);
		}
		string[] ornaments = { "Orna1", "Orna2", "xiaofangshuan", "Orna4", "Orna5" };
		// Parallel to ornaments; the last two get -1.
		int[] ornamentTypes = { 7, 7, 15, -1, -1 };
		for (int i = 0; i < ornaments.Length; i++)
		{
			GameObject o = Prefab("Ornament/" + ornaments[i], ornaments[i]);
			o.layer = OrnamentLayer;
			o.AddComponent<BoxCollider>().size = new Vector3(4f, 8f, 4f);
			Building b = o.AddComponent<Building>();
			b.buildingType = ornamentTypes[i];
			// Ornaments share one small 4×8×4 box and are never single.
			b.isSingle = false;
		}
		// Both are registered bare, with no components.
		Prefab("Npc/fangyu", "fangyu");
		Prefab("Skybox", "Skybox");
		foreach (string name in new string[] { "bieshu1", "bieshu2", "bieshu3", "bieshu4", "gaolou1", "gaolou2", "gaolou3", "gaolou4", "gaolou5", "gaolou6",
			"gongyu1", "gongyu2", "gongyu3", "gongyu4", "gongyu5", "gongyu6", "gongyu7", "gongyu8", "yiyuan1", "yiyuan2", "yiyuan3",
			"shangchang1", "shangchang2", "shangchang3", "shangchang4", "ziyounvshen", "hedianzhan", "fadianzhan", "jingchaju", "jinianbei", "dibaita" })
		{
			// Each is registered under FracturedObject/ with its explosion script and two
			// kinematic pieces below it.
			GameObject f = Prefab("FracturedObject/" + name, name);
			f.AddComponent<FracturedExplosion>();
			for (int i = 0; i < 2; i++)
				Node("piece" + i, f.transform).AddComponent<Rigidbody>().isKinematic = true;
		}
		// These twelve are built with isCommonFX set; the thirteen in the next list are not.
		foreach (string name in new string[] { "dustFX", "buildingExplosionFX", "buildingFireFX", "buildingSmokeFX", "carExplosionFX", "atkFX", "woundFX",
			"coinFX", "nukeFX", "lightningFX", "fountainFX", "jiaxueFX" })
			Effect(name, true);
		foreach (string name in new string[] { "jgCritFX", "gsCritFX", "maCritFX", "blCritFX", "jgEyeFX", "gsEyeFX", "maEyeFX", "blEyeFX",
			"gsFuryFX", "maFuryFX", "blFuryFX", "gsAtkFX", "maCritHeadFX" })
			Effect(name, false);
		string[] missiles = { "rocketTrailFX", "rocketTankTrailFX", "tankTrailFX", "fighterTrailFX", "turretTrailFX" };
		for (int i = 0; i < missiles.Length; i++)
		{
			GameObject m = Prefab("FX/" + missiles[i], missiles[i]);
			m.AddComponent<ParticleSystem>();
			// fxType is the index in the list: rocketTrailFX is 0 and turretTrailFX 4.
			m.AddComponent<Missile>().fxType = i;
		}
		// Not registered; HospitalPool takes it through its field.
		hospitalMarker = Prefab(null, "hospitalMarker").transform;
		Vehicles();
		Sounds();
	}

	// The monster: PlayerController, CharacterStatus and the CharacterController on the root, on
	// the player layer; the legacy Animation with PlayerAnimation on the model below it, so that
	// animation events reach PlayerAnimation alone.
	static void Monster(int index)
	{
		GameObject root = Prefab("Character/" + GameController.monsterName[index], GameController.monsterName[index]);
		// Only the root is on the player layer; its children keep the default layer.
		root.layer = PlayerLayer;
		CharacterController cc = root.AddComponent<CharacterController>();
		cc.radius = 10f;
		cc.height = 40f;
		// Radius 10, height 40 and centre 20 put the capsule between the root's base and 40 units
		// up.
		cc.center = new Vector3(0f, 20f, 0f);
		root.AddComponent<CharacterStatus>();
		PlayerController pc = root.AddComponent<PlayerController>();
		pc.equip = new GameObject[] { Node("equip0", root.transform), Node("equip1", root.transform) };
		pc.headTrans = Node("head", root.transform).transform;
		// The head point is 40 up and 10 forward, level with the top of the capsule.
		pc.headTrans.localPosition = new Vector3(0f, 40f, 10f);
		pc.tailTrans = Node("tail", root.transform).transform;
		GameObject model = Node("model", root.transform);
		Animation anim = model.AddComponent<Animation>();
		string[] clips = { "zou", "yuandi", "yuandi2", "gongji1", "gongji2", "gongji3", "jineng1", "jineng2", "jineng3", "baoji", "bisha", "siwang" };
		// Parallel to clips, twelve each: zou lasts 1.7 s and siwang 2 s.
		float[] lengths = { 1.7f, 2f, 3f, 0.8f, 0.8f, 0.8f, 2.2f, 1.2f, 1.3f, 1.5f, 3.6f, 2f };
		for (int i = 0; i < clips.Length; i++)
			anim.AddClip(new AnimationClip { name = clips[i], length = lengths[i] }, clips[i]);
		model.AddComponent<PlayerAnimation>();
		GameObject hit = Node("hit", root.transform);
		SphereCollider trigger = hit.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 25f;
		// A trigger of radius 25, centred 15 forward at mid-height, so it reaches in front of the
		// body.
		trigger.center = new Vector3(0f, 20f, 15f);
		// The hit trigger carries its own effect script, with isTiming set.
		hit.AddComponent<FXOnTrigger>().isTiming = true;
		root.AddComponent<CharacterFXManager>();
	}

	static Transform[] Buildings(string prefix, int count, int type, Vector3 size)
	{
		Transform[] list = new Transform[count];
		// gongyu with count 8 gives gongyu1 to gongyu8, each a single part of type 2.
		for (int i = 0; i < count; i++)
			list[i] = Building(prefix + (i + 1), type, size, 1);
		return list;
	}

	// A building prefab: a plain root, and below it the part or parts that carry Building and a
	// box collider on the building layer, named by their row of the Building table.
	static Transform Building(string name, int type, Vector3 size, int parts)
	{
		GameObject root = Prefab(null, name);
		for (int i = 0; i < parts; i++)
		{
			// Each part has the same name as the root.
			GameObject part = Node(name, root.transform);
			part.layer = BuildingLayer;
			// Three parts on a 50-wide building sit at x -20, 0 and 20.
			part.transform.localPosition = parts == 1 ? Vector3.zero : new Vector3((i - 1) * size.x * 0.4f, 0f, 0f);
			BoxCollider box = part.AddComponent<BoxCollider>();
			// Each of three parts is 0.3 of the width (15 on a 50-wide building), so neighbours 20
			// apart leave a gap of 5; a single part takes the full size.
			box.size = parts == 1 ? size : new Vector3(size.x * 0.3f, size.y, size.z);
			// Raised by half the height so the box rests on the base: a 50-high box spans 0 to 50.
			box.center = new Vector3(0f, size.y / 2f, 0f);
			Building b = part.AddComponent<Building>();
			// isSingle is false just for multi-part buildings.
			b.isSingle = parts == 1;
			b.buildingType = type;
			// debrisType is 0 to 3: gaolou1, 7 letters long, gets 3, and jiayouzhan's three parts
			// get 2, 3 and 0.
			b.debrisType = (name.Length + i) % 4;
		}
		return root.transform;
	}

	// The eye and fury effects loop: they last the whole fury, until PlayerController despawns them.
	static void Effect(string name, bool common)
	{
		GameObject fx = Prefab("FX/" + name, name);
		fx.AddComponent<ParticleSystem>().loop = name.Contains("EyeFX") || name.Contains("FuryFX");
		// The flag passes through unchanged: common effects are built with true.
		fx.AddComponent<FXSystem>().isCommonFX = common;
	}

	static void Vehicles()
	{
		civilPrefabs = new NonHostileVehicle[] { Vehicle<NonHostileVehicle>("car", new Vector3(8f, 6f, 14f)), Vehicle<NonHostileVehicle>("junche", new Vector3(9f, 8f, 18f)) };
		// Only the second civilian prefab is military.
		civilPrefabs[1].isMilitary = true;
		string[] hostile = { "jingche", "huojianche2", "huojianche1", "tank1", "tank2" };
		// Parallel to hostile: jingche is type 0, both huojianche are type 1 and both tanks type
		// 2.
		int[] hostileTypes = { 0, 1, 1, 2, 2 };
		hostilePrefabs = new HostileVehicle[hostile.Length];
		for (int i = 0; i < hostile.Length; i++)
		{
			hostilePrefabs[i] = Vehicle<HostileVehicle>(hostile[i], new Vector3(9f, 8f, 16f));
			hostilePrefabs[i].hostileType = hostileTypes[i];
			// Every hostile but jingche is ranged.
			hostilePrefabs[i].isRanged = i > 0;
		}
		helicopterPrefab = Vehicle<Helicopter>("zhishengji", new Vector3(12f, 8f, 24f));
		// The rotor is just a named child; the two gun nodes are the helicopter's fxGo.
		Node("Rotor", helicopterPrefab.transform);
		helicopterPrefab.fxGo = new GameObject[] { Node("gun0", helicopterPrefab.transform), Node("gun1", helicopterPrefab.transform) };
		fighterPrefab = Vehicle<Fighter>("feiji", new Vector3(16f, 6f, 20f));
		// The fighter's range is set to 600 units.
		fighterPrefab.maxRange = 600f;
		armyPrefab = Vehicle<Army>("bing", new Vector3(3f, 6f, 3f));
		// The soldier's Animation sits on its own root, unlike the monster's, with two clips of
		// 0.8 s and 1 s.
		armyPrefab.mAnimation = armyPrefab.gameObject.AddComponent<Animation>();
		armyPrefab.mAnimation.AddClip(new AnimationClip { name = "pao", length = 0.8f }, "pao");
		armyPrefab.mAnimation.AddClip(new AnimationClip { name = "sheji", length = 1f }, "sheji");
		armyPrefab.fx = Node("fx", armyPrefab.transform);
		// The dead soldier is a bare prefab with no components.
		deadArmyPrefab = Prefab(null, "deadbing").transform;
	}

	static T Vehicle<T>(string name, Vector3 size) where T : Vehicle
	{
		GameObject go = Prefab(null, name);
		// Vehicles are not registered by path; each one is on layer 11.
		go.layer = (int)Layer.VEHICLE;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		// Raised by half the height so the box rests on the ground, as with buildings.
		box.center = new Vector3(0f, size.y / 2f, 0f);
		return go.AddComponent<T>();
	}

	// Blank clips for every sound that AudioManager and MusicManager load.
	static void Sounds()
	{
		// Twenty-three effect clips, each one second long, registered under Audio/sfx/ by name.
		foreach (string name in new string[] { "s_button", "s_tank", "s_rocket", "s_boom", "s_burn", "s_building", "s_elecboom", "s_conboom", "s_jump",
			"s_attack", "s_2walk", "s_4walk", "s_swing", "s_kingkang1", "s_godzzila1", "s_horn1", "s_dragon1", "s_kingkang2", "s_godzzila2", "s_horn2",
			"s_dragon2", "s_fireatk", "s_iceatk" })
			Resources.Register("Audio/sfx/" + name, new AudioClip { name = name, length = 1f });
		// The two music clips are registered under Audio/music/, 5 s and 60 s long.
		Resources.Register("Audio/music/gameover", new AudioClip { name = "gameover", length = 5f });
		Resources.Register("Audio/music/music", new AudioClip { name = "music", length = 60f });
	}
}

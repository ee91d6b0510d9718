using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Crossings built from Tile components on a TileManager that never starts (it only holds the
	// tiles), and the Direction values: BACK -z, RIGHT +x, FRONT +z, LEFT -x.
	public class VehicleTests
	{
		// A car standing on a tile, to ask for its random turn there.
		class Car : Vehicle
		{
			public int Turn(Tile at, int heading)
			{
				curTile = at;
				return GetRandomNextDirection(heading);
			}

			public void Reverse(Vector3 way)
			{
				LookAt(way, true);
			}
		}

		// Awakes the component without enabling it, so it never starts or updates; the box collider is
		// what a Vehicle reads in Awake.
		static T Dormant<T>(string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.AddComponent<BoxCollider>();
			T c = go.AddComponent<T>();
			((Behaviour)(object)c).enabled = false;
			go.SetActive(true);
			return c;
		}

		static Tile Road(Dictionary<Vector2, Tile> tiles, int x, int z, bool back, bool right, bool front, bool left)
		{
			Tile tile = new GameObject("tile").AddComponent<Tile>();
			tile.Init(3, 0, new Vector3(x * TileManager.tileSize, 0f, z * TileManager.tileSize), new Quad<bool>(back, right, front, left), new Quad<int>(0, 1, 2, 3));
			if (tiles != null)
				tiles.Add(new Vector2(x, z), tile);
			return tile;
		}

		[Fact]
		public void TheNextTileLiesOnTheSideThatTheDirectionNames()
		{
			TileManager manager = Dormant<TileManager>("TileManager");
			try
			{
				var tiles = (Dictionary<Vector2, Tile>)typeof(TileManager).GetField("tileDict", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
				Tile crossing = Road(tiles, 0, 0, true, true, true, true);
				Tile back = Road(tiles, 0, -1, true, false, true, false);
				Tile right = Road(tiles, 1, 0, false, true, false, true);
				Tile front = Road(tiles, 0, 1, true, false, true, false);

				Assert.Same(back, Vehicle.GetNextTile(crossing, Direction.BACK));
				Assert.Same(right, Vehicle.GetNextTile(crossing, Direction.RIGHT));
				Assert.Same(front, Vehicle.GetNextTile(crossing, Direction.FRONT));
				Assert.Null(Vehicle.GetNextTile(crossing, Direction.LEFT));
				Assert.Same(crossing, Vehicle.GetNextTile(right, Direction.LEFT));
			}
			finally
			{
				Object.DestroyImmediate(manager.gameObject);
			}
		}

		// A soldier, its turn at the crossing it has reached called as its Update does.
		class Soldier : Army
		{
			public Tile Heading { get { return curTile; } }

			public void Turn(Vector3 playerPos)
			{
				typeof(Army).GetMethod("UpdateDirection", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { playerPos });
			}
		}

		static Soldier Spawn(Tile from, Tile to, bool master)
		{
			GameObject go = new GameObject("soldier");
			go.SetActive(false);
			go.AddComponent<BoxCollider>();
			Soldier soldier = go.AddComponent<Soldier>();
			soldier.mAnimation = go.AddComponent<Animation>();
			soldier.fx = new GameObject("fx");
			soldier.enabled = false;
			go.SetActive(true);
			soldier.Init(from, to, Direction.RIGHT);
			soldier.isMaster = master;
			return soldier;
		}

		// The squad heads for one crossing (as it is spawned); the master turns there first, then a
		// follower reaching the same crossing takes the same road on to the same next crossing.
		[Fact]
		public void ASoldierFollowingTheMasterGoesOnToTheSameNextCrossing()
		{
			TileManager manager = Dormant<TileManager>("TileManager");
			ArmyManager squad = Dormant<ArmyManager>("ArmyManager");
			try
			{
				var tiles = (Dictionary<Vector2, Tile>)typeof(TileManager).GetField("tileDict", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
				Tile start = Road(tiles, 0, 0, false, true, false, true);
				Tile crossing = Road(tiles, 1, 0, false, true, false, true);
				Tile next = Road(tiles, 2, 0, false, true, false, true);
				Road(tiles, 3, 0, false, true, false, true);
				squad.UpdateTile(crossing);
				squad.UpdateDirection(Direction.RIGHT);
				Soldier master = Spawn(start, crossing, true), follower = Spawn(start, crossing, false);
				Vector3 player = new Vector3(2000f, 0f, 0f);

				master.Turn(player);
				follower.Turn(player);
				Assert.Same(next, master.Heading);
				Assert.Same(next, follower.Heading);
			}
			finally
			{
				Object.DestroyImmediate(squad.gameObject);
				Object.DestroyImmediate(manager.gameObject);
			}
		}

		[Fact]
		public void AHunterTurnsTowardThePlayerOnlyOntoAnOpenRoad()
		{
			Vector3 at = Vector3.zero;
			Vector3 playerToTheLeft = new Vector3(-300f, 0f, 40f);

			Assert.Equal(Direction.LEFT, Vehicle.GetNextBestDirection(at, playerToTheLeft, Road(null, 0, 0, true, true, true, true)));
			// With the left road closed it takes the open road nearest the player's side.
			Assert.Equal(Direction.FRONT, Vehicle.GetNextBestDirection(at, playerToTheLeft, Road(null, 0, 0, true, true, true, false)));
			Assert.Equal(Direction.RIGHT, Vehicle.GetNextBestDirection(at, playerToTheLeft, Road(null, 0, 0, false, true, false, false)));
		}

		// A car backing along a way turns its back to it, the short way round; one frame's turn is
		// the whole turn here.
		[Fact]
		public void ACarReversingTurnsToFaceAwayFromItsWay()
		{
			Car car = Dormant<Car>("car");
			float deltaTime = Time.deltaTime;
			try
			{
				Time.deltaTime = 0.1f;
				car.turnSpeed = 10f;
				car.Reverse(Vector3.forward);
				Assert.Equal(180f, car.transform.localEulerAngles.y, 0.01f);
				car.transform.localRotation = Quaternion.Euler(0f, 350f, 0f);
				car.Reverse(Quaternion.Euler(0f, 10f, 0f) * Vector3.forward);
				Assert.Equal(190f, car.transform.localEulerAngles.y, 0.01f);
			}
			finally
			{
				Time.deltaTime = deltaTime;
				Object.DestroyImmediate(car.gameObject);
			}
		}

		[Fact]
		public void ACarTurnsAtRandomOntoAnOpenRoadButNeverBack()
		{
			Car car = Dormant<Car>("car");
			try
			{
				Tile straight = Road(null, 0, 0, true, false, true, false);
				Tile tee = Road(null, 0, 0, true, true, true, false);
				var onStraight = new HashSet<int>();
				var onTee = new HashSet<int>();
				for (int i = 0; i < 64; i++)
				{
					onStraight.Add(car.Turn(straight, Direction.FRONT));
					onTee.Add(car.Turn(tee, Direction.FRONT));
				}
				Assert.Equal(new[] { Direction.FRONT }, onStraight);
				Assert.Equal(new HashSet<int> { Direction.RIGHT, Direction.FRONT }, onTee);
			}
			finally
			{
				Object.DestroyImmediate(car.gameObject);
			}
		}
	}
}

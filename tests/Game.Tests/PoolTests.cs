/*
 * Tests of ObjectPool spawn, despawn, clear and release, of four managers that keep a single
 * instance, of FracturedManager returning a spawn to its pool, and of MyAction.InnerCondition.
 * Dormant and Pool build the objects under test. A single EngineLoop.Step lets deferred destroys
 * and coroutines take effect before the asserts read them.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	// The pools and managers on objects of their own in this process. A manager is awoken without
	// being enabled, so it never starts; the loop is stepped for the destroys and coroutines.
	public class PoolTests
	{
		const float Frame = 1f / 30f;

		/// <summary>
		/// An empty component, used as the pooled type and as a coroutine owner.
		/// </summary>
		public class Item : MonoBehaviour { }

		/// <summary>
		/// Adding the component while the object is inactive holds back Awake. Disabling it before
		/// activation lets Awake run on SetActive(true) but keeps Start from running.
		/// </summary>
		static Component Dormant(Type type)
		{
			GameObject go = new GameObject(type.Name);
			go.SetActive(false);
			Behaviour c = (Behaviour)go.AddComponent(type);
			c.enabled = false;
			go.SetActive(true);
			return c;
		}

		// A pool of Item with the idle instances that Init makes; a spawn beyond them is a new copy.
		static ObjectPool<Item> Pool(int idle)
		{
			ObjectPool<Item> pool = new GameObject("pool").AddComponent<ObjectPool<Item>>();
			pool.Init(new GameObject("item").AddComponent<Item>(), idle);
			return pool;
		}

		[Theory]
		[InlineData(typeof(BuildingPool))]
		[InlineData(typeof(CharacterFXManager))]
		[InlineData(typeof(FXManager))]
		[InlineData(typeof(FracturedManager))]
		public void ASecondManagerDestroysItselfAndTheFirstStaysTheInstance(Type type)
		{
			Component first = Dormant(type);
			try
			{
				Component second = Dormant(type);
				EngineLoop.Step(Frame);
				// Unity's == reports a destroyed object as null even while the reference is still
				// held, which a plain null assertion would not see.
				Assert.True(second == null);
				// The static Instance property is read by reflection because the type comes in as
				// a parameter.
				Assert.Same(first, type.GetProperty("Instance").GetValue(null));
			}
			finally
			{
				Object.DestroyImmediate(first.gameObject);
			}
		}

		[Fact]
		public void ASpawnFromTheIdleInstancesIsActive()
		{
			Assert.True(Pool(2).Spawn().gameObject.activeSelf);
		}

		[Fact]
		public void ASpawnAtAPlaceFromTheIdleInstancesIsActiveThere()
		{
			Item item = Pool(2).Spawn(new Vector3(1f, 2f, 3f), Quaternion.identity);
			Assert.True(item.gameObject.activeSelf);
			Assert.Equal(new Vector3(1f, 2f, 3f), item.transform.position);
		}

		[Fact]
		public void ADespawnByIndexDeactivatesTheInstance()
		{
			ObjectPool<Item> pool = Pool(0);
			Item item = pool.Spawn();
			pool.Despawn(0);
			Assert.False(item.gameObject.activeSelf);
			// Count goes back to 0 once the only spawned instance is despawned.
			Assert.Equal(0, pool.Count);
		}

		[Fact]
		public void ClearDeactivatesEverySpawnedInstance()
		{
			ObjectPool<Item> pool = Pool(0);
			Item a = pool.Spawn(), b = pool.Spawn();
			pool.Clear();
			Assert.False(a.gameObject.activeSelf);
			Assert.False(b.gameObject.activeSelf);
		}

		[Fact]
		public void ReleaseDestroysTheIdleInstances()
		{
			ObjectPool<Item> pool = Pool(0);
			Item a = pool.Spawn(), b = pool.Spawn();
			pool.Despawn(a);
			pool.Despawn(b);
			// Both instances are idle when Release(2) runs; the step lets their destroys land.
			pool.Release(2);
			EngineLoop.Step(Frame);
			Assert.True(a == null);
			Assert.True(b == null);
		}

		[Fact]
		public void AFracturedPrefabWithoutExplosionGoesBackToThePoolAfterItsDelay()
		{
			GameObject prefab = new GameObject("dibaita");
			prefab.SetActive(false);
			// The prefab is registered under FracturedObject/, inactive, with no components beyond
			// its transform.
			Resources.Register("FracturedObject/dibaita", prefab);
			FracturedManager manager = new GameObject("FracturedManager").AddComponent<FracturedManager>();
			try
			{
				EngineLoop.Step(Frame);
				Transform inst = manager.Spawn("dibaita", Vector3.zero);
				Assert.True(inst.gameObject.activeSelf);
				// By 2.5 s the spawn is back in the pool: it is no longer spawned and it is
				// inactive.
				EngineLoop.Run(2.5f, Frame);
				Assert.False(manager.IsSpawned(inst));
				Assert.False(inst.gameObject.activeSelf);
			}
			finally
			{
				Resources.Register("FracturedObject/dibaita", null);
				Object.DestroyImmediate(manager.Pool.gameObject);
				Object.DestroyImmediate(manager.gameObject);
			}
		}

		[Fact]
		public void AConditionRoutineCallsBackOnceTheConditionTurnsTrue()
		{
			bool satisfied = false, called = false;
			Item owner = new GameObject("owner").AddComponent<Item>();
			try
			{
				owner.StartCoroutine(MyAction.InnerCondition(() => satisfied, () => called = true));
				// One step with the condition false makes no call; after the condition turns true,
				// the next step makes it.
				EngineLoop.Step(Frame);
				Assert.False(called);
				satisfied = true;
				EngineLoop.Step(Frame);
				Assert.True(called);
			}
			finally
			{
				Object.DestroyImmediate(owner.gameObject);
			}
		}
	}
}

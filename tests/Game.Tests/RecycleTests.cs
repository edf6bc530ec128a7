using TelmeLor.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// RecycleManager through the calls ObstacleGenerator and UIScreenCredit make.
	/// </summary>
	public class RecycleTests
	{
		[Fact]
		public void DespawnedObjectIsSpawnedAgainAndDestroyPoolRemovesIt()
		{
			GameObject prefab = new GameObject("RecycleTestSector");
			RecycleManager.CreatePool(prefab, 1, true);

			GameObject first = RecycleManager.Spawn(prefab.name, Vector3.one, Quaternion.identity);
			Assert.NotSame(prefab, first);
			Assert.True(first.activeSelf);
			Assert.Equal(Vector3.one, first.transform.position);

			RecyclePool pool;
			Assert.True(RecycleManager.TryGetPool(prefab.name, out pool));
			Assert.Contains(first, pool.spawnedObjects);

			RecycleManager.Despawn(first);
			Assert.False(first.activeSelf);
			Assert.DoesNotContain(first, pool.spawnedObjects);

			// Despawn left the instance inactive in the pool, so spawning by prefab reuses that
			// same object instead of creating another.
			GameObject second = RecycleManager.Spawn(prefab);
			Assert.Same(first, second);
			Assert.True(second.activeSelf);

			RecycleManager.DestroyPool(prefab);
			Assert.False(RecycleManager.TryGetPool(prefab.name, out pool));
			// Destruction takes effect only once a frame runs; == null, not Assert.Null, detects
			// the destroyed object.
			PlayerLoop.RunFrame();
			Assert.True(second == null);
		}
	}
}

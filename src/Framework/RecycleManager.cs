using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	/// <summary>
	/// Keeps the recycle pools by name (the prefab's name). Spawn hands back a recycled object before
	/// making a new one; a pool that is not infinite holds at most maxPoolSize objects and, at that
	/// limit, takes back its oldest spawned object.
	/// </summary>
	public static class RecycleManager
	{
		static Dictionary<string, RecyclePool> pools = new Dictionary<string, RecyclePool>();
		static Dictionary<GameObject, RecyclePool> owners = new Dictionary<GameObject, RecyclePool>();

		public static void CreatePool(GameObject prefab, int initPoolSize, bool isInfinite)
		{
			CreatePool(prefab, initPoolSize, isInfinite, 0);
		}

		/// <summary>
		/// Does nothing if a pool of that name exists. Otherwise makes initPoolSize inactive objects
		/// ready to spawn.
		/// </summary>
		public static void CreatePool(GameObject prefab, int initPoolSize, bool isInfinite, int maxPoolSize)
		{
			if (pools.ContainsKey(prefab.name))
				return;

			RecyclePool pool = new RecyclePool(prefab, initPoolSize, isInfinite, maxPoolSize);
			pool.poolName = prefab.name;
			pools[pool.poolName] = pool;

			for (int i = 0; i < initPoolSize && (isInfinite || i < maxPoolSize); i++)
			{
				GameObject obj = Make(pool);
				obj.SetActive(false);
				pool.recycledObjects.Enqueue(obj);
			}
		}

		/// <summary>
		/// A prefab without a pool gets one with RecyclePool's defaults (1 object, infinite).
		/// </summary>
		public static GameObject Spawn(GameObject prefab)
		{
			CreatePool(prefab, 1, true, 0);
			GameObject obj = TakeOut(pools[prefab.name]);
			obj.SetActive(true);
			return obj;
		}

		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			CreatePool(prefab, 1, true, 0);
			return Spawn(prefab.name, position, rotation);
		}

		public static GameObject Spawn(string poolName, Vector3 position, Quaternion rotation)
		{
			GameObject obj = TakeOut(pools[poolName]);
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive(true);
			return obj;
		}

		/// <summary>
		/// Deactivates the object and returns it to its pool; the parent is left as it is.
		/// </summary>
		public static void Despawn(GameObject obj)
		{
			obj.SetActive(false);

			RecyclePool pool;
			if (owners.TryGetValue(obj, out pool) && pool.spawnedObjects.Remove(obj))
				pool.recycledObjects.Enqueue(obj);
		}

		public static void DestroyPool(GameObject prefab)
		{
			DestroyPool(prefab.name);
		}

		/// <summary>
		/// Destroys every object of the pool, spawned or recycled, and forgets the pool.
		/// </summary>
		public static void DestroyPool(string poolName)
		{
			RecyclePool pool;
			if (!pools.TryGetValue(poolName, out pool))
				return;
			pools.Remove(poolName);

			foreach (GameObject obj in pool.spawnedObjects)
				Forget(obj);
			foreach (GameObject obj in pool.recycledObjects)
				Forget(obj);
			pool.spawnedObjects.Clear();
			pool.recycledObjects.Clear();
		}

		public static bool TryGetPool(string poolName, out RecyclePool pool)
		{
			return pools.TryGetValue(poolName, out pool);
		}

		static GameObject TakeOut(RecyclePool pool)
		{
			GameObject obj;
			if (pool.recycledObjects.Count > 0)
			{
				obj = pool.recycledObjects.Dequeue();
			}
			else if (!pool.isInfinite && pool.spawnedObjects.Count > 0 && pool.spawnedObjects.Count >= pool.maxPoolSize)
			{
				obj = pool.spawnedObjects[0];
				pool.spawnedObjects.RemoveAt(0);
				obj.SetActive(false);
			}
			else
			{
				obj = Make(pool);
			}
			pool.spawnedObjects.Add(obj);
			return obj;
		}

		static GameObject Make(RecyclePool pool)
		{
			GameObject obj = (GameObject)Object.Instantiate(pool.poolPrefab);
			owners[obj] = pool;
			return obj;
		}

		static void Forget(GameObject obj)
		{
			owners.Remove(obj);
			Object.Destroy(obj);
		}
	}
}

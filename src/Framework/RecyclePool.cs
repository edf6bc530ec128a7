using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
	/// <summary>
	/// Used to keep recycling objects inside a pool
	/// </summary>
	public class RecyclePool
	{
		// Name of the pool (For example: "bullet", "star", "coin", "rock")
		public string poolName;

		// Prefab to spawn from
		public GameObject poolPrefab;
		
		// Whether this pool is infinite (i.e. will recycle automatically when spawn requested)
		public bool isInfinite;
		
		// Maximum pool size
		// Note: Only relevant if 'isInfinite' is set to 'false'
		public int maxPoolSize;
		
		// Object index to be used to uniquely identified an object
		private int objIndex;

		#region Pool Members
		// List of recycled objects (i.e. not spawned) which are available for spawning
		public Queue<GameObject> recycledObjects;
		
		// List of spawned objects
		public List<GameObject> spawnedObjects;
		#endregion

		
		/// <summary>
		/// Constructor for RecyclePool with default configuration.
		/// </summary>
		/// <param name="poolPrefab">Pool prefab.</param>
		public RecyclePool(GameObject poolPrefab)
			: this(poolPrefab, 1, true, 0)
		{
		}
		
		/// <summary>
		/// Constructor for RecyclePool with default configuration.
		/// </summary>
		/// <param name="poolPrefab">Pool prefab.</param>
		/// <param name="initPoolSzie">Initial pool size.</param>
		public RecyclePool(GameObject poolPrefab, int initPoolSzie)
			: this(poolPrefab, initPoolSzie, true, 0)
		{
		}
		
		/// <summary>
		/// Construct for RecyclePool.
		/// </summary>
		/// <param name="poolPrefab">Pool prefab.</param>
		/// <param name="isInfinite">Is infinite.</param>
		/// <param name="maxPoolSize">Max pool size.</param>
		public RecyclePool(GameObject poolPrefab, bool isInfinite, int maxPoolSize)
			: this(poolPrefab, 1, isInfinite, maxPoolSize)
		{
		}
		
		/// <summary>
		/// Construct for RecyclePool.
		/// </summary>
		/// <param name="poolPrefab">Pool prefab.</param>
		/// <param name="initPoolSzie">Initial pool size.</param>
		/// <param name="isInfinite">If set to <c>true</c> is infinite.</param>
		/// <param name="maxPoolSize">Max pool size.</param>
		public RecyclePool(GameObject poolPrefab, int initPoolSzie, bool isInfinite, int maxPoolSize)
		{
			// The shorter constructors default to an initial size of 1, infinite, and a max size
			// of 0. The max size only matters when isInfinite is false.
			this.poolPrefab 	= poolPrefab;
			this.isInfinite		= isInfinite;
			this.maxPoolSize 	= maxPoolSize;
			
			// Initialize list(s)
			recycledObjects	= new Queue<GameObject>(initPoolSzie);
			// initPoolSzie only sets the queue's starting capacity; no objects are spawned here,
			// and a negative value throws. poolName is left null and has to be assigned by the
			// caller.
			spawnedObjects	= new List<GameObject>();
		}
	}	
}

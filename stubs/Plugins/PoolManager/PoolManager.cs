// Stand-in for PathologicalGames PoolManager: PoolManager.Pools, the pools by name (a pool is created on first use).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				// A pool whose object went away with its scene is made again.
				if (!pools.TryGetValue(poolName, out pool) || pool == null)
				{
					GameObject go = new GameObject(poolName);
					pool = go.AddComponent<SpawnPool>();
					pool.poolName = poolName;
					pools[poolName] = pool;
				}
				return pool;
			}
		}
	}
}

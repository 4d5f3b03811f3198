// Stand-in for PathologicalGames PoolManager: SpawnPool, spawns active copies of a prefab and takes them back (deactivated) for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = string.Empty;

		// Despawned instances by prefab, and the prefab of every instance this pool made.
		private readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();
		private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

		public Transform Spawn(Transform prefab)
		{
			Transform instance = null;
			List<Transform> free;
			if (despawned.TryGetValue(prefab, out free))
			{
				while (instance == null && free.Count > 0)
				{
					instance = free[free.Count - 1];
					free.RemoveAt(free.Count - 1);
				}
			}
			if (instance == null)
			{
				instance = ((GameObject)Object.Instantiate(prefab.gameObject)).transform;
				prefabOf[instance] = prefab;
			}
			instance.parent = transform;
			instance.gameObject.SetActive(true);
			return instance;
		}

		public void Despawn(Transform instance)
		{
			Transform prefab;
			if (!prefabOf.TryGetValue(instance, out prefab))
			{
				Debug.Log("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool");
				return;
			}
			instance.gameObject.SetActive(false);
			instance.parent = transform;
			List<Transform> free;
			if (!despawned.TryGetValue(prefab, out free))
			{
				free = new List<Transform>();
				despawned[prefab] = free;
			}
			if (!free.Contains(instance))
			{
				free.Add(instance);
			}
		}
	}
}

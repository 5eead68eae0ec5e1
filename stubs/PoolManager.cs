// Replacement of PathologicalGames' PoolManager (Unity Asset Store; no registry serves it), written
// from its callers in src/: named pools that keep despawned instances for reuse.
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
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		//created on first use, and anew when the scene that held it was closed
		public SpawnPool this[string poolName] {
			get {
				if (!pools.TryGetValue(poolName, out SpawnPool pool) || pool == null) {
					pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
					pools[poolName] = pool;
				}
				return pool;
			}
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		readonly List<Transform> despawned = new List<Transform>();

		//a despawned instance of that prefab, else a new one; active, under the pool
		public Transform Spawn(Transform prefab)
		{
			despawned.RemoveAll(t => t == null);
			Transform instance = despawned.Find(t => prefabOf.TryGetValue(t, out Transform p) && p == prefab);
			if (instance != null) {
				despawned.Remove(instance);
			} else {
				instance = Instantiate(prefab);
				prefabOf[instance] = prefab;
			}
			instance.parent = transform;
			instance.gameObject.SetActive(true);
			return instance;
		}

		public Transform Spawn(GameObject prefab)
		{
			return Spawn(prefab.transform);
		}

		public void Despawn(Transform instance)
		{
			instance.gameObject.SetActive(false);
			if (!despawned.Contains(instance)) despawned.Add(instance);
		}
	}
}

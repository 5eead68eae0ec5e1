/*
 * Hands out the prefabs from a shuffled queue, one per call, spawned from the pool named poolName;
 * an empty queue is refilled with a new shuffle, so each entry comes once per round.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

//prefabs spawned from a pool in a shuffled order, a new order when all were used
public class RandomizedArray : MonoBehaviour {

	public Transform[] prefabs;
	public string poolName;

	protected List<Transform> toRandom = new List<Transform>();

	public Transform getNextObject() {
		if (toRandom.Count == 0) {
			initToRandom();
		}
		Transform prefab = toRandom[0];
		toRandom.RemoveAt(0);
		return PoolManager.Pools[poolName].Spawn(prefab);
	}

	protected void initToRandom() {
		List<Transform> prefabsForRandom = new List<Transform>(prefabs);
		while (prefabsForRandom.Count > 0) {
			// Keeps the index below the count even if Random.value returned 1.
			int rand = Mathf.Min((int)(Random.value * prefabsForRandom.Count), prefabsForRandom.Count - 1);
			toRandom.Add(prefabsForRandom[rand]);
			prefabsForRandom.RemoveAt(rand);
		}
	}

	public int getArrayLength() {
		return prefabs.Length;
	}
}

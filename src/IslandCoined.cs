/*
 * Spawns one coin at every child marker under coinsLocsParent and ignores the position argument.
 * init collects these markers before calling base.init.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Island with coins on it
/// </summary>
public class IslandCoined : Island {

	protected List<Transform> coinsLocations;

	public Transform coinsLocsParent;

	public override void init(IslandsRow rw, bool hasCoin){
		coinsLocations = new List<Transform>();
		coinsLocsParent.GetComponentsInChildren<Transform>(coinsLocations);
		// GetComponentsInChildren also returns the parent's own transform, so it is removed to
		// leave only the child markers.
		coinsLocations.Remove(coinsLocsParent);
		base.init(rw, hasCoin);
	}

	protected override void spawnCoins (Vector3 pos){
		Transform cPrefab = GameEngine.getInstance().coinPrefab;
		for (int i = 0; i < coinsLocations.Count; i++){
			spawnCoin(coinsLocations[i].position, cPrefab);
		}
	}
}

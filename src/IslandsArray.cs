/*
 * Spawns islands and rows from pools and places each new one ahead of a previous position. Prefabs
 * are handed out from a queue, shuffled when randomized is set, which is rebuilt once it runs
 * empty, so every prefab is used once per cycle. A count of generated rows is compared with
 * toGenerate (drawn from minNumber up to maxNumber) and with sideObstacleNum to tell callers when
 * to stop and when to add a side obstacle. init must run before any spawn call, because it loads
 * the row prefab and fills the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// Class for gaining islands from pool and arranging rows of those.
/// </summary>
public class IslandsArray : MonoBehaviour {

	public GameObject[] islandsPrefabs;
	public bool hasSameX = false;
	protected static string poolName = "Islands";
	protected static string rowsPoolName = "IslandsRows";

	protected List<GameObject> toRandom;
	protected Transform rowPrefab;

	public int minNumber = 3;
	public int maxNumber = 5;

	protected int generated;
	protected int toGenerate;

	public bool onlyLeft;
	public bool onlyRight;

	public float minRadius = 2;
	public float maxRadius = 3;

	public float maxAngleDiff  = 60;
	protected Vector3 rotVect = new Vector3(0, 0, 1);

	public int maxIslandsInRow = 1;
	public float minDelta = 2;
	public float maxDelta = 3;

	public bool hasSideObstacle = false;
	public int sideObstacleMin = 2;
	public int sideObstacleDiff = 2;
	public float minSideAngle = 0;
	protected int sideObstacleNum = -1;

	public bool randomized = true;

	/// <summary>
	/// The island starts straight above prevPosition and is swung around it on the z axis; onlyLeft
	/// limits the angle to minSideAngle..maxAngleDiff, and onlyRight limits it to
	/// -maxAngleDiff..-minSideAngle.
	/// </summary>
	public Island getNextIsland(Vector3 prevPosition){
		Transform island = PoolManager.Pools[poolName].Spawn(getNextPrefab());

		island.position = getRandomPos(prevPosition);
		float angle = 0;
		float minAngle = onlyLeft ? minSideAngle : -maxAngleDiff;
		float maxAngle = onlyRight ? -minSideAngle : maxAngleDiff;

		angle = getRandom(minAngle, maxAngle);
		island.RotateAround(prevPosition, rotVect, angle);
		// RotateAround also turns the island, so its rotation is reset to keep it upright.
		island.rotation = Quaternion.identity;
		
		return island.GetComponent<Island>();
	}

	protected Vector3 getRandomPos(Vector3 prevPosition){
		float r = getRandom(minRadius, maxRadius);
		return prevPosition + Vector3.up * r;
	}

	public IslandsRow getNextRow(Vector3 prevPos){
		Transform row = PoolManager.Pools[rowsPoolName].Spawn(rowPrefab);
		IslandsRow rw = row.GetComponent<IslandsRow>();

		// Several islands are spread along x, centred on a point above prevPos: with 3 islands and
		// a spacing of 2, they sit at -2, 0 and +2 from that centre.
		if (maxIslandsInRow > 1){
			Vector3 localCenter = getRandomPos(prevPos);
			Vector3 locals = getRandom(minDelta, maxDelta) * (Vector3.right);

			localCenter -= (maxIslandsInRow - 1) * 0.5f * locals;

			for (int i =0 ; i < maxIslandsInRow; i ++){
				Island isl = getIslandForPosition(localCenter);
				if (i == 0){
					// The row object is placed at its first, leftmost island.
					row.position = isl.transform.position;
				}
				rw.addIsland(isl);
				localCenter += locals;
			}
		} else {
			Island isl = getNextIsland(prevPos);
			row.position = isl.transform.position;
			rw.addIsland(isl);
		}

		generated ++;

		return rw;
	}

	public void increaseGenerated(){
		generated ++;
	}

	/// <summary>
	/// sideObstacleNum is -1 when side obstacles are off, and generated never goes below 0, so this
	/// never matches in that case.
	/// </summary>
	public bool shouldSpawnObstacle(){
		return generated == sideObstacleNum;
	}

	/// <summary>
	/// This row does not count toward generated.
	/// </summary>
	public IslandsRow getNextRowForPosition(Vector3 pos){
		Transform row = PoolManager.Pools[rowsPoolName].Spawn(rowPrefab);
		IslandsRow rw = row.GetComponent<IslandsRow>();

		row.position = pos;
		rw.addIsland(getIslandForPosition(pos));
		return rw;
	}

	protected Island getIslandForPosition(Vector3 pos) {
		Transform island = PoolManager.Pools[poolName].Spawn(getNextPrefab());
		island.position = pos;
		return island.GetComponent<Island>();		
	}

	public static float getRandom(float minR, float maxR){
		return minR + Random.value * (maxR - minR);
	}

	public void init (){
		rowPrefab = GameEngine.getInstance().islandsRowPrefab;

		initToRandom();
		generated = 0;
	}

	protected void initToRandom(){
		List<GameObject> prefabsForRandom = new List<GameObject>();
		prefabsForRandom.AddRange(islandsPrefabs);
		toRandom = new List<GameObject>();
		if (randomized){
			while (prefabsForRandom.Count > 0){
				// Min keeps the index in range if Random.value returns exactly 1.
				int rand = Mathf.Min((int)(Random.value * prefabsForRandom.Count), prefabsForRandom.Count - 1);
				var bPr = prefabsForRandom[rand];
				toRandom.Add(bPr);
				prefabsForRandom.RemoveAt(rand);
			}
		} else {
			toRandom.AddRange(prefabsForRandom);
		}

		toGenerate = minNumber + (int)(Random.value * (maxNumber - minNumber));
		// For example, sideObstacleMin 2 and sideObstacleDiff 2 put the obstacle at count 2 or 3,
		// or at 4 only if Random.value is exactly 1.
		sideObstacleNum = hasSideObstacle ? sideObstacleMin + (int)(Random.value * (sideObstacleDiff)) : -1;
	}

	public void setNextSideObstacle(){
		// Uses the same draw as initToRandom, but counts it from the current number generated.
		sideObstacleNum = hasSideObstacle ? generated + sideObstacleMin + (int)(Random.value * (sideObstacleDiff)) : -1;
	}

	public bool shouldGenerate(){
		return generated < toGenerate;
	}

	protected GameObject getNextPrefab(){
		if (toRandom.Count == 0){
			initToRandom();
		}

		GameObject prefab = toRandom[0];
		toRandom.RemoveAt(0);
		return prefab;
	}

	void Start () {
	
	}
	
	void Update () {

	}
}

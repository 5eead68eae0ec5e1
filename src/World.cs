/*
 * Spawns sea obstacles, ships and birds beside the islands of an IslandsContainer, taking them
 * from pools through PoolManager. checkSpawnObstacle is the entry point per container: it places a
 * side obstacle when the islands generator asks for one, and otherwise adds a ship and/or a bird
 * once the container's generated count reaches the stored thresholds. Update checks every half
 * second and returns the oldest obstacle and ship to their pools once they drop below the camera's
 * bottom edge. stop and start freeze and resume obstacles and this removal.
 */
using UnityEngine;
using System.Collections.Generic;

public class World : BaseWorld
{
	public IslandsGenerator islandsGenerator;

	/// <summary>
	/// Both lists are in spawn order, so index 0 is the oldest; birds are stored in ships as well.
	/// </summary>
	protected List<SeaObstacle> obstacles;
	protected List<Ship> ships;

	public RandomizedArray obstaclesPrefabs;
	public RandomizedArray shipPrefabs;
	public RandomizedArray birdsPrefabs;
	
	public float minObstacleDist = 2;
	public float maxObstacleDist = 4;

	protected float minShipDist = 3;
	protected float maxShipDist = 3.5f;

	/// <summary>
	/// Generated island count at which the next ship may appear; nextBirdLoc does the same for
	/// birds.
	/// </summary>
	protected int nextShipLoc = 0;
	protected int nextBirdLoc = 0;

	protected int baseShipDiff = 1;
	protected int maxShipDiff = 3;

	protected int baseBirdDiff = 1;
	protected int maxBirdDiff = 2;

	public RandomizedArray cloudsPrefabs;
	public bool hasClouds = true;

	public GameObject ripplePrefab;
	public GameObject rainPrefab;

	protected float lastRemoveCheck;

	public GameObject startIsland;

	public GameObject destSign;

	public string iosCompletedAchievement;
	public string androidCompletedAchievement;

	public void init (Transform topL, Transform bottomR)
	{
		base.init (topL, bottomR);
		islandsGenerator.init (this);

		ships = new List<Ship> ();
		obstacles = new List<SeaObstacle> ();

		// The first thresholds start low, at 0 to 2 for ships and 0 to 1 for birds.
		nextShipLoc = getNextRand (0, 3);
		nextBirdLoc = getNextRand (0, 2);
	}

	public void activateStartIsland()
	{
		startIsland.SetActive (true);
	}

	public string getCompletedAchievementId()
	{
		// The Android id is returned whatever the platform.
		return androidCompletedAchievement;
	}

	protected int getNextRand (int baseI, int diff)
	{
		// Random.value includes 1, so the result is usually baseI to baseI+diff-1 and only rarely
		// baseI+diff.
		return baseI + (int)(Random.value * diff);
	}

	public void clear ()
	{
		clearObstacles ();
		clearShips ();
	}

	/// <summary>
	/// Hides every glowing obstacle that lies below endPos and returns how many were hidden; they
	/// stay in the list until checkRemove despawns them.
	/// </summary>
	public int disactiveLastObstacle (Vector3 endPos)
	{
		int removed = 0;
		if (obstacles != null && obstacles.Count > 0) {
			for (int i=0; i<obstacles.Count; i++) {
				if (obstacles[i].isGlowing()) {
					if (obstacles[i].transform.position.y < endPos.y) {
						obstacles[i].hide();
						removed++;
					}
				}
			}
		}
		return removed;
	}

	protected float removeDelta = 3f;
	protected bool removingObjectsActive = true;

	public void setRemovingObject(bool active)
	{
		removingObjectsActive = active;
	}

	protected static string obstaclesPool = "Obstacles";
	protected static string shipsPool = "Ships"; 

	protected void checkRemove()
	{
		if (removingObjectsActive) {
			if (obstacles != null && obstacles.Count > 0) {
				// At most one obstacle and one ship are despawned per call, each reparented to its
				// pool's transform first.
				if (obstacles[0].transform.position.y < bottomRight.position.y - removeDelta) {
					obstacles[0].clear ();
					obstacles[0].transform.parent = PathologicalGames.PoolManager.Pools[obstaclesPool].transform;
					PathologicalGames.PoolManager.Pools[obstaclesPool].Despawn(obstacles[0].transform);
					obstacles.RemoveAt (0);
				}
			}
			
			if (ships != null && ships.Count > 0) {
				if (ships[0].transform.position.y < bottomRight.position.y - removeDelta) {
					ships[0].clear ();
					ships[0].transform.parent = PathologicalGames.PoolManager.Pools[shipsPool].transform;
					PathologicalGames.PoolManager.Pools[shipsPool].Despawn(ships[0].transform);
					ships.RemoveAt (0);
				}
			}
		}
	}

	public void stop ()
	{
		if (obstacles != null) {
			Debug.Log("Stopping obstacles");
			for (int i=0; i<obstacles.Count; i++) {
				obstacles[i].stop();
			}
		} 
		removingObjectsActive = false;
	}

	public void start ()
	{
		if (obstacles != null) {
			Debug.Log("Starting obstacles");
			for (int i=0; i<obstacles.Count; i++) {
				// Hidden obstacles stay stopped when play resumes.
				if (!obstacles[i].isHidden()) {
					obstacles[i].start();
				}
			}
		} 
		removingObjectsActive = true;
	}

	protected void clearObstacles ()
	{
		if (obstacles != null) {
			Debug.Log("Clearing obstacles");
			for (int i=0; i<obstacles.Count; i++) {
				obstacles[i].clear();
				obstacles[i].transform.parent = PathologicalGames.PoolManager.Pools[obstaclesPool].transform;
				PathologicalGames.PoolManager.Pools[obstaclesPool].Despawn(obstacles[i].transform);
			}
		} 
	}

	protected void clearShips ()
	{
		if (ships != null) {
			Debug.Log("Clearing ships");
			for (int i=0; i<ships.Count; i++) {
				ships[i].clear();
				ships[i].transform.parent = PathologicalGames.PoolManager.Pools[shipsPool].transform;
				PathologicalGames.PoolManager.Pools[shipsPool].Despawn(ships[i].transform);
			}
		} 
	}

	public SeaObstacle getLastSpawnedObstacle ()
	{
		if (obstacles != null && obstacles.Count > 0) {
			return obstacles [obstacles.Count - 1];
		}
		return null;
	}

	/// <summary>
	/// Returns true only when a side obstacle was placed; the ship and bird branch runs only when
	/// no obstacle is requested and always returns false.
	/// </summary>
	public bool checkSpawnObstacle (IslandsContainer container)
	{
		if (islandsGenerator.shouldSpawnObstacle ()) {
			Vector3 pos = Vector3.zero;
			bool left = false;
			if (container.getSideObstaclePosition(minObstacleDist, maxObstacleDist, out pos, out left)) {
				islandsGenerator.setNextSideObstacle();
				Island island = container.getLastIsland();
				SeaObstacle obstacle = getNewObstacle();
				obstacle.init(left);
				obstacle.transform.parent = transform;
				obstacle.transform.position = pos;
				obstacles.Add(obstacle);
				island.setObstacle(obstacle, left);
				return true;
			}
		} else {
			if (shouldSpawnShip (container)) {
				bool left = false;
				Vector3 pos = Vector3.zero;
				if (container.getLastObstaclePosition(minShipDist, maxShipDist, true, out pos, out left)) {
					// The next threshold is counted from the current island, e.g. 7 plus
					// getNextRand(1, 3) usually gives 8, 9 or 10.
					nextShipLoc = container.getGeneratedNumber() + getNextRand(baseShipDiff, maxShipDiff);
					Ship ship = getNewShip();
					ship.transform.parent = transform;
					ship.transform.position = pos;
					ship.init(left, topLeft, bottomRight);
					ships.Add(ship);
				}
			}

			if (shouldSpawnBird(container)) {
				Ship ship = getNewBird();
				nextBirdLoc = container.getGeneratedNumber() + getNextRand(baseBirdDiff, maxBirdDiff);
				// Birds are placed at the last island, shifted randomly up to 3 units left or
				// right, and face a random side.
				ship.transform.position = container.getLastIsland().transform.position + IslandsArray.getRandom(-3, 3) * Vector3.right;
				ship.transform.parent = transform;
				ship.init (Random.value > 0.5f, topLeft, bottomRight);
				ships.Add(ship);
			}
		} 
		return false;
	}

	void Update ()
	{
		// Throttles the removal check to once every 0.5 seconds.
		if (Time.time - lastRemoveCheck > 0.5f) {
			checkRemove();
			lastRemoveCheck = Time.time;
		}
	}

	protected bool shouldSpawnShip (IslandsContainer container)
	{
		// An empty prefab array disables ships entirely, whatever the threshold.
		if (shipPrefabs.getArrayLength() > 0 && container.getGeneratedNumber () >= nextShipLoc) {
			return true;
		}
		return false;
	}

	protected bool shouldSpawnBird (IslandsContainer container)
	{
		if (birdsPrefabs.getArrayLength() > 0 && container.getGeneratedNumber () >= nextBirdLoc) {
			return true;
		}
		return false;
	}

	protected SeaObstacle getNewObstacle ()
	{
		Transform obj = obstaclesPrefabs.getNextObject ();
		return obj.GetComponent<SeaObstacle> ();
	}

	protected Ship getNewShip ()
	{
		Transform obj = shipPrefabs.getNextObject ();
		return obj.GetComponent<Ship> ();
	}

	protected Ship getNewBird ()
	{
		Transform obj = birdsPrefabs.getNextObject ();
		return obj.GetComponent<Ship> ();
	}

	public bool shouldGenerate ()
	{
		return islandsGenerator.shouldGenerate ();
	}
}

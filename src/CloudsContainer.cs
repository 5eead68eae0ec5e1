/*
 * Keeps a column of pooled clouds filled between the level's corners. init places clouds upward
 * from just above the bottom edge, and Update adds one whenever the newest cloud is below the top
 * edge plus spawnDelta. Update also returns the oldest cloud to the "Clouds" pool once it is more
 * than removeDelta below the bottom. The list runs oldest to newest, so spawning checks only the
 * last entry and removal only the first. stop and start pause and resume both this work and every
 * cloud.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudsContainer : MonoBehaviour {

	protected Transform topLeft;
	protected Transform bottomRight;

	public float minYDiff = 2.0f;
	public float maxYDiff = 4.0f;
	public float maxSideDiff = 1.5f;

	protected float spawnDelta = 1.0f;

	protected List<Cloud> clouds;

	protected bool left;

	public Transform zPos;

    protected float minSpeed = 0.1f;
    protected float maxSpeed = 0.2f;

	protected float cloudsSpeed;

	protected bool spawning = true;

	protected RandomizedArray currentSpawner;

	protected float removeDelta = 3;

	/// <summary>
	/// Wind side and speed are chosen once here. cloudsSpeed is picked from 0.1 to 0.2.
	/// </summary>
	public void init(Transform topL, Transform bottomR, RandomizedArray currentClouds, bool leftWind, bool hasClouds)
	{
		Debug.Log("Initiating clouds : " + Time.time);
		clouds = new List<Cloud>();
		left = leftWind;
		topLeft = topL;
		bottomRight = bottomR;
		currentSpawner = currentClouds;
		bool containsClouds = hasClouds;
		cloudsSpeed = IslandsArray.getRandom(minSpeed, maxSpeed);
		float startY = bottomRight.transform.position.y + IslandsArray.getRandom(minYDiff, maxYDiff);
		// Each new cloud sits 2 to 4 units above the previous one. The loop ends when the last one
		// is above the top edge plus spawnDelta, or at once if hasClouds is false.
		while (containsClouds)
		{
			spawnNextCloud(startY, currentClouds);

			containsClouds = shouldSpawnNext();
			startY += IslandsArray.getRandom(minYDiff, maxYDiff);
		}
		lastCheck = Time.time;
	}

	protected float lastCheck;
	protected float lastRemoveCheck;

	/// <summary>
	/// A new spawner only affects clouds spawned later; existing ones stay.
	/// </summary>
	public void setSpawning(bool spawn, RandomizedArray spawner)
	{
		spawning = spawn;
		currentSpawner = spawner;
	}

	public void spawnFirstInNewWorld(float y)
	{
		spawnNextCloud(y, currentSpawner);
	}

	protected bool working = true;

	public void stop()
	{
		working = false;
		if (clouds != null)
		{
			for (int i = 0; i < clouds.Count; i++)
			{
				clouds[i].pause();
			}
		}
	}

	public void start()
	{
		working = true;
		if (clouds != null)
		{
			for (int i = 0; i < clouds.Count; i++)
			{
				clouds[i].start();
			}
		}
	}

	void Update()
	{
		if (working)
		{
			if (spawning)
			{
				// Spawn checks are throttled to every 0.1 seconds, and lastCheck resets only after
				// a spawn.
				if (Time.time - lastCheck > 0.1f)
				{
					if (shouldSpawnNext())
					{
						lastCheck = Time.time;

						float startP = topLeft.position.y;
						// Stacks the new cloud above the newest one; with none left it starts at
						// the top edge.
						if (clouds.Count > 0)
						{
							startP = clouds[clouds.Count - 1].transform.position.y + IslandsArray.getRandom(minYDiff, maxYDiff);
						}

						spawnNextCloud(startP, currentSpawner);
					}
					
				}
			}
			

			if (Time.time - lastRemoveCheck > 0.5f)
			{
				lastRemoveCheck = Time.time;
				checkRemove();
			}
		}


	}

	/// <summary>
	/// At most one cloud is removed per half-second check.
	/// </summary>
	protected void checkRemove()
	{
		if (clouds != null)
		{
			if (clouds.Count > 0)
            {
                if (clouds[0].transform.position.y < bottomRight.position.y - removeDelta)
				{

                    clouds[0].clear();
					despawn(clouds[0].transform);
					clouds.RemoveAt(0);
				}
			}
		}
	}

	/// <summary>
	/// Reparents to the pool before despawning so the cloud is no longer a child of this container.
	/// </summary>
	protected void despawn(Transform tr)
	{
		tr.parent = PathologicalGames.PoolManager.Pools["Clouds"].transform;
		PathologicalGames.PoolManager.Pools["Clouds"].Despawn(tr);
	}

	public void clear()
	{
		if (clouds != null)
		{
			for (int i = 0; i < clouds.Count; i++)
			{
                clouds[i].clear();
				despawn(clouds[i].transform);
			}
			clouds.Clear();
		}
	}

	/// <summary>
	/// Clouds hug a side: x lies within maxSideDiff of the left or right edge.
	/// </summary>
	protected void spawnNextCloud(float startP, RandomizedArray currentClouds)
	{
		Transform go = currentClouds.getNextObject();
		go.position = getRandomPos(topLeft.position.x, bottomRight.position.x, startP);
		Cloud cloud = go.GetComponent<Cloud>();
		cloud.init(left, topLeft, bottomRight);
        cloud.setModelLeft(Random.value > 0.5f);
		go.parent = this.transform;

		clouds.Add(cloud);
	}

	protected bool shouldSpawnNext()
	{
		return (clouds != null && (clouds.Count == 0 || clouds[clouds.Count - 1].transform.position.y < topLeft.position.y + spawnDelta));
	}

	protected Vector3 getRandomPos(float xmin, float xmax, float y)
	{
		float resX = 0;

		if (Random.value < 0.5f)
		{
			resX = xmin + Random.value * maxSideDiff;
		}
		else
		{
			resX = xmax - Random.value * maxSideDiff;
		}
		return new Vector3(resX, y, zPos.position.z);
	}

}

/*
 * Builds and maintains a scrolling column of island rows and the water strips between them. After
 * init, each addNextRow call asks the current IslandsGenerator for a row, places it relative to
 * the previous row, decides coins and score balloons, and spawns a water strip that continues from
 * the last one. currentIslands and currentWaters are kept oldest first, so index 0 is the lowest
 * row or strip and the last index is the newest. setStickedTo moves nextRow forward and notifies
 * the rows. checkRemove and clear hand rows and strips back to their PoolManager pools.
 */
using UnityEngine;
using System.Collections.Generic;

using PathologicalGames;


public class IslandsContainer : MonoBehaviour {

	protected List<IslandsRow> currentIslands;
	protected List<ScoreNote> scoreNotes;
	protected List<WaterScript> currentWaters;

	protected int initialIslands = 5;
	protected Island prevSticked;
	protected IslandsRow nextRow;
	protected IslandsGenerator currentGenerator;
	protected int islandsNumber;
	public Transform firstPosition;
	public Transform firstWaterPosition;
	
	protected Transform topLeft;
	protected Transform bottomRight;

	/// <summary>
	/// islandsNumber value at which the next coin row is created; it moves forward by a random gap
	/// each time it is reached.
	/// </summary>
	protected int nextCoinIndex;
	public int coinBase = 2;
	public int coinMaxDiff = 4;

	protected float waterFactor = 1f;
	/// <summary>
	/// How far below bottomRight a row's top point or a strip's end must fall before checkRemove
	/// despawns it.
	/// </summary>
	protected float removeMargin = 3f;

	protected static string rowsPoolName = "IslandsRows";
	protected static string watersPoolName = "Waters";

	/// <summary>
	/// Order matters here: the lists and the generator must exist before generateInitial, which
	/// already calls addNextRow. setScores must also have been called first, because addNextRow
	/// reads scoreNotes in checkBallon.
	/// </summary>
	public void init(IslandsGenerator gen,Transform topL,Transform bottomR) {
		topLeft = topL;
		bottomRight = bottomR;

		currentIslands = new List<IslandsRow>();
		currentWaters = new List<WaterScript>();

		setGenerator(gen);

		// The first coin row lands a random number of rows in, between coinBase and
		// coinBase+coinMaxDiff.
		nextCoinIndex = (int)IslandsArray.getRandom(coinBase,coinBase+coinMaxDiff);
		generateInitial(initialIslands);

		Debug.Log ("Islands container inited!");
	}

	protected void placeWater(Vector3 pos,float offset,float length,IslandsGenerator waterGen,IslandsRow rr) {
		Transform waterModel = PoolManager.Pools[watersPoolName].Spawn(waterGen.waterPrefab);
		WaterScript w = waterModel.GetComponent<WaterScript>();
		// Only the first strip a generator's world produces is flagged, and the flag is consumed
		// here so later strips from the same generator are not.
		bool isFirst = waterGen.isFirstFromWorld();
		if(isFirst) {
			waterGen.setFirstWaterDone();
		}
		bool isLast = rr.isLast();
		w.init(pos,waterFactor,offset,length,isFirst,isLast);
		currentWaters.Add(w);
	}

	public void setGenerator(IslandsGenerator gen) {
		currentGenerator = gen;
	}

	public int getGeneratedNumber() {
		return islandsNumber;
	}

	public Island getFirstIsland() {
		return currentIslands[0].getIsland(0);
	}

	public bool checkGenerateNext(Transform topPoint) {
		// Asks for more rows while the newest row is less than 10 units above topPoint; for
		// example, a top at y 5 and a newest row at y 12 gives 15 > 12, so it returns true.
		if(topPoint.transform.position.y + 10f > currentIslands[currentIslands.Count-1].transform.position.y) {
			return true;
		}
		return false;	
	}

	protected void generateInitial(int num){
		currentIslands = new List<IslandsRow>();
		Vector3 startPos = firstPosition.position;

		IslandsRow ir;
		ir = currentGenerator.getRowForPosition(startPos);

		// The starting row never carries a coin. Its island is explicitly marked as not sticked.
		ir.init(false);
		currentIslands.Add(ir);
		ir.getIsland(0).setSticked(false);
		ir.transform.parent = transform;
		islandsNumber++;
		currentGenerator.increaseGenerated();

		for(int i=0;i<num;i++) {
			addNextRow();
		}

		// nextRow starts as the second row, so num must be at least 1. The first island counts as
		// already sticked.
		nextRow = currentIslands[1];
		prevSticked = getFirstIsland();
		nextRow.handlePrevRowSticked();
	}

	public void addNextRow() {
		// getPosition is the average destination of the previous row's islands, so after a
		// two-island row the new row is centred between them.
		Vector3 lastPosition = currentIslands[currentIslands.Count-1].getPosition();
		IslandsRow newRow = currentGenerator.generateNewIsland(lastPosition);

		if(currentIslands[currentIslands.Count-1].getIslandsNumber() > 1) {
			newRow.transform.position = new Vector3(lastPosition.x,newRow.transform.position.y,newRow.transform.position.z);
		}

		if(newRow.getIsland(0).placedOutside) {
			newRow.placeOutside(Random.value<0.5f ? true : false,topLeft,bottomRight);
		}

		bool hasCoin = false;
		// islandsNumber has not yet been incremented here, so it is the index the new row will
		// get.
		if(islandsNumber == nextCoinIndex) {
			nextCoinIndex += (int)IslandsArray.getRandom(coinBase,coinBase+coinMaxDiff);
			hasCoin = true;
		}
		newRow.init(hasCoin);

		IslandsRow prevRow = currentIslands[currentIslands.Count-1];
		// Coins along the path are checked against where the previous row's first island ends up.
		newRow.getIsland(0).checkPathCoins(prevRow.getIsland(0).getDestPosition());

		// The water generator comes from the previous row's world, read before the new row is
		// appended.
		IslandsGenerator waterGen = currentIslands[currentIslands.Count-1].getWorld().islandsGenerator;
		currentIslands.Add(newRow);
		// The strip runs up to the midpoint between the previous island's top and the new island's
		// bottom.
		Vector3 mpos = getAverage(prevRow.getIsland(0).topPoint.position,newRow.getIsland(0).bottomPoint.position);
		newRow.transform.parent = transform;
		islandsNumber++;

		Vector3 pos1 = firstWaterPosition.position;
		float waterOffset = 0f;

		// WATER
		if(currentWaters.Count > 0) {
			pos1 = currentWaters[currentWaters.Count-1].modelEnd.position;
			float ladd = currentWaters[currentWaters.Count-1].getCurrentOffset() + currentWaters[currentWaters.Count-1].getTextureSize();
			int intPart = (int)(ladd);
			waterOffset = ladd - intPart;
		}

		// The strip length is the vertical gap from its start to that midpoint.
		float diff = mpos.y-pos1.y;
		placeWater(pos1,waterOffset,diff,waterGen,prevRow);
		// END WATER

		checkBallon(newRow);
	}

	public void setScores(List<ScoreNote> nns) {
		scoreNotes = nns;
	}



	/// <summary>
	/// Only the first note is examined, and it is removed once used, so notes are consumed in list
	/// order. islandsNumber-1 is the index of the row just added.
	/// </summary>
	protected void checkBallon(IslandsRow currentRow) {
		if(scoreNotes.Count > 0) {
			if(islandsNumber-1 == scoreNotes[0].score) {
				Debug.Log ("Spawning baloon");
				GameObject ball = (GameObject)Instantiate(GameEngine.getInstance().balloonPrefab);
				ScoreBallon sc = ball.GetComponent<ScoreBallon>();
				sc.init(scoreNotes[0].type,scoreNotes[0].score,scoreNotes[0].name);
				currentRow.getIsland(0).placeBalloon(sc);
				scoreNotes.RemoveAt(0);
			}
		}
	}

	protected Vector3 getAverage(Vector3 v1,Vector3 v2) {
		return 0.5f*(v1+v2);
	}

	public Island getLastIsland() {
		return currentIslands[currentIslands.Count-1].getIsland(0);
	}

	public Island getNextIsland() {
		return nextRow.getIsland(0);
	}

	public Island getPrevSticked() {
		return prevSticked;
	}

	public void setPrevSticked(Island island) {
		prevSticked = island;
	}


	/// <summary>
	/// The island's row must be in currentIslands with a row after it. Every row hears about the
	/// stick before the new nextRow gets its own notification.
	/// </summary>
	public void setStickedTo(Island island) {
		IslandsRow ir = island.getRow();
		int index = currentIslands.IndexOf(ir);
		nextRow = currentIslands[index+1];
		for(int i=0;i<currentIslands.Count;i++) {
			currentIslands[i].handleLineSticked();
		}
		nextRow.handlePrevRowSticked();
	}

	/// <summary>
	/// Needs at least two rows. A position is produced only when the last two rows each hold one
	/// island and the gap between the older top and the newer bottom exceeds 1 unit. Otherwise it
	/// returns false with pos zero and left false.
	/// </summary>
	public bool getSideObstaclePosition(float minDist,float maxDist,out Vector3 pos,out bool left) {
		
		float dist = IslandsArray.getRandom(minDist,maxDist);
		pos = Vector3.zero;
		left = false;

		if(currentIslands[currentIslands.Count-1].getIslandsNumber() == 1
		   && currentIslands[currentIslands.Count-2].getIslandsNumber() == 1) {
			Island firstIsland = currentIslands[currentIslands.Count-1].getIsland(0);
			Island secondIsland = currentIslands[currentIslands.Count-2].getIsland(0);

			Vector3 diff = firstIsland.bottomPoint.position - secondIsland.topPoint.position;
			if(diff.magnitude > 1) {
				Vector3 sideEnd = firstIsland.bottomPoint.position;

				float side = -1f;
				left = true;

				// The obstacle goes to the positive x side when the older island lies to the right
				// of the newer one.
				if(secondIsland.transform.position.x > firstIsland.transform.position.x) {
					side = 1f;
					left = false;
				}

				float width = firstIsland.getWidth();
				// Offset sideways by the random distance plus half the island width, so the
				// distance is measured from the island's edge, and dropped down by up to 0.1
				// units.
				Vector3 posAdd = side*Vector3.right*(dist+width/2f)+IslandsArray.getRandom(0f,0.1f)*Vector3.down;
				pos = sideEnd+posAdd;
				return true;
			}
		}

		return false;
	}

	//a place beside the last island, at a distance between minDist and maxDist, for a ship crossing towards it
	public bool getLastObstaclePosition(float minDist,float maxDist,bool randomSide,out Vector3 pos,out bool left) {
		left = randomSide && Random.value < 0.5f;
		float side = left ? 1f : -1f;
		pos = getLastIsland().transform.position+side*IslandsArray.getRandom(minDist,maxDist)*Vector3.right;
		return true;
	}


	public IslandsRow getNextRow() {
		return nextRow;
	}

	/// <summary>
	/// Removes at most one row and one strip per call, and only the oldest of each. Calling it
	/// every frame clears a backlog gradually.
	/// </summary>
	public void checkRemove() {
		if(currentIslands!=null && currentIslands.Count>0) {
			if(currentIslands[0].getIsland(0).topPoint.position.y < bottomRight.position.y-removeMargin) {
				currentIslands[0].clear();
				// Each row is re-parented under its pool before being despawned, because the rows
				// are children of this container.
				currentIslands[0].transform.parent = PoolManager.Pools[rowsPoolName].transform;
				PoolManager.Pools[rowsPoolName].Despawn(currentIslands[0].transform);
				currentIslands.RemoveAt(0);
			}
		}

		if(currentWaters!=null && currentWaters.Count>0) {
			if(currentWaters[0].modelEnd.position.y < bottomRight.position.y-removeMargin) {
				currentWaters[0].transform.parent = PoolManager.Pools[watersPoolName].transform;
				PoolManager.Pools[watersPoolName].Despawn(currentWaters[0].transform);
				currentWaters.RemoveAt(0);
			}
		}
	}

	public void clear() {
		if(currentIslands!=null) {
			for(int i=0;i<currentIslands.Count;i++) {
				currentIslands[i].clear();
				currentIslands[i].transform.parent = PoolManager.Pools[rowsPoolName].transform;
				PoolManager.Pools[rowsPoolName].Despawn(currentIslands[i].transform);
			}
			currentIslands.Clear();
		}
		if(currentWaters!=null) {
			for(int i=0;i<currentWaters.Count;i++) {
				currentWaters[i].transform.parent = PoolManager.Pools[watersPoolName].transform;
				PoolManager.Pools[watersPoolName].Despawn(currentWaters[i].transform);
			}
		}
	}
}

/*
 * Cycles through an array of island sequences to hand out rows of islands, counting how many have
 * been made against islandsToGenerate. init resets the counters and index, re-initialises every
 * sequence, and marks the next water as the first of the world. generateNewIsland moves to the
 * next sequence once the current one reports finished, and flags the row that reaches the target
 * as last.
 */
using UnityEngine;


public class IslandsGenerator : MonoBehaviour {

	public IslandsSequence[] islands;
	protected int currentArrayIndex;
	protected int generated;
	public int islandsToGenerate;

	public Transform waterPrefab;

	protected World currentWorld;
	protected bool firstFromWorld = true;


	public void init(World world) {
		generated = 0;
		currentArrayIndex = 0;

		currentWorld = world;
		Debug.Log ("Worlds set!");

		initSequences();
		firstFromWorld = true;
	}

	public bool isFirstFromWorld() {
		return firstFromWorld;
	}

	public void setFirstWaterDone() {
		firstFromWorld = false;
	}

	protected void initSequences() {
		for(int i=0;i<islands.Length;i++) {
			islands[i].init();
		}
	}

	public void increaseGenerated() {
		generated++;
		islands[currentArrayIndex].increaseGeneratedIslands();
	}

	public bool shouldGenerate() {
		return generated<islandsToGenerate;
	}

	public IslandsRow getRowForPosition(Vector3 pos) {
		// Unlike generateNewIsland, this neither switches sequence nor counts toward the limit.
		IslandsRow ir = islands[currentArrayIndex].getNextRowForPosition(pos);
		ir.setWorld(currentWorld);
		return ir;
	}

	public bool shouldSpawnObstacle() {
		return islands[currentArrayIndex].shouldSpawnObstacle();
	}

	public void setNextSideObstacle() {
		islands[currentArrayIndex].setNextSideObstacle();
	}

	public IslandsRow generateNewIsland(Vector3 pos) {
		if(islands[currentArrayIndex].hasFinished()) {
			Debug.Log ("switching "+Time.time);
			currentArrayIndex++;
			// Past the final sequence the index wraps to 0 and every sequence is re-initialised,
			// as in init.
			if(currentArrayIndex == islands.Length) {
				currentArrayIndex = 0;
				initSequences();
			}
		}

		IslandsRow ir = islands[currentArrayIndex].getNextRow(pos);
		ir.setWorld(currentWorld);
		
		generated++;
		// Equality marks only the row that reaches the target; with islandsToGenerate 3, the third
		// row is last.
		if(generated == islandsToGenerate) {
			ir.setLast(true);
		}
		return ir;
	}
}

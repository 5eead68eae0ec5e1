/*
 * Plays a set of IslandsArray objects in order, either shuffled or as given, handing out rows from
 * the current array. It moves to the next array, cycling round, when the current one stops
 * generating. init must run first. hasFinished compares its own count of rows against a randomly
 * chosen target.
 */
using UnityEngine;
using System.Collections.Generic;


public class IslandsSequence : MonoBehaviour {

	public IslandsArray[] arrays;
	protected List<IslandsArray> randomized;
	protected int generatedIslands;
	protected int toGenerate;
	public int minGenerated = 3;
	public int maxGenerated = 5;
	public bool hasRandomArrays = true;

	protected int currentArrayIndex;

	public void init() {
		randomized = new List<IslandsArray>();
		if(hasRandomArrays) {
			List<IslandsArray> rem = new List<IslandsArray>();
			rem.AddRange(arrays);
			while(rem.Count > 0) {
				// Draws without replacement. Mathf.Min guards the case Random.value == 1, which
				// would otherwise index one past the end.
				int index = Mathf.Min((int)(Random.value*rem.Count), rem.Count - 1);
				randomized.Add(rem[index]);
				rem.RemoveAt(index);
			}
		} else {
			randomized.AddRange(arrays);
		}

		// With 3 and 5 this gives 3 or 4, and 5 only when Random.value is exactly 1.
		toGenerate = minGenerated+(int)(Random.value*(maxGenerated-minGenerated));
		Debug.Log ("To generate: "+toGenerate+" "+name);

		currentArrayIndex = 0;
		generatedIslands = 0;

		randomized[currentArrayIndex].init();
	}

	public bool shouldSpawnObstacle() {
		return randomized[currentArrayIndex].shouldSpawnObstacle();
	}

	public void setNextSideObstacle() {
		randomized[currentArrayIndex].setNextSideObstacle();
	}

	public IslandsRow getNextRow(Vector3 prevIslandPosition) {
		// When the current array is done, the next one in the cycle is initialised before the row
		// is taken. The modulo wraps back to the first array.
		if(!randomized[currentArrayIndex].shouldGenerate()) {
			currentArrayIndex++;
			currentArrayIndex%=randomized.Count;
			randomized[currentArrayIndex].init();
		}

		generatedIslands++;

		return randomized[currentArrayIndex].getNextRow(prevIslandPosition);
	}

	public void increaseGeneratedIslands() {
		// Counts the row both here and in the current array.
		generatedIslands++;
		randomized[currentArrayIndex].increaseGenerated();
	}

	public IslandsRow getNextRowForPosition(Vector3 pos) {
		return randomized[currentArrayIndex].getNextRowForPosition(pos);
	}

	public bool hasFinished() {
		return generatedIslands>=toGenerate;
	}
}

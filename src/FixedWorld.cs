/*
 * Tracks progress along a fixed, ordered list of islands. init binds and initializes every island,
 * then marks the first as current through handleSticked, which sets prevIsland to that island and
 * nextIsland one past it. Position getters fall back to the last island once the end is passed,
 * while getNextIsland returns null instead.
 */
using UnityEngine;
using System.Collections.Generic;

//special world for special gameplay
public class FixedWorld : BaseWorld {

	//islands for switching
	public List<Island> islands;
	protected int nextIsland;
	protected int prevIsland;
	protected List<IslandsRow> rows;

	public FixedWorld() {
		
	}

	public override void init (Transform topL, Transform bottomR) {
		base.init (topL, bottomR);
		nextIsland = 0;
		//init for all the islands - load necessary references and sets
		for (int i = 0; i < islands.Count; i++) {
			islands [i].setWorld (this);
			islands [i].init (null, true);
		}
		prevIsland = nextIsland;
		islands [nextIsland].setSticked (false);
		handleSticked (islands [nextIsland]);
	}

	/// <summary>
	/// For example, the island at index 2 gives prevIsland 2 and nextIsland 3, while an island not
	/// in the list gives prevIsland -1 and nextIsland 0.
	/// </summary>
	public void handleSticked(Island isl) {
		nextIsland = islands.IndexOf (isl);
		prevIsland = nextIsland;
		nextIsland++;
	}

	public Island getIsland(int index) {
		return islands [index];
	}

	public Vector3 getNextIslandPos() {
		if (nextIsland < islands.Count) {
			return islands [nextIsland].transform.position;
		} else {
			return islands [islands.Count - 1].transform.position;
		}
		
	}

	public Vector3 getPrevIslandPos() {
		return islands [prevIsland].transform.position;
	}

	public void clear() {
		for (int i = 0; i < islands.Count; i++) {
			islands [i].clear ();
		}
	}

	public bool hasMoreIslands() {
		return nextIsland < islands.Count;
	}

	public Island getNextIsland() {
		if (nextIsland < islands.Count) {
			return islands [nextIsland];
		} else {
			return null;
		}
		
	}

	public Vector3 getFirstLinePosition() {
		return islands [0].getDestPosition ();
	}
}

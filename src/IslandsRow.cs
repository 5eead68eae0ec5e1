/*
 * Groups the islands of one horizontal row and forwards stick, balloon and placement events to
 * each of them. Islands are attached with addIsland, which also parents them, before init assigns
 * the row and an optional coin. getPosition gives the row's average destination, and clear returns
 * every island to the "Islands" pool.
 */
using UnityEngine;
using System.Collections.Generic;

using PathologicalGames;


public class IslandsRow : MonoBehaviour {

	protected List<Island> islands;
	protected World currentWorld;
	protected bool last = false;

	protected static string islandsPool = "Islands";

	public void setWorld(World world) {
		currentWorld = world;
	}

	public bool isLast() {
		return last;
	}

	public void setLast(bool l) {
		last = l;
	}

	public Island getIsland(int index) {
		return islands[index];
	}

	public void checkBalloonRelease() {
		for(int i=0;i<islands.Count;i++) {
			islands[i].checkBalloonRelease();
		}
	}

	public void handleLineSticked() {
		for(int i=0;i<islands.Count;i++) {
			islands[i].handleLineSticked();
		}
	}

	public void handlePrevRowSticked() {
		for(int i=0;i<islands.Count;i++) {
			islands[i].handlePrevRowSticked();
		}
	}

	/// <summary>
	/// A single island goes to topLeft or bottomRight depending on left. With two or more islands,
	/// only the first two are placed: the one with the smaller x goes to topLeft, and the other to
	/// bottomRight.
	/// </summary>
	public void placeOutside(bool left,Transform topLeft,Transform bottomRight) {
		if(getIslandsNumber() == 1) {
			getIsland(0).placeOutside(left,left ? topLeft : bottomRight);
		} else {
			Island first = getIsland(0).transform.position.x < getIsland(1).transform.position.x ? getIsland(0) : getIsland(1);
			Island second = (first==getIsland(0) ? getIsland(1) : getIsland(0));
			first.placeOutside(true,topLeft);
			second.placeOutside(true,bottomRight);
		}
	}

	public Vector3 getPosition() {
		// Summed destinations are divided only when there is more than one island. A single
		// island's destination is returned as is.
		Vector3 pos = islands[0].getDestPosition();
		for(int i=1;i<islands.Count;i++) {
			pos+=islands[i].getDestPosition();
		}
		if(islands.Count>1)
			pos /= islands.Count;
		return pos;
	}

	public int getIslandsNumber() {
		return islands.Count;
	}

	public void clear() { 
		// Resets the last flag so a pooled row starts as not last when reused.
		last = false;
		if(islands!=null) {
			for(int i=0;i<islands.Count;i++) {
				islands[i].clear();
				islands[i].transform.parent = PoolManager.Pools[islandsPool].transform;
				PoolManager.Pools[islandsPool].Despawn(islands[i].transform);
			}
			islands.Clear();
		}
	}

	public World getWorld() {
		return currentWorld;
	}

	public void init(bool hasCoin) {
		// coinIndex -1 matches no island. In a multi-island coin row it is shifted by the integer
		// part of Random.value*2, so island 1 is picked about half the time.
		int coinIndex = hasCoin ? 0 : -1;
		if(islands.Count>1 && hasCoin) {
			coinIndex += (int)(Random.value*2f);
		}

		for(int i=0;i<islands.Count;i++) {
			islands[i].init(this,i==coinIndex);
		}
	}
	public void addIsland(Island island) {
		// The list is created lazily on the first addIsland. getIsland, init and getIslandsNumber
		// assume at least one island has been added.
		if(islands == null) {
			islands = new List<Island>();
		}
		islands.Add(island);

		island.transform.parent = transform;
	}
}

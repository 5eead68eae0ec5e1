/*
 * Places and hides island decorations across a set of placement areas. init moves each area in z
 * according to its height above the island, then seeds a random number of initial decorations into
 * shuffled areas. Each placeDecors call spawns into empty areas inside the given vertical span and
 * hides decorations whose area check now fails. The spawned counter is shared by both methods and
 * caps new spawns at maxDecorations.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Здесь будет вызываться проверка и спавн необходимого элемента
 */
public class DecorationPlacement : MonoBehaviour {
	public Decoration[] decorsPrefabs;
	public Decoration[] initialDecorsPrefabs;

	public PlacementArea[] areas;
	public int maxDecorations = 1;
	private int spawned = 0;

	private float factor = 0.01f;
	private float zdiff = -0.03f;

	public int initialDecorsBase = 1;
	public int initialDecorsDiff = 3;

	protected Island currentIsland;

	public DecorationType decorationsType = DecorationType.ADDITION;

	public void init(Vector3 islandPos,Island cisl) {
		currentIsland = cisl;

		spawned = 0;

		for(int i = 0; i < areas.Length;i++) {
			float dify = areas[i].transform.position.y - islandPos.y; 

			// Higher areas get a larger z. Example: island z 0 and an area 100 above it gives 0 -
			// 0.03 + 0.01*100 = 0.97.
			float newz = islandPos.z + zdiff + factor*dify;

			areas[i].transform.position = new Vector3(areas[i].transform.position.x,areas[i].transform.position.y,newz);
		}

		if(initialDecorsPrefabs.Length > 0) {
			// Random.value lies in 0..1 inclusive, so with the defaults the count is 1..4. The
			// loop below also stops at the number of areas.
			int initialCount = initialDecorsBase + (int) (Random.value*initialDecorsDiff);
			
			List<PlacementArea> rand = getRandomized(areas);
			
			for(int i = 0; i < initialCount && i < rand.Count;i++) {
				Decoration decorationToPlace = getRandomDecoration(initialDecorsPrefabs);
				rand[i].spawnDefaultDecoration(decorationToPlace);
				spawned++;
			}
		}
	}

	/// <summary>
	/// Returns false at the first decoration in any area that the candidate is not far from. It
	/// returns true when no area holds decorations.
	/// </summary>
	public bool checkFar(PlacementArea area,Decoration decorationToPlace) {
		for(int i = 0; i < areas.Length;i++) {
			List<Decoration> decs = areas[i].getDecorations();

			if(decs != null) {
				for(int j = 0; j < decs.Count;j++) {
					if(!area.isFarFrom(decorationToPlace,decs[j])) {
						return false;
					}
				}
			}
		}

		return true;
	}

	/*
	 * fromPoint - позиция от которой отсчитываю кол-во дорог
	 * destPoint - точка до которой нужно посчитать кол-во дорох
	 * для каждой области проверяю, было ли украшательство поставлено
	 * 		если да - то проверяю можно ли его до сих пор оставить, если нельзя - то убираю
	 * 		если нет декорации, то проверяю можно ли поставить, и ставлю
	 * streetMargin - отступ от дороги
	 */
	public void placeDecors(Vector3 fromPoint,Vector3 destPoint,float streetMargin) {
		int maxSpawned = maxDecorations;
		List<Decoration> needAreaClear = new List<Decoration>();
		List<PlacementArea> rand = getRandomized(areas);

		for(int i = 0; i < areas.Length;i++) {
			if(areas[i].isInsideY(fromPoint,destPoint)) {
				Decoration decorationToPlace = getRandomDecoration(decorsPrefabs);

				Vector3 spos;
				if(decorationToPlace != null && !areas[i].hasDecoration()) {
					// All three checks must pass: under the cap, the island-wide distance check,
					// and the area check that also yields the spawn position.
					if(spawned < maxSpawned && currentIsland.checkAreaFar(areas[i],decorationToPlace,this) && areas[i].canPlaceDecoration(fromPoint,destPoint,streetMargin,decorationToPlace,out spos)) {
						areas[i].spawnDecoration(decorationToPlace,spos);
						spawned++;	
					}
				} else if(areas[i].hasDecoration()) {
					decorationToPlace = areas[i].getFirstDecoration();

					if(!areas[i].canPlaceDecoration(fromPoint,destPoint,streetMargin,decorationToPlace,out spos)) {
						areas[i].hideDecorations();
					}
				}
			} else if(areas[i].hasDecoration()) {
				Decoration dec = areas[i].getFirstDecoration();
				Vector3 npos;

				if(dec != null && !areas[i].canPlaceDecoration(fromPoint,destPoint,streetMargin,dec,out npos)) {
					areas[i].hideDecorations();
				}
			}
		}		
	}

	protected List<PlacementArea> getRandomized(PlacementArea[] arrs) {
		List<PlacementArea> ret = new List<PlacementArea>();

		List<PlacementArea> initialArr = new List<PlacementArea>();
		initialArr.AddRange(arrs);

		while(initialArr.Count > 0) {
			// The clamp handles Random.value returning 1. With 4 items, index 4 becomes 3.
			// Removing each pick yields a shuffle, and Contains drops repeated areas.
			int ind = Mathf.Min((int)(Random.value*initialArr.Count), initialArr.Count - 1);
			if(!ret.Contains(initialArr[ind])) {
				ret.Add(initialArr[ind]);
			}
			initialArr.RemoveAt(ind);
		}

		return ret;
	}

	protected Decoration getRandomDecoration(Decoration[] arr) {
		if(arr.Length > 0) {
			// The same clamp applies here. An empty array returns null, which placeDecors skips.
			int ind = Mathf.Min((int) (Random.value*arr.Length), arr.Length - 1);
			return arr[ind];
		}
		return null;
	}	

	/// <summary>
	/// Only the areas are cleared here. The spawned counter is reset by init.
	/// </summary>
	public void clear() {
		for(int i = 0; i < areas.Length;i++) {
			areas[i].clear();
		}
	}
}

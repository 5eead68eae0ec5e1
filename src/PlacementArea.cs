/*
 * Abstract base for an area that owns decorations. It spawns pooled copies from the "Decors" pool,
 * parents them to itself and flips half of them at random. Decorations are removed either with a
 * hide animation and a delayed despawn, or at once through clear. Subclasses decide where a
 * decoration fits and what spacing it needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/*
 * Класс, который отвечает за то, где можно ставить декорации и какие и как он их может ставить
 * изначально предполагается, что будет по одной декорации на площадку
 * у разныхх площадей расстояние от дороги может отличаться
 */
public abstract class PlacementArea : MonoBehaviour {
	protected List<Decoration> decs;

	protected static string decorationsPool = "Decors";

	public bool isInsideY(Vector3 fromv,Vector3 to) {
		// True when the area's y lies in the half-open range (fromv.y, to.y].
		return transform.position.y <= to.y && fromv.y < transform.position.y;
	}
	
	public List<Decoration> getDecorations() {
		return decs;
	}

	public bool hasDecoration() {
		return decs != null && decs.Count > 0;
	}

	public Decoration getFirstDecoration() {
		// Throws when decs is null or empty, so check hasDecoration first.
		return decs[0];
	}

	public void spawnDecoration(Decoration dec, Vector3 pos,bool show = true) {
		if(decs == null) {
			// The list is created lazily on the first spawn.
			decs = new List<Decoration>();
		}

		Transform ntr = PathologicalGames.PoolManager.Pools[decorationsPool].Spawn(dec.transform);

		ntr.transform.position = pos;
		ntr.rotation = dec.transform.rotation;

		Decoration ndec = ntr.GetComponent<Decoration>();

		if(show) {
			ndec.show();		
		}
	

		decs.Add(ndec);
		ndec.transform.parent = transform;

		// Each spawned copy has an even chance of being mirrored.
		if(UnityEngine.Random.value < 0.5f) {
			ndec.flip();
		}
	}

	public void hideDecorations() {
		if(decs != null) {
			for(int i = 0; i < decs.Count;i++) {
				decs[i].hide();
				// The 0.5 second delay lets the hide animation play before the object returns to
				// the pool.
				StartCoroutine(scheduledHideDec(decs[i],.5f));
			}
		}
	}

	IEnumerator scheduledHideDec(Decoration dec,float tt) {
		yield return new WaitForSeconds(tt);

		// Skips decorations that clear has already despawned and removed in the meantime.
		if(decs.Contains(dec)) {
			dec.transform.parent = PoolManager.Pools[decorationsPool].transform;
			PoolManager.Pools[decorationsPool].Despawn(dec.transform);
			
			decs.Remove(dec);
		}


	}

	/*
	 * Декорации не в скрытом состоянии, они просто возвращаются в пул
	 */
	public void clear() {
		if(decs != null) {
			for(int i = 0; i < decs.Count;i++) {
				decs[i].transform.parent = PoolManager.Pools[decorationsPool].transform;
				PoolManager.Pools[decorationsPool].Despawn(decs[i].transform);
			}
			// The list is emptied only after the loop, because the loop walks it by index.
			decs.Clear();
		}
	}	

	public void spawnDefaultDecoration(Decoration dec) {
		// Placed at the area's own position and left unshown.
		spawnDecoration(dec,transform.position,false);
	}

	public abstract bool canPlaceDecoration(Vector3 fromv,Vector3 to,float wlen,Decoration decorPref,out Vector3 pos);
	public abstract bool isFarFrom(Decoration decorPref,Decoration otherD);

}

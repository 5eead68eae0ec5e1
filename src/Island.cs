/*
 * Base behaviour for a pooled island: it links itself to its row and world, spawns coins from the
 * Coins pool, fills its decoration slots and reacts to being stuck. init must run before most
 * other calls, because it gathers the child colliders (left disabled until activateColliders) and
 * creates the coin list. An island can be parked off to one side of a reference transform and
 * follow it each frame through handleOutside, then slide to its recorded place once
 * handlePrevRowSticked fires. clear returns coins to the pool, destroys the ripple and balloon and
 * resets the flags so the object can be spawned again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// Pool island
/// Core class for any island on a scene
/// </summary>
public class Island : MonoBehaviour {
	protected bool sticked;
	protected Collider[] colliders;
	public DecorationPlacement[] decorations;
	protected string coinsPool = "Coins";
	public bool hasDefaultDecorations = true;
	public float pathCoinsProbability;
	protected List<Coin> pathCoins;

	protected IslandsRow row;

	public Transform topPoint;
	public Transform bottomPoint;

	protected Vector3 deltaZ = new Vector3(0, 0, 0.15f);
	protected Vector3 balloonDelta = new Vector3(0, 0, -0.1f);

	public PackedSprite model;

	public UIPanel stickedPanel;

	protected GameObject currentRipple;

	protected SeaObstacle obstacle;
	protected bool leftObstacle;

	protected ScoreBallon currentBalloon;

	protected bool cleared;
	public bool placedOutside = false;
	protected bool placedOnLeft = false;
	protected bool stayingOutside = false;

	protected bool goingOnPlace = false;
	protected float goTime = 0;
	protected Vector3 destPosition;
	protected Vector3 startPosition;
	protected Transform outsideReferenceTransform;

	public bool canHaveCoin = true;
	public float onPlaceSpeed = 3;
	protected float minCoinsDel = 0.8f;
	protected float maxCoinsDel = 1.2f;
	/// <summary>
	/// Layer used by setNormalLayer for the model, and by HidingIsland for its sprites once stuck.
	/// </summary>
	protected int islandLayer = 9;
	protected BaseWorld baseWorld;

	public virtual void init(IslandsRow rw, bool hasCoin){
		colliders = GetComponentsInChildren<Collider>();
		pathCoins = new List<Coin>();
		row = rw;

		// row may be null; in that case baseWorld and the decorations are left for setWorld to
		// fill in.
		if (row != null){
			baseWorld = row.getWorld();
		}

		cleared = false;
		// Colliders stay off until activateColliders is called.
		for (int i = 0; i < colliders.Length; i++){
			colliders[i].enabled = false;
		}	

		if (hasCoin && canHaveCoin){
			spawnCoins(transform.position);
		}

		if (row != null){
			World w = row.getWorld();
			// The default layout fills three slots: index 0 gets buildings, index 1 gets additions
			// and initials, and index 2 gets worldFishermans.
			if (hasDefaultDecorations){
				decorations[0].decorsPrefabs = w.worldBuildings;
				decorations[1].decorsPrefabs = w.worldAdditions;
				decorations[1].initialDecorsPrefabs = w.worldInitials;
				decorations[2].decorsPrefabs = w.worldFishermans;
			}
			for (int i = 0; i < decorations.Length; i++){
				decorations[i].init(transform.position, this);
			}
		}
	}

	public void setModelLayer(int layer){
		GameEngine.SetLayerRecursively(model.gameObject, layer);
	}

	public void setNormalLayer(){
		GameEngine.SetLayerRecursively(model.gameObject, islandLayer);
	}

	public BaseWorld getBaseWorld(){
		return baseWorld;
	}

	public void setWorld(BaseWorld wr){
		baseWorld = wr;
		// Fills the default slots only when at least three exist, then re-initialises every slot
		// at the island's position.
		if (hasDefaultDecorations && decorations.Length >= 3){
			decorations[0].decorsPrefabs  = wr.worldBuildings;
			decorations[1].decorsPrefabs = wr.worldAdditions;
			decorations[1].initialDecorsPrefabs = wr.worldInitials;
			decorations[2].decorsPrefabs = wr.worldFishermans;
		}
		for (int i = 0; i < decorations.Length; i++){
			decorations[i].init(transform.position, this);
		}
	}

	protected Coin spawnCoin(Vector3 pos, Transform prefab){
		// Each coin is parented to the island so it moves with it, and is kept in pathCoins so it
		// can be despawned later.
		Transform coint = PoolManager.Pools[coinsPool].Spawn(prefab);
		coint.transform.rotation = prefab.rotation;
		coint.localScale = new Vector3(1, 1, 1);
		coint.transform.parent = transform;
		coint.transform.position = pos;
		Coin c = coint.GetComponent<Coin>();
		c.init(this);
		pathCoins.Add(c);
		return c;
	}

	protected virtual void spawnCoins(Vector3 pos){
		spawnCoin(pos, GameEngine.getInstance().coinPrefab);
	}

	/// <summary>
	/// With probability pathCoinsProbability, lays a trail of coins from this island back toward
	/// startPosition. For example, a distance of 3 with a random spacing of 1.0 gives 3 coins
	/// exactly 1 apart, while a distance of 1.5 gives 1 coin, so no trail is laid.
	/// </summary>
	public void checkPathCoins(Vector3 startPosition){
		if (Random.value > pathCoinsProbability){
			return;
		}

		Vector3 pos = transform.position;
		Vector3 deltaDir = (startPosition - transform.position);
		float r = deltaDir.magnitude;
		float delta = IslandsArray.getRandom(minCoinsDel, maxCoinsDel);
		Transform cPrefab = GameEngine.getInstance().coinPrefab;
		int coinsNumber = (int)(r / delta);
		if (coinsNumber < 2){
			return;
		}
		float realDelta = r / coinsNumber;
		deltaDir.Normalize();
		deltaDir *= realDelta;

		// When coins already exist, the trail carries on one step past the last coin instead of
		// starting at the island centre.
		if (pathCoins.Count > 0){
			pos = pathCoins[pathCoins.Count - 1].transform.position + deltaDir;
		}

		for (int i = 0 ; i < coinsNumber; i++){
			// Coins are placed only while more than 0.1 above startPosition in y.
			if (pos.y - startPosition.y > 0.1f){
				spawnCoin(pos, cPrefab);
				pos += deltaDir;
			}
		}
	}

	/// <summary>
	/// Records the current position as the place to return to; from then on handleOutside moves the
	/// island each frame.
	/// </summary>
	public void placeOutside(bool left, Transform refTr){
		Debug.Log("Placed " + gameObject.name);
		if (refTr != null) {
			Debug.Log("Ref: " + refTr.gameObject.name);
		}
		stayingOutside = true;
		placedOnLeft = left;
		destPosition = transform.position;
		outsideReferenceTransform = refTr;
	}

	/// <summary>
	/// While the island is parked or travelling, callers get its final place rather than its
	/// current position.
	/// </summary>
	public Vector3 getDestPosition(){
		if (stayingOutside || goingOnPlace){
			return destPosition;
		} else {
			return transform.position;
		}
	}

	public virtual void handleLineSticked(){}

	/// <summary>
	/// Starts the slide from wherever handleOutside last left the island back to destPosition.
	/// </summary>
	public virtual void handlePrevRowSticked(){
		if (stayingOutside){
			stayingOutside = false;
			goingOnPlace = true;
			goTime = 0;
			startPosition = transform.position;
		}
	}

	public void setObstacle(SeaObstacle obs, bool lf){
		obstacle = obs;
		leftObstacle = lf;
	}

	public virtual bool canBeSticked(){
		return true;
	}

	protected void createRipple(Vector3 basePos){
		if (row != null){
			GameObject rPr = row.getWorld().ripplePrefab;
			if (rPr != null){
				currentRipple = (GameObject) Instantiate(rPr, basePos + deltaZ, Quaternion.identity);
				// The ripple is scaled to the larger of half the width and half the height; for
				// example, width 4 and height 3 give a scale of 2.
				float rScale = Mathf.Max(getWidth()/2, model.height/2);
				currentRipple.transform.localScale = new Vector3(rScale, rScale, rScale);
				currentRipple.transform.parent = transform;
				// The ripple is destroyed after three seconds unless clear has already destroyed
				// it.
				StartCoroutine(clearRipple(3f));
			}
		}
	}

	private IEnumerator clearRipple(float time){
		yield return new WaitForSeconds(time);
		if (currentRipple != null){
			Destroy(currentRipple);
			currentRipple = null;
		}
	}


	/// <summary>
	/// Returns false as soon as any other slot reports the area as too close; the calling slot
	/// itself is skipped.
	/// </summary>
	public bool checkAreaFar(PlacementArea area, Decoration decorationToPlace, DecorationPlacement placement){
		for (int i = 0; i < decorations.Length; i++){
			if (decorations[i] != placement){
				if (!decorations[i].checkFar(area, decorationToPlace)){
					return false;
				}
			}
		}
		return true;
	}

	public float getWidth(){
		return model.width;
	}

	public IslandsRow getRow(){
		return row;
	}

	public void setColonized(Vector3 startPos, Vector3 destPos, float streetWidth){
		for (int i =0 ; i < decorations.Length; i++){
			decorations[i].placeDecors(startPos, destPos, streetWidth);
		}
	}

	public virtual bool isSpecialIsland(){
		return false;
	}

	public void activateColliders(){
		for (int i = 0; i < colliders.Length; i++){
			colliders[i].enabled = true;
		}
	}

	protected float getRandom(float minR, float maxR){
		return minR + Random.value * (maxR - minR);
	}

	/// <summary>
	/// The panel and ripple appear only when hasRiple is true, but the row's balloon check runs
	/// either way.
	/// </summary>
	public virtual void setSticked(bool hasRiple = true){
		sticked = true;
		if (hasRiple){
			stickedPanel.BringIn();
			createRipple(model.transform.position);
		}

		if (row != null){
			row.checkBalloonRelease();
		}
	}

	public void checkBalloonRelease(){
		if (currentBalloon != null){
			currentBalloon.release();
			currentBalloon = null;
		}
	}

	public virtual void placeBalloon(ScoreBallon bal){
		currentBalloon = bal;
		// balloonDelta shifts the balloon by -0.1 on z from topPoint.
		currentBalloon.transform.position = topPoint.transform.position + balloonDelta; 
		currentBalloon.transform.parent = transform;
	}

	public bool hasObstacle(out bool left){
		left = leftObstacle;
		return obstacle != null;
	}

	public SeaObstacle getObstacle(){
		return obstacle;
	}

	public virtual void clear(){
		sticked = false;
		cleared = true;
		stayingOutside = false;
		goingOnPlace = false;
		outsideReferenceTransform = null;
		if (currentRipple != null){
			Destroy(currentRipple);
			currentRipple = null;
		}
		for (int i =0 ; i < decorations.Length; i++){
			decorations[i].clear();
		}

		handleRemoveCoins();

		obstacle = null;
		if (currentBalloon != null){
			Destroy(currentBalloon.gameObject);
			currentBalloon = null;
		}
	}

	void Update(){
		handleOutside();
	}

	protected void handleOutside(){
		if (stayingOutside){
			if (placedOnLeft){
				// Each frame the island is kept one island width to the left or right of the
				// reference, keeping its own y and z.
				transform.position = new Vector3(outsideReferenceTransform.position.x - getWidth(), transform.position.y, transform.position.z);
			} else {
				transform.position = new Vector3(outsideReferenceTransform.position.x + getWidth(), transform.position.y, transform.position.z);
			}
		} else {
			// goTime runs from 0 to 1 at onPlaceSpeed per second, so a speed of 3 brings the
			// island in place in about a third of a second.
			if (goingOnPlace && goTime < 1){
				goTime += Time.deltaTime * onPlaceSpeed;
				transform.position = Vector3.Lerp(startPosition, destPosition, goTime);
				if (goTime >= 1){
					goingOnPlace = false;
				}
			}
		}
	}

	public void handleRemoveCoin(Coin c){
		// Only coins owned by this island are despawned; any other coin is ignored.
		if (pathCoins != null && pathCoins.Contains(c)){
			pathCoins.Remove(c);
			c.clear();
			c.transform.parent = PoolManager.Pools[coinsPool].transform;
			PoolManager.Pools[coinsPool].Despawn(c.transform);
		}
	}

	protected void handleRemoveCoins(){
		if (pathCoins != null){
			// Removes coins from the front until the list is empty, returning each to the Coins
			// pool under the pool's transform.
			while (pathCoins.Count > 0){
				pathCoins[0].clear();
				pathCoins[0].transform.parent = PoolManager.Pools[coinsPool].transform;
				PoolManager.Pools[coinsPool].Despawn(pathCoins[0].transform);
				pathCoins.RemoveAt(0);
			}
		}
	}

	public bool isSticked(){
		return sticked;
	}
}

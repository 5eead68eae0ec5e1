/*
 * Drives a scrolling water strip: init sizes it to a length, sets a random scroll speed and
 * starting offset, and toggles the border pieces, while Update shifts the texture offset each
 * frame. Anything entering its trigger or colliding with it spawns a short-lived splash, and
 * objects on the road piece layer are returned to their pool.
 */
using UnityEngine;

public class WaterScript : MonoBehaviour
{
	protected float animateTime;
	protected float xFact;
	public float shiftSpeed = 0.05f;
	protected float maxShiftSpeed;
	public GameObject splashPrefab;
	public Renderer movingRenderer;
	public Transform modelEnd;
	protected float size;
	public GameObject borderObject;
	public GameObject topBorderObject;
	protected bool sizeGot = false;
	protected float materialY;
	protected int roadPieceLayer = 10;

	public void init (Vector3 pos, float fact, float offset, float length, bool isBorder = false, bool isTopBorder = false)
	{
		// Caches the base texture Y scale and the inspector speed on the first call only, so later
		// init calls on the same object scale from the base values rather than from the previous
		// run's.
		if (!sizeGot) {
			materialY = movingRenderer.material.mainTextureScale.y;
			maxShiftSpeed = shiftSpeed;
			sizeGot = true;
		}
		transform.position = pos;
		transform.localScale = new Vector3 (transform.localScale.x, length, transform.localScale.z);
		animateTime = offset;
		size = length;
		
		if (maxShiftSpeed != 0) {
			// Picks a speed in the range plus or minus the original speed; a zero original leaves
			// the strip still.
			shiftSpeed = IslandsArray.getRandom(-maxShiftSpeed, maxShiftSpeed);
		}

		// Texture Y scale grows with length so the tiles keep their size, e.g. a base of 0.5 and
		// length 4 gives 2.
		movingRenderer.material.mainTextureScale = new Vector2(movingRenderer.material.mainTextureScale.x, length * materialY);
		movingRenderer.material.SetTextureOffset ("_MainTex", new Vector2 (animateTime, 0));
		if (isBorder && borderObject != null) {
			borderObject.SetActive (true);
		} else if (borderObject != null && borderObject.activeInHierarchy) {
			borderObject.SetActive(false);
		}
		if (isTopBorder && topBorderObject != null) {
			topBorderObject.SetActive (true);
		} else if (topBorderObject != null && topBorderObject.activeInHierarchy) {
			topBorderObject.SetActive(false);
		}
	}

	public float getTextureSize()
	{
		return size;
	}

	void OnTriggerEnter (Collider collid)
	{
		// Every trigger entry makes a splash; only layer 10 objects are also despawned into the
		// RoadPieces pool.
		createSplash (collid.transform.position);
		if (collid.gameObject.layer == roadPieceLayer) {
			PathologicalGames.PoolManager.Pools["RoadPieces"].Despawn(collid.transform);
		}
	}

	void OnCollisionEnter (Collision collid)
	{
		createSplash (collid.transform.position);
	}

	protected void createSplash (Vector3 pos)
	{
		if (splashPrefab != null) {
			GameObject splash = Instantiate(splashPrefab);
			splash.transform.position = pos;
			// Each splash is destroyed half a second after it appears.
			Destroy(splash, 0.5f);
			GameEngine.getInstance().playSplash();
		}
	}

	protected void animate ()
	{
		animateTime += Time.deltaTime * shiftSpeed;
		// Only the upper bound is wrapped, so a negative shiftSpeed lets the offset keep falling
		// below zero.
		if (animateTime > 1) {
			animateTime -= 1;
		}
		movingRenderer.material.SetTextureOffset ("_MainTex", new Vector2 (animateTime, 0));
	}

	public float getCurrentOffset()
	{
		return animateTime;
	}

	// Use this for initialization
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
		animate ();
	}
}

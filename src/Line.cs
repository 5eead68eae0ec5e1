/*
 * Controls one road segment: its state colouring and layer, its rotation around the previous
 * segment's pivot points while touched, its length scaling, and its breakup into pooled physics
 * pieces when lost. Collisions with obstacles are reported to the Environment and to any
 * SeaObstacle on the collider's parent.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;


public class Line : MonoBehaviour {

	protected float currentSpeed;
	protected Vector3 rotateAxis = new Vector3(0,0,1);
	public RoadModel lineModel;

	public Transform trackStart;
	public Transform trackEnd;
	public Transform nextSpawnPosition;

	protected LineState lineState;

	public Color[] stateColors;

	public Transform leftRotate;
	public Transform rightRotate;

	public Vector3 width = new Vector3(0f,0f,0.05f);
	public Vector3 payvmentWidth = new Vector3(0f,0f,0.053f);
	public float roadWidth = 0.2f;

	protected float borderAngle;
	protected float prevZDiff;
	/// <summary>
	/// Angle to the previous line measured on the last rotating touch. It starts above the 180
	/// maximum of Vector3.Angle, so the first diff is always negative.
	/// </summary>
	protected float prevZLen = 200f;
	/// <summary>
	/// Spacing between debris pieces along the track in destroy.
	/// </summary>
	protected float nextLen = 0.1f;

	public Transform leftPavmentTop;
	public Transform rightPavmentTop;

	public Transform leftPavmentBottom;
	public Transform rightPavmentBottom;

	public Transform dPos1;
	public Transform dPos2;

	public Transform destroyedPrefab;

	protected List<Transform> pieces;
	protected string piecesPool = "RoadPieces";

	protected Environment environment;

	public PackedSprite glow;

	protected bool canBeDropped;

	public GameObject splatPrefab;

	public Collider roadModelCollider;
	public Collider obstacleCollider;

	public void setEnvironment(Environment env) {
		environment = env;
	}

	protected bool prevRotDir;
	protected bool started;

	public void enableRoadModelCollider() {
		roadModelCollider.enabled = true;
	}

	public void OnTriggerEnter(Collider collid) {
		Debug.Log ("Road collided: "+collid.gameObject.name);
		environment.handleRoadHitedObstacle(this);
		SeaObstacle so = collid.transform.parent.GetComponent<SeaObstacle>();
		if(so!=null) {
			so.setCrashed();
		}
	}

	public void destroy() {
		Vector3 start = dPos1.position;
		Vector3 lpos = start;
		Vector3 dif = dPos2.position-dPos1.position;
		Vector3 len = trackEnd.position-trackStart.position;
		// Pieces are laid every nextLen along the track, two per step offset by dPos2-dPos1. A
		// length of 1.0 gives 10-1 = 9 steps and 18 pieces.
		int number = (int)(len.magnitude/nextLen)-1;
		len = len.normalized*nextLen;

		pieces = new List<Transform>(); 
		
		for(int i=0;i<number;i++) {
			lpos = start+i*len;
			for(int k=0;k<2;k++) {
				Transform roadPiece = PoolManager.Pools[piecesPool].Spawn(destroyedPrefab);
				pieces.Add(roadPiece);
				roadPiece.position = lpos;
				roadPiece.rotation = transform.rotation;
				Rigidbody rb = roadPiece.GetComponent<Rigidbody>();
				// Random sideways and vertical push, and always a negative z push of 10 to 20.
				rb.AddForce(getRandom(-10f,10f),getRandom(-10f,10f),-getRandom(10f,20f));
				lpos+=dif;
			}
		}

		lineModel.gameObject.SetActive(false);
		obstacleCollider.gameObject.SetActive(false);
	}

	public void clear() {
		roadModelCollider.enabled = false;
		started = false;
		if(pieces!=null) {
			for(int i=0;i<pieces.Count;i++) {
				// Only pieces still active are despawned.
				if(pieces[i].gameObject.activeInHierarchy) {
					PoolManager.Pools[piecesPool].Despawn(pieces[i]);
				}
			}
		}
	}

	protected float getRandom(float min,float max) {
		return min+(max-min)*Random.value;
	}

	public Vector3 getWidth() {
		return width;
	}

	public float getRoadWidth() {
		return roadWidth;
	}

	public Vector3 getPayvmentWidth() {
		return payvmentWidth;
	}

	public bool isActive() {
		return lineState == LineState.ACTIVE;
	}

	public bool isSticked() {
		return lineState == LineState.STICKED;
	}

	public float getLength() {
		return Vector3.Distance(trackEnd.position,trackStart.position);
	}

	public void setState(LineState state) {
		lineState = state;
		if(state == LineState.ACTIVE) {
			// ACTIVE moves the model to layer 14 and shows the glow in stateColors[1]. Every other
			// state uses layer 13 and hides the glow.
			SetLayerRecursively(lineModel.gameObject,14);
			canBeDropped = false;
			glow.gameObject.SetActive(true);
			glow.SetColor(stateColors[1]);
		} else {
			SetLayerRecursively(lineModel.gameObject,13);
			glow.gameObject.SetActive(false);
		}
	}

	public void createSplat() {
		GameObject newMarking = (GameObject)Instantiate(splatPrefab,trackEnd.transform.position+new Vector3(0f,0f,0.05f),transform.rotation);
		Destroy(newMarking,1f);
	}

	public void setCanBeDropped(bool canDrop) {
		// The glow colour changes only when the flag actually changes: stateColors[0] when it can
		// be dropped, stateColors[1] otherwise.
		if(canDrop != canBeDropped) {
			if(canDrop) {
				glow.SetColor(stateColors[0]);
			} else {
				glow.SetColor(stateColors[1]);
			}
			canBeDropped = canDrop;
		}
	}

	public static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = layerNumber;
		}
	}

	public void handleLost() {
		setState(LineState.DEAD);
		destroy();
	}

	public Vector3 getVector() {
		return trackEnd.transform.position-transform.position;
	}

	public Vector3 getLeftBottom() {
		// Applies leftRotate's offset from trackEnd to trackStart, giving the matching corner at
		// the start of the track.
		Vector3 len = leftRotate.position-trackEnd.position;
		return trackStart.position+len;
	}

	public Vector3 getRightBottom() {
		Vector3 len = rightRotate.position-trackEnd.position;
		return trackStart.position+len;
	}

	public void handleTouch(bool left,float rotateSpeed,Line prevLine) {
		Vector3 v = getVector().normalized;
		Vector3 pv = prevLine.getVector().normalized;
		float angle = Vector3.Angle(v,pv);

		// diff is the change in angle to prevLine since the last touch. A touch direction
		// different from the last one flips its sign and clears prevZDiff.
		float diff = angle-prevZLen;

		if(prevRotDir != left && started) {
			diff = -diff;
			prevZDiff = 0;
		}

		started = true;
		prevRotDir = left;

		if(left) {
			if(diff <= 0f) {
				// The angle stopped growing after growing on the previous touch. The line snaps to
				// prevLine's rotation minus 180, positioned from prevLine's leftRotate point, and
				// returns without updating prevZLen.
				if(prevZDiff > 0f) {
					transform.rotation = Quaternion.Euler(0f,0f,prevLine.transform.eulerAngles.z-180f);
					transform.position = prevLine.leftRotate.position+(trackEnd.position-leftRotate.position);
					prevZDiff = diff;
					return;
				} else {
					// Otherwise it turns about prevLine's left pivot while the angle shrinks, and
					// about its right pivot while it grows. The negative speed turns it clockwise
					// about +z.
					transform.RotateAround(prevLine.leftRotate.position,rotateAxis,-rotateSpeed*Time.deltaTime);
				}
			} else {
				transform.RotateAround(prevLine.rightRotate.position,rotateAxis,-rotateSpeed*Time.deltaTime);
			}
			prevZLen = angle;
			prevZDiff = diff;
		} else {
			// Mirror of the left branch: it snaps to prevLine's rightRotate point and turns in the
			// positive direction.
			if(diff <= 0f) {
				if(prevZDiff > 0f) {
					transform.rotation = Quaternion.Euler(0f,0f,prevLine.transform.eulerAngles.z-180f);
					transform.position = prevLine.rightRotate.position+(trackEnd.position-rightRotate.position);
					prevZDiff = diff;
					return;
				} else {
					transform.RotateAround(prevLine.rightRotate.position,rotateAxis,rotateSpeed*Time.deltaTime);
				}
			} else {
				transform.RotateAround(prevLine.leftRotate.position,rotateAxis,rotateSpeed*Time.deltaTime);
			}
			prevZLen = angle;
			prevZDiff = diff;
		}
	}

	public void setBorderAngle(float ang) {
		borderAngle = ang;
	}

	public void rotate(float ang) {
		transform.Rotate(0,0,ang);
	}

	public void rotateAround(float ang,Vector3 pos) {
		transform.RotateAround(pos,rotateAxis,ang);
	}

	public void setRotation(float ang) {
		transform.rotation = Quaternion.Euler(0,0,ang);
	}

	public void setLength(float len) {
		transform.localScale = new Vector3(1,len,1);
		lineModel.setLength(len);
		// Dividing by len cancels the y scale, so the spawn point stays 0.1 units past trackEnd;
		// for example, len 2 gives a local 0.05 that scales back to 0.1.
		nextSpawnPosition.localPosition = trackEnd.localPosition+new Vector3(0,0.1f/len,0f);
	}
}

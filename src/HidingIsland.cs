/*
 * Drives an island whose movingPart slides between normalPosition and hiddenPosition in a loop,
 * showing the attached panels and objects as it rises and hiding them once it has sunk. init uses
 * hideProbability to decide whether this island moves at all, then picks a random direction and a
 * random starting point along the first move. Each frame, Update runs the base outside-placement
 * logic and then handleMove, which steps a state machine through going down, hidden, showing,
 * going up and shown. Sticking stops the motion, snaps the part to normalPosition and moves the
 * listed sprites onto the island layer, and clear later restores their saved layers.
 */
using UnityEngine;

/// <summary>
/// Island that hides from time to time
/// </summary>
public class HidingIsland : Island {

	public float hiddenTimeout = 1;
	public float shownTimeout = 1;
	public Transform hiddenPosition;
	public Transform normalPosition;
	protected float currentMoveSpeed;
	public float minSpeed = 3;
	public float maxSpeed = 4;
	public UIPanel[] hidingPanels;
	public GameObject[] hidingObjects;
	public Transform movingPart;
	protected float showTime = 0.2f;
	public float hideProbability = 0.3f;

	protected bool moving;

	protected Transform currentDest;
	protected float moveTime;
	protected HideState currentState;
	protected Vector3 startPos;
	protected float switchTime;

	protected int[] layers;
	public PackedSprite[] spritesToSwitch;

	public Decoration topDownSign;

	public override void init(IslandsRow rw, bool hasCoin){
		// Drawn before base.init so that a non-hiding island is allowed a coin; a hiding island
		// keeps whatever canHaveCoin already holds.
		bool hiding = Random.value < hideProbability;

		if (!hiding){
			canHaveCoin = true;
		}

		base.init(rw, hasCoin);
		currentMoveSpeed = IslandsArray.getRandom(minSpeed, maxSpeed);
		movingPart.localPosition = normalPosition.localPosition;
		startPos = movingPart.localPosition;
		currentDest = hiddenPosition;
		// moveTime is the lerp fraction from startPos to currentDest, so a random value from 0 to
		// 1 starts a hiding island part way through its first move.
		moveTime = IslandsArray.getRandom(0, 1);
		currentState = HideState.GOING_DOWN;

		if (Random.value > 0.5f){
			currentState = HideState.GOING_UP;
			startPos = hiddenPosition.localPosition;
			currentDest = normalPosition;
		}
		setPanelsState(true);

		if (hiding){
			moving = true;
			movingPart.localPosition = Vector3.Lerp(startPos, currentDest.localPosition, moveTime);
			showTopDownSign(true);
		} else {
			showTopDownSign(false);
			moving = false;
			// A still island rests between 70% and 100% of the way from hidden to normal; for
			// example, 0.85 leaves it 15% short of fully risen.
			moveTime = IslandsArray.getRandom(0.7f, 1f);
			movingPart.localPosition = Vector3.Lerp(hiddenPosition.localPosition, normalPosition.localPosition, moveTime);
		}
	}

	public override void placeBalloon(ScoreBallon bal){
		base.placeBalloon(bal);
		// Reparented after the base places it under the root, so the balloon rides up and down
		// with the sinking part.
		currentBalloon.transform.parent = movingPart;
	}
	
	protected void showTopDownSign(bool show){
		if (topDownSign != null){
			if (show){
				topDownSign.show();
			} else {
				topDownSign.hide();
			}
		}
	}

	protected void handleMove(){
		if (moving){
			if (currentState == HideState.GOING_DOWN || currentState == HideState.GOING_UP){
				// With speed 3 and a 1/60 s frame, moveTime grows by 0.05 per frame, so a full
				// move takes about 20 frames; moveTime may pass 1, but Vector3.Lerp clamps, so the
				// part stops exactly at its destination.
				moveTime += Time.deltaTime * currentMoveSpeed;
				movingPart.localPosition = Vector3.Lerp(startPos, currentDest.localPosition, moveTime);
	
				if (moveTime >= 1){
					switchTime = Time.time;
	
					if (currentState == HideState.GOING_DOWN){
						setPanelsState(false);
						// A timeout of zero or less skips the resting state and turns straight
						// back, restarting the lerp from the current spot.
						if (hiddenTimeout > 0){
							currentState = HideState.HIDDEN;
						} else {
							moveTime = 0;
							currentState = HideState.GOING_UP;
							startPos = movingPart.localPosition;
							currentDest = normalPosition;
							setPanelsState(true);
						}
					} else {
						if (shownTimeout > 0){
							currentState = HideState.SHOWN;
						} else {
							moveTime = 0;
							startPos = movingPart.localPosition;
							currentDest = hiddenPosition;
							currentState = HideState.GOING_DOWN;
						}
					}
				}
			} else {
				if (currentState == HideState.HIDDEN){
					if (Time.time - switchTime > hiddenTimeout){
						moveTime = 0;
						switchTime = Time.time;
						startPos = movingPart.localPosition;
						currentDest = normalPosition;
						// SHOWING pauses for showTime seconds after the panels return and before
						// the part starts rising; canBeSticked still refuses during this pause.
						currentState = HideState.SHOWING;
						setPanelsState(true);
					}
				} else {
					if (currentState == HideState.SHOWING){
						if (Time.time - switchTime > showTime){
							currentState = HideState.GOING_UP;
						}
					} else {
						if (currentState == HideState.SHOWN){
							if (Time.time - switchTime > shownTimeout){
								currentState = HideState.GOING_DOWN;
								moveTime = 0;
								startPos = movingPart.localPosition;
								currentDest = hiddenPosition;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sticking is refused while the part is sunk or is waiting to rise.
	/// </summary>
	public override bool canBeSticked ()
	{
		return currentState != HideState.HIDDEN && currentState != HideState.SHOWING;
	}


	void Update(){
		handleOutside();
		handleMove();
	}

	protected void setPanelsState(bool shown){
		for (int i = 0; i < hidingPanels.Length; i++){
			if (shown){
				hidingPanels[i].BringIn();
			} else {
				hidingPanels[i].Dismiss();
			}
		}

		for (int i = 0; i < hidingObjects.Length; i++){
			if (shown){
				hidingObjects[i].SetActive(true);
			} else {
				hidingObjects[i].SetActive(false);
			}
		}
	}

	public override void setSticked(bool hasRipple = true){
		moving = false;
		showTopDownSign(false);
		// Saves each sprite's current layer so that clear can put it back.
		layers = new int[spritesToSwitch.Length];
		for (int i = 0; i < spritesToSwitch.Length; i++){
			layers[i] = spritesToSwitch[i].gameObject.layer;
			spritesToSwitch[i].gameObject.layer = islandLayer; 
		}
		movingPart.transform.localPosition = normalPosition.localPosition;
		base.setSticked(hasRipple);

		if (currentBalloon != null){
			currentBalloon.transform.parent = movingPart.transform; 
		}
	}

	public override void clear(){
		// layers stays null until the first setSticked, so clearing an island that was never stuck
		// leaves the sprite layers alone.
		if (layers != null){
			for (int i = 0; i < layers.Length; i++){
				spritesToSwitch[i].gameObject.layer = layers[i];
			}
		}

		base.clear();
		moving = false;
	}

}

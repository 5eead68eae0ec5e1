/*
 * An island whose moving object either moves from initialization or waits until a line sticks,
 * depending on moveOnStick; being stuck always halts it.
 */
using UnityEngine;

public class MovingIsland : Island
{
	public MovingObject movingObject;
	public bool moveOnStick;

	public float minSpeed = 0.3f;
	public float maxSpeed = 0.4f;

	public override void init (IslandsRow rw, bool hasCoin)
	{
		base.init (rw, hasCoin);
		if (!moveOnStick) {
			movingObject.moving = true;
			movingObject.stopOnEnd = false;
		} else {
			movingObject.moving = false;
			movingObject.stopOnEnd = true;
		}
		// A new speed between minSpeed and maxSpeed is drawn on each init, and local x is reset to
		// zero while y and z are kept.
		movingObject.moveSpeed = IslandsArray.getRandom (minSpeed, maxSpeed);
		movingObject.transform.localPosition = new Vector3(0, 
		                                                   movingObject.transform.localPosition.y, movingObject.transform.localPosition.z);
	}

	public override void setSticked (bool hasRipple = true)
	{
		movingObject.moving = false;
		base.setSticked (hasRipple);
		if (currentBalloon != null) {
			// The balloon is reparented to the moving object so that it follows the object's
			// motion.
			currentBalloon.transform.parent = movingObject.transform;
		}
	}

	public override void handleLineSticked ()
	{
		// This only starts islands that wait to move on stick and are neither stuck nor cleared
		// yet.
		if (moveOnStick && !sticked && !cleared) {
			movingObject.moving = true;
		}
	}

	public override void clear ()
	{
		base.clear ();
		movingObject.moving = false;
	}
}

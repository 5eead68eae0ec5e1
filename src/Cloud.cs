/*
 * A Ship subclass that moves a cloud vertically against the follow camera. Init records both
 * starting heights and a random factor, and handleTrack applies the offset.
 */
using UnityEngine;

public class Cloud : Ship {
	
	protected Transform fcam;

	protected float trackVal;
	protected float initCamY;
	protected float initY;

	float cy;

	protected float minTrack = 0.05f;
	protected float maxTrack = 0.1f;

	public override void init(bool le, Transform tl, Transform br) {
		base.init(le,tl,br);

		fcam = GameEngine.getInstance().followCamera.transform;

		trackVal = IslandsArray.getRandom(minTrack,maxTrack);
		initCamY = fcam.transform.position.y;
		initY = transform.position.y;
	}
	
	protected void handleTrack() {

		// The cloud moves opposite to the camera's rise, scaled by trackVal. For example, with
		// initY 10, a camera 20 above initCamY and trackVal 0.05, cy is 10 - 1 = 9.
		cy = initY - (fcam.transform.position.y - initCamY)*trackVal;


		transform.position = new Vector3(transform.position.x,cy,transform.position.z);
	}

	protected override void Update () {		
		base.Update();
	}
}

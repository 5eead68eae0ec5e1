/*
 * Moves a ship sideways across the sea at a speed drawn from [minSpeed, maxSpeed] in init,
 * mirroring its model to face that way. Update moves it only while moving is set. Once it passes
 * topLeft or bottomRight by outMargin, it reappears just beyond the opposite edge. init must run
 * before Update, which reads both edge transforms.
 */
using UnityEngine;

//crosses the sea sideways, coming back in on the other side when it leaves the view
public class Ship : MonoBehaviour {

	public Transform model;
	public float minSpeed = 0.3f;
	public float maxSpeed = 0.6f;

	protected float speed;
	protected bool left;
	protected bool moving;
	protected Transform topLeft;
	protected Transform bottomRight;
	protected float outMargin = 1f;

	public virtual void init(bool le, Transform tl, Transform br) {
		left = le;
		topLeft = tl;
		bottomRight = br;
		speed = IslandsArray.getRandom(minSpeed, maxSpeed);
		setModelLeft(le);
		moving = true;
	}

	public virtual void clear() {
		moving = false;
	}

	public void pause() {
		moving = false;
	}

	public void start() {
		moving = true;
	}

	public void setModelLeft(bool le) {
		Vector3 sc = model.localScale;
		model.localScale = new Vector3(le ? -Mathf.Abs(sc.x) : Mathf.Abs(sc.x), sc.y, sc.z);
	}

	protected virtual void Update() {
		if (moving) {
			// At speed 0.5 and 1/30 s per frame, x changes by about 0.0167 each frame.
			Vector3 pos = transform.position + (left ? -speed : speed) * Time.deltaTime * Vector3.right;
			if (left && pos.x < topLeft.position.x - outMargin) {
				pos.x = bottomRight.position.x + outMargin;
			} else if (!left && pos.x > bottomRight.position.x + outMargin) {
				pos.x = topLeft.position.x - outMargin;
			}
			transform.position = pos;
		}
	}
}

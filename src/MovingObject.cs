using UnityEngine;

//goes back and forth sideways over a range of its local x; with stopOnEnd it stops at the end
public class MovingObject : MonoBehaviour {

	public bool moving;
	public bool stopOnEnd;
	public float moveSpeed = 0.3f;
	public float range = 0.8f;

	protected float direction = 1;

	void Update() {
		if (moving) {
			Vector3 pos = transform.localPosition;
			pos.x += direction * moveSpeed * Time.deltaTime;
			if (Mathf.Abs(pos.x) >= range) {
				pos.x = Mathf.Clamp(pos.x, -range, range);
				if (stopOnEnd) {
					moving = false;
				} else {
					direction = -direction;
				}
			}
			transform.localPosition = pos;
		}
	}
}

using UnityEngine;

//the game's camera: brings the focused position to the view's centre;
//its children mark the view's top edge and corners
public class FollowCamera : MonoBehaviour {

	public Transform topPoint;
	public Transform topLeft;
	public Transform bottomRight;
	public float followSpeed = 3f;

	protected Vector3 destPosition;

	void Awake() {
		destPosition = transform.position;
	}

	public void focus(Vector3 pos, bool immediate) {
		destPosition = new Vector3(pos.x, pos.y, transform.position.z);
		if (immediate) {
			transform.position = destPosition;
		}
	}

	void LateUpdate() {
		transform.position = Vector3.Lerp(transform.position, destPosition, Time.deltaTime * followSpeed);
	}
}

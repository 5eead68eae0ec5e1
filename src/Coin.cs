using UnityEngine;

//a coin on an island or on the path between islands; when the car takes it, it flies to the car
public class Coin : MonoBehaviour {

	public float flySpeed = 3f;

	protected Island island;
	protected Transform target;
	protected bool consumed;
	protected float flyTime;
	protected Vector3 startPos;

	public void init(Island isl) {
		island = isl;
		consumed = false;
		target = null;
	}

	public bool canBeConsumed() {
		return !consumed;
	}

	public void setConsumed(Transform car) {
		consumed = true;
		target = car;
		flyTime = 0;
		startPos = transform.position;
	}

	public void clear() {
		target = null;
	}

	void Update() {
		if (target != null) {
			flyTime += Time.deltaTime * flySpeed;
			transform.position = Vector3.Lerp(startPos, target.position, flyTime);
			if (flyTime >= 1) {
				island.handleRemoveCoin(this);
			}
		}
	}
}

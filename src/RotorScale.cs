using UnityEngine;

//a plane's rotor: while moving it turns and its scale pulses
public class RotorScale : MonoBehaviour {

	public bool moving;
	public float turnSpeed = 720f;
	public float pulse = 0.2f;
	public float pulseSpeed = 20f;

	protected Vector3 baseScale;

	void Awake() {
		baseScale = transform.localScale;
	}

	void Update() {
		if (moving) {
			transform.Rotate(0, 0, turnSpeed * Time.deltaTime);
			float k = 1 + pulse * Mathf.Sin(Time.time * pulseSpeed);
			transform.localScale = new Vector3(baseScale.x * k, baseScale.y * k, baseScale.z);
		}
	}
}

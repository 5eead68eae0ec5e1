using UnityEngine;

//frames at a fixed 1/30 s and touches on a half of the screen, as the Unity player delivers them
public static class Frames {

	public const float frameTime = 1f / 30f;

	public static void run(float seconds) {
		for (float t = 0; t < seconds; t += frameTime) {
			step(null);
		}
	}

	public static void step(Touch? touch) {
		EngineLoop.touches.Clear();
		if (touch.HasValue) {
			EngineLoop.touches.Add(touch.Value);
		}
		EngineLoop.Step(frameTime);
	}

	public static Touch touchAt(bool left, TouchPhase phase) {
		return new Touch { position = new Vector2(Screen.width * (left ? 0.25f : 0.75f), Screen.height / 2f), phase = phase, pressure = 1f };
	}

	//touch down, held for that long, then lifted
	public static void touch(bool left, float seconds) {
		step(touchAt(left, TouchPhase.Began));
		for (float t = 0; t < seconds; t += frameTime) {
			step(touchAt(left, TouchPhase.Stationary));
		}
		step(touchAt(left, TouchPhase.Ended));
	}
}

/*
 * Controls a sea obstacle. While glowing, Update flashes the glow panel in and out every
 * glowTimeout seconds. start and stop switch the glow and all child colliders together, and hide
 * also dismisses the model and marks it hidden.
 */
using UnityEngine;

public class SeaObstacle : MonoBehaviour
{
	public UIPanel glowPanel;
	private bool glowed = false;
	public float glowTimeout = 0.6f;
	protected float lastGlowTime;
	protected bool glowing = false;
	protected Collider[] colliders;
	public UIPanel modelPanel;
	protected bool hidden;

	protected void handleGlow()
	{
		// Alternates each timeout: with 0.6 the panel comes in, is dismissed 0.6 s later, and so
		// on.
		if (Time.time - lastGlowTime > glowTimeout) {
			if (glowed) {
				glowPanel.Dismiss();
			} else {
				glowPanel.BringIn();
			}
			glowed = !glowed;
			lastGlowTime = Time.time;
		}
	}

	public void setCrashed()
	{
		modelPanel.BringIn();
	}

	public void stop()
	{
		glowing = false;
		turnColliders(false);
		glowPanel.gameObject.SetActive(false);
	}

	public void start()
	{
		glowing = true;
		turnColliders(true);
		glowPanel.gameObject.SetActive(true);
	}

	protected void turnColliders(bool enable)
	{
		// Fetched again on each call, so colliders added to children since the last call are
		// included.
		colliders = gameObject.GetComponentsInChildren<Collider> ();
		for (int i = 0; i < colliders.Length; i++) {
			colliders[i].enabled = enable;
		}
	}

	public void hide()
	{
		hidden = true;
		stop ();
		modelPanel.Dismiss ();
	}

	public bool isHidden()
	{
		return hidden;
	}

	public bool isGlowing()
	{
		return glowing;
	}

	// Update is called once per frame
	void Update ()
	{
		if (glowing) {
			handleGlow();
		}
	}

	public void clear()
	{
		glowing = false;
	}

	public void init(bool left)
	{
		glowing = true;
		hidden = false;
		glowPanel.gameObject.SetActive (true);
		turnColliders (true);
		modelPanel.transform.localScale = new Vector3 (1, 1, 1);
		// Mirrors the object on x so it faces the side it was placed on.
		float xSc = left ? 1 : -1;
		transform.localScale = new Vector3 (xSc, transform.localScale.y, transform.localScale.z);
	}
}

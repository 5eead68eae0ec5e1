/*
 * Drives a car along a chain of track lines: placeOnLine sets the segment, handleMoving advances
 * progress from 0 to 1 each frame, and speed eases toward a target set by line times or speed-ups.
 */
using UnityEngine;

public class Train : MonoBehaviour
{
	public int carId;

	protected Environment environment;

	protected Vector3 posDelta = new Vector3 (0, 0, -0.06f);
	protected Line currentLine;
	protected float destTime;
	protected float destSpeed;
	protected float currentSpeed;
	protected bool moving;
	protected Vector3 startPos;
	protected Vector3 destPos;
	protected float currentLineTime;
	protected Quaternion destRotation;
	protected bool started = false;
	protected float startSpeed;
	protected Quaternion startRotation;
	public GameObject dym;
	public GameObject explode;
	protected bool finalSpeeded = false;

	public AudioSource engineSource;

	public CarModel carModel;

	/// <summary>
	/// A speed blend finishes in 1/speedAlign = 0.25 s, and a rotation blend at rate 10 finishes in
	/// 0.1 s.
	/// </summary>
	protected float speedAlign = 4;
	protected float speedChangeTime = 1;
	protected float rotationChangeTime = 1;
	protected float finalTime = 0.5f;

	public string carName;

	public Task[] tasks;

	public Stamp stampPrefab;

	public int moneyForTasks = 100;

	public bool unlockedByLike;

	public int startingWorldIndex;

	public float modelScale = 2;

	public int getTaskId (int index)
	{
		// Each car has ten task slots: carId 3 with index 2 gives 32, and an index of 10 or more
		// overlaps the next car.
		return carId * 10 + index;
	}

	public int getStampId ()
	{
		return carId;
	}

	public void init (Environment env)
	{
		environment = env;
	}

	public void start ()
	{
		moving = true;
		started = true;
		playEngine ();
	}

	public void pause ()
	{
		moving = false;
		stop ();
	}

	public void resetPosition ()
	{
		currentLineTime = 0;
	}

	public void stop ()
	{
		finalSpeeded = false;
		engineSource.Stop ();
	}

	public void playEngine ()
	{
		// The engine sound starts only while the car is moving and the sound engine reports that
		// sound is playing.
		if (moving && SoundEngine.getInstance().isPlayingSound()) {
			engineSource.Play();
		}
	}

	public bool isStarted ()
	{
		return started;
	}

	public void handleDied ()
	{
		moving = false;
		dym.SetActive (false);
		explode.SetActive (true);
		engineSource.Stop ();
		carModel.destroy ();
	}

	public void setForUI()
	{
		// Layer 5 is Unity's built-in UI layer; the smoke, the audio and the physics are removed
		// for display.
		GameEngine.SetLayerRecursively(gameObject, 5);
		Destroy(dym);
		Destroy(this.GetComponent<AudioSource>());
		Destroy(this.GetComponent<Rigidbody>());
	}

	public void handleMoving ()
	{
		if (moving) {
			// Speed is measured in lines per second, so progress from 0 to 1 covers one line.
			currentLineTime += Time.deltaTime * currentSpeed;
			transform.position = Vector3.Lerp (startPos, destPos, currentLineTime);
			if (speedChangeTime < 1) {
				speedChangeTime += Time.deltaTime * speedAlign;
				currentSpeed = Mathf.Lerp(startSpeed, destSpeed, speedChangeTime);
			}
			if (rotationChangeTime < 1) {
				rotationChangeTime += Time.deltaTime * 10;
				transform.rotation = Quaternion.Slerp(startRotation, destRotation, rotationChangeTime);
			}
			// The car keeps reporting every frame while progress stays at or past 1, until a new
			// line is placed.
			if (currentLineTime >= 1) {
				environment.handleTrainPassedLine (currentLine);
			}
			// Pitch follows speed gently: a speed of 2 gives a pitch of about 1.23.
			engineSource.pitch = Mathf.Pow(currentSpeed, 0.3f);
		}
	}

	void OnTriggerEnter (Collider collid)
	{
		// A trigger on layer 16 belongs to a child of the coin object, so the Coin is read from
		// the parent.
		if (collid.gameObject.layer == 16) {
			Coin coin = collid.transform.parent.GetComponent<Coin>();
			if (coin.canBeConsumed()) {
				coin.setConsumed(transform);
				environment.onCoinConsumed();
			}
		}
	}

	public void placeOnLine (Line ln, float time, bool first, bool hasNext)
	{
		if (currentLine != null) {
			// Overshoot is carried across lines by distance: progress 1.2 on a 10-unit line leaves
			// 2 units, which becomes 0.4 on a 5-unit line.
			currentLineTime -= 1;
			if (currentLineTime > 0) {
				float len = currentLine.getLength();
				float pos = len * currentLineTime;
				len = ln.getLength();
				currentLineTime = pos / len;
			} else {
				currentLineTime = 0;
			}
		} else {
			currentLineTime = 0;
		}
		currentLine = ln;
		startPos = ln.trackStart.position + posDelta;
		destPos = ln.trackEnd.position + posDelta;
		// Once the final speed-up is active, every line uses finalTime, which means 2 lines per
		// second.
		if (finalSpeeded) {
			time = finalTime;
		}
		destTime = time;
		startRotation = transform.rotation;
		destRotation = Quaternion.Euler(0, 0, ln.transform.eulerAngles.z + 180);
		rotationChangeTime = 0;
		// The first line snaps speed and heading instead of blending them.
		if (first) {
			currentSpeed = destSpeed;
			transform.rotation = Quaternion.Euler(0, 0, ln.transform.eulerAngles.z + 180);
		}
		// Only a line with no next line sets a new target speed of 1/time; otherwise the earlier
		// target stays.
		if (!hasNext) {
			startSpeed = currentSpeed;
			speedChangeTime = 0;
			destSpeed = 1/time;
		}
		transform.position = Vector3.Lerp(startPos, destPos, currentLineTime);
	}

	public void finalSpeedUp ()
	{
		finalSpeeded = true;
		destTime = finalTime;
		destSpeed = 1 / destTime;
		startSpeed = currentSpeed;
		speedChangeTime = 0;
	}

	public void speedUp ()
	{
		destTime = 0.8f;
		destSpeed = 1 / destTime;
		startSpeed = currentSpeed;
		speedChangeTime = 0;
	}

	// Use this for initialization
	void Start ()
	{
	
	}
}

/*
 * Runs the game screen. Awake publishes the component as the shared instance. Start saves the
 * camera's position and calls startRun, which builds a fresh Environment for the car's starting
 * world, resets the labels and, on the first run only, starts the auto tutorial. Each Update turns
 * the first touch into a press, hold or release for its half of the screen, then lets the
 * environment advance and keeps the obstacle pointer in place. The public methods mostly drive
 * camera, panels, labels, rain and sound; a few set flags that the next touch reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//starts and steers a run: touches go to the environment, its callbacks to the camera, GUI and sound
public class GameEngine : MonoBehaviour {

	public static int tutorialLayer = 8;
	public static int obstacleLayer = 11;

	/// <summary>
	/// Set in Awake, so getInstance gives null until a GameEngine has woken, and afterwards the one
	/// that woke last.
	/// </summary>
	protected static GameEngine instance;

	public Environment environmentPrefab;
	public Train carPrefab;
	public FollowCamera followCamera;
	public GUIController guiController;
	public Transform coinPrefab;
	public Transform islandsRowPrefab;
	public GameObject balloonPrefab;
	//friends' scores of the leaderboard
	public List<FriendScore> friendsScores;
	/// <summary>
	/// Cleared by the first startRun, so only the first run after loading shows the auto tutorial;
	/// a run restarted from the lost screen does not.
	/// </summary>
	public bool firstGame = true;
	public float rainStopDelay = 2f;
	public float blinkTime = 0.3f;

	public Environment environment;

	protected int bestScore;
	protected bool lost;
	protected bool autoTutorialOn;
	protected bool obstacleTutorialOn;
	protected Transform trackedObstacle;
	protected GameObject currentRain;
	/// <summary>
	/// Saved once in Start, so every new run puts the camera straight back here.
	/// </summary>
	protected Vector3 startCameraPosition;

	public static GameEngine getInstance() {
		return instance;
	}

	public static void SetLayerRecursively(GameObject go, int layerNumber) {
		Line.SetLayerRecursively(go, layerNumber);
	}

	void Awake() {
		instance = this;
	}

	void Start() {
		startCameraPosition = followCamera.transform.position;
		startRun();
	}

	protected void startRun() {
		followCamera.focus(startCameraPosition, true);
		lost = false;
		guiController.scoreLabel.Text = "0";
		guiController.coinsLabel.Text = "0";
		environment = Instantiate(environmentPrefab);
		environment.init(this, carPrefab.startingWorldIndex);
		playMusic(environment.getPlayableWorld().levelMusic);
		if (firstGame) {
			firstGame = false;
			autoTutorialOn = true;
			// Shows the finger on the next island's side: with its destination x at 1.2 and the
			// current end's x at 2.0 the test is true and the left finger shows.
			switchTutorial(environment.islandsContainer.getNextIsland().getDestPosition().x < environment.getCurrentEnd().x);
		}
	}

	void Update() {
		if (Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			// A touch exactly at the screen's middle counts as right.
			bool left = touch.position.x < Screen.width / 2f;
			if (touch.phase == TouchPhase.Began) {
				handleTouchBegan(left);
			} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
				environment.handleHold(left, touch.pressure);
			} else {
				// Ended and Canceled both release, and the drop panel is hidden whatever the
				// release led to.
				environment.handleRelease(left);
				onCanBeDropped(false);
			}
		}
		environment.handleEnvironment();
		followTrackedObstacle();
	}

	protected void handleTouchBegan(bool left) {
		// The touch that closes the lost screen returns below, so it never also acts as a press.
		if (lost) {
			//the lost screen: continue on the left, a new run on the right
			lost = false;
			guiController.lostPanel.Dismiss();
			if (left) {
				environment.setNewCar(createCurrentTrain());
			} else {
				// The old environment is cleared and destroyed, then startRun builds a new one
				// with both labels back at 0.
				environment.clear();
				Destroy(environment.gameObject);
				startRun();
			}
			return;
		}
		if (autoTutorialOn) {
			autoTutorialOn = false;
			guiController.autoTutorial.fingers[0].hide();
			guiController.autoTutorial.fingers[1].hide();
			environment.endAutotutorial();
		}
		if (obstacleTutorialOn) {
			obstacleTutorialOn = false;
			guiController.obstacleTutorials[0].Dismiss();
			guiController.obstacleTutorials[1].Dismiss();
			environment.resumeCar();
		}
		environment.handlePress(left);
	}

	void OnApplicationPause(bool paused) {
		environment.handlePaused(paused);
	}

	public void onScore(int points) {
		guiController.scoreLabel.Text = points.ToString();
		// Not immediate: FollowCamera.LateUpdate glides towards the next island's centre over the
		// following frames.
		followCamera.focus(environment.getNextIslandCenter(), false);
	}

	public void updateCoins(int coins, bool animate) {
		guiController.coinsLabel.Text = coins.ToString();
	}

	public void onLost(int points) {
		lost = true;
		if (points > bestScore) {
			bestScore = points;
		}
		guiController.bestLabel.Text = bestScore.ToString();
		guiController.lostPanel.BringIn();
	}

	public void onCanBeDropped(bool canBeDropped) {
		if (canBeDropped) {
			guiController.dropPanel.BringIn();
		} else {
			guiController.dropPanel.Dismiss();
		}
	}

	public void showSign(bool left) {
		guiController.signs[left ? 0 : 1].BringIn();
	}

	public void hideSigns() {
		guiController.signs[0].Dismiss();
		guiController.signs[1].Dismiss();
	}

	public void showObstacleTutorial(bool left) {
		obstacleTutorialOn = true;
		guiController.obstacleTutorials[left ? 0 : 1].BringIn();
	}

	public void trackObstacle(Transform t) {
		trackedObstacle = t;
		guiController.obstaclePointer.BringIn();
	}

	//the pointer stays over the obstacle, inside the view, until the obstacle is hidden
	protected void followTrackedObstacle() {
		if (trackedObstacle != null) {
			// The pointer is dropped once the obstacle reports itself hidden or leaves the active
			// hierarchy; the tracked transform must carry a SeaObstacle.
			if (trackedObstacle.GetComponent<SeaObstacle>().isHidden() || !trackedObstacle.gameObject.activeInHierarchy) {
				trackedObstacle = null;
				guiController.obstaclePointer.Dismiss();
			} else {
				Transform pointer = guiController.obstaclePointer.transform;
				// x follows the obstacle and y is capped at the view's top-left marker: an
				// obstacle at y 12 with the marker at 9 puts the pointer at 9, one at y 4 puts it
				// at 4.
				pointer.position = new Vector3(trackedObstacle.position.x, Mathf.Min(trackedObstacle.position.y, getTopLeft().position.y), pointer.position.z);
			}
		}
	}

	public void onNewWorldSticked(World oldWorld, World newWorld) {
		Social.ReportProgress(oldWorld.getCompletedAchievementId(), 100.0, null);
		playMusic(newWorld.levelMusic);
	}

	public void setRain(GameObject rain) {
		stopRain(true);
		currentRain = rain;
	}

	public void stopRain(bool immediate) {
		if (currentRain != null) {
			// With immediate false the object lives rainStopDelay seconds (2 by default) longer;
			// the field is cleared at once either way, so a later call cannot destroy it again.
			Destroy(currentRain, immediate ? 0 : rainStopDelay);
			currentRain = null;
		}
	}

	public void setBackgroundColor(Color color) {
		followCamera.GetComponent<Camera>().backgroundColor = color;
	}

	public void playBonus() {
		SoundEngine.getInstance().playClip(ClipType.BONUS, 0);
	}

	public void playSplash() {
		SoundEngine.getInstance().playClip(ClipType.SPLASH, 0);
	}

	public void playMusic(MusicType music) {
		SoundEngine.getInstance().playMusic(music);
	}

	public void showBlink() {
		guiController.blinkPanel.BringIn();
		StartCoroutine(scheduledHideBlink(blinkTime));
	}

	IEnumerator scheduledHideBlink(float t) {
		yield return new WaitForSeconds(t);
		guiController.blinkPanel.Dismiss();
	}

	public void focusPosition(Vector3 pos, bool immediate) {
		followCamera.focus(pos, immediate);
	}

	public void onLineNotSticked(Transform lineStart) {
		followCamera.focus(lineStart.position, false);
	}

	public void switchTutorial(bool left) {
		guiController.autoTutorial.fingers[left ? 0 : 1].show();
		guiController.autoTutorial.fingers[left ? 1 : 0].hide();
		environment.setRotatingToNextIsland(left, tutorialLayer);
	}

	public Train createCurrentTrain() {
		return Instantiate(carPrefab);
	}

	public Transform getTopLeft() {
		return followCamera.topLeft;
	}

	public Transform getBottomRight() {
		return followCamera.bottomRight;
	}

	//the best score and the friends' scores above 0, in ascending order
	public List<ScoreNote> getScoreNotes() {
		List<ScoreNote> notes = new List<ScoreNote>();
		if (bestScore > 0) {
			notes.Add(new ScoreNote("Best", bestScore, BalloonType.BEST));
		}
		for (int i = 0; i < friendsScores.Count; i++) {
			if (friendsScores[i].score > 0) {
				notes.Add(new ScoreNote(friendsScores[i].friendName, friendsScores[i].score, BalloonType.FRIEND));
			}
		}
		notes.Sort();
		return notes;
	}
}

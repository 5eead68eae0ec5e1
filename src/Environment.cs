/*
 * Runs the island-to-island road game: the player swings a line out from the last stuck island,
 * and a train drives along every line that got stuck to an island. handleEnvironment dispatches on
 * currentState. In PLAYING it moves the train and, in normal gameplay, spawns island rows and
 * advances the generating world. In TUTORIAL it swings a line automatically. Input arrives through
 * handlePress, handleHold and handleRelease: press starts a line, hold rotates it, and release
 * either scores on the island under the line's end or routes to a loss. Portal islands swap
 * currentLines for specialLines inside an instantiated FixedWorld and later swap back, through
 * coroutines that pass through WORLD_SWITCH states. init must run first, because it wires
 * gameEngine, the train and the lines that every other method uses.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System;

/// <summary>
/// Owns the current state machine, score, speed and world indices, and forwards most visuals and UI
/// to gameEngine.
/// </summary>
public class Environment : MonoBehaviour {


	/// <summary>
	/// One point per successful stick; those scored in a special world are also counted in
	/// bonusPoints so getLeftScore can exclude them.
	/// </summary>
	protected ObscuredInt currentPoints = 0;
	protected float halfWidth;
	protected GameEngine gameEngine;

	//normal gameplay world - normal lines
	public Lines currentLines;
	//special world gameplay - special lines
	public Lines specialLines;
	protected Lines normalLines;

	public Train currentTrain;

	protected float nextLen;

	/// <summary>
	/// Length handed to Lines.init for the first line of normal and special gameplay.
	/// </summary>
	protected float initialLength = 8f;
	protected float currentSpeed = 150f;
	protected int currentModifIndex;
	/// <summary>
	/// speedModifs and modifsScore are parallel. Each stick adds speedModifs[currentModifIndex],
	/// and the index advances one step once points reach modifsScore at that index. From 150:
	/// sticks 1 and 2 add 10 each (170), stick 3 moves to index 1 and adds 7 (177). The index stops
	/// at 10, so late sticks add 0.02.
	/// </summary>
	protected float[] speedModifs = { 10, 7, 5, 3, 2, 1, 0.5f, 0.1f, 0.05f, 0.03f, 0.02f };
	protected int[] modifsScore = { 3, 6, 10, 14, 20, 25, 38, 60, 80, 100, 200 };
	/// <summary>
	/// Fixed part of getCurrentMoveTime: 3 + 180/150 = 4.2 at the starting speed.
	/// </summary>
	protected float currentMoveAddition = 3f;

	//normalGameplay worlds
	public World[] worlds;
	//special gameplay worlds
	public FixedWorld[] specialWorldsPrefabs;
	public Transform specialWorldPosition;
	protected FixedWorld currentSpecialWorld;
	/// <summary>
	/// currentWorldIndex is the world generating islands ahead; actualWorldIndex is the world of
	/// the island last stuck to, and lags behind it.
	/// </summary>
	protected int currentWorldIndex;
	protected int actualWorldIndex;
	public IslandsContainer islandsContainer;

	protected World prevWorld;

	protected ObscuredInt currentCoins;
	public CloudsContainer cloudsContainer;

	/// <summary>
	/// Extra width added to the road when an island is colonized along it.
	/// </summary>
	protected float hideDecsMargin = 0.1f;

	protected EnvironmentState currentState;

	protected int startWorldIndex;

	/// <summary>
	/// Mask for physics layer 9 only, used by checkStick so the line end hits island colliders
	/// alone.
	/// </summary>
	protected int islandsMask = (1 << 9);

	/// <summary>
	/// Counts lines started to the left in slot 0 and to the right in slot 1.
	/// </summary>
	protected int[] lineTypes = new int[2];

	protected GameplayType gameplayType;
	/// <summary>
	/// Incremented each time the player reaches world 0 again; it is used to count full cycles in
	/// getPassWorldScore.
	/// </summary>
	protected int currentIteration;

	protected int obstaclesPassed;

	/// <summary>
	/// Line that failed to stick; setNewCar removes and destroys it before the next train starts.
	/// </summary>
	protected Line lineToClear;

	protected Train normalWorldCar;

	protected int bonusPoints;
	/// <summary>
	/// Delay between the blink and the actual world swap.
	/// </summary>
	protected float switchSpecialTimeout = 0.15f;

	/// <summary>
	/// Special prefab index saved by specialSpeedUp and used once the train runs out of lines in
	/// WORLD_SWITCH_BACK.
	/// </summary>
	protected int worldToSwitch;

	protected IslandPortal portaledIsland;

	protected int passedWorlds;

	protected float tutorialSpeed = 120f;

	/// <summary>
	/// Tutorial swing stops once the line end is closer than this to the island's destination
	/// point.
	/// </summary>
	protected float stickDelta = 0.2f;

	protected float startRotatitngTime;
	protected float rotateTutDelta = 0.5f;
	protected bool tutorialDirection;
	protected bool switchedDir;
	protected bool hadTutorial;
	protected SeaObstacle focusedObstacle;
	/// <summary>
	/// With hadTutorial set and zero points, a release within this many seconds of the press
	/// discards the line instead of losing.
	/// </summary>
	protected float pressDelta = 0.5f;
	protected float prevDist;
	protected float startTime;
	/// <summary>
	/// Set only in checkGenerateNext and never cleared here, so at most one obstacle is handed to
	/// trackObstacle.
	/// </summary>
	protected bool trackedObstacle;
	protected float pressTime;

	void Start ()
	{
		
	}

	public int getCurrentCoins() {
		return (int)currentCoins;
	}

	protected void initWorld(Transform tl, Transform br) {
		worlds [currentWorldIndex].init (tl,br);
	}

	/// <summary>
	/// States not listed here, such as WORLD_SWITCH and TUTORIAL_WAIT, do nothing, so the train
	/// stays still during swaps.
	/// </summary>
	public void handleEnvironment() {
		if (isPlaying ()) {
			if (!currentTrain.isStarted ()) {
				currentTrain.start ();
			}
			currentTrain.handleMoving ();
			//creating new islands were needed
			if (gameplayType == GameplayType.NORMAL) {
				checkGenerateNext ();
			}
		} else if (currentState == EnvironmentState.TUTORIAL) {
			handleTutorial ();
		} else if (currentState == EnvironmentState.WORLD_SWITCH_BACK) {
			currentTrain.handleMoving ();
		} else if (currentState == EnvironmentState.ENDED) {
			currentTrain.handleMoving ();
		}
	}

	//normal gameplay - spawning new islands for current world
	//and switching world if needed
	protected void checkGenerateNext() {
		//we've created all the islands for currently active world?
		if (!getCurrentWorld ().shouldGenerate()) {
			switchWorld ();
		}
		if (islandsContainer.checkGenerateNext (gameEngine.followCamera.topPoint)) {
			islandsContainer.addNextRow ();
			// An obstacle is tracked only after the tutorial has run, and only for the first
			// obstacle spawned after that.
			if (getCurrentWorld ().checkSpawnObstacle (islandsContainer) && hadTutorial && !trackedObstacle) {
				SeaObstacle obst = getCurrentWorld ().getLastSpawnedObstacle ();
				if (obst != null) {
					trackedObstacle = true;
					gameEngine.trackObstacle (obst.transform);
				}
			}
			islandsContainer.checkRemove ();
		}
	}

	/// <summary>
	/// Returns the array itself, so callers see increments made later by handlePress.
	/// </summary>
	public int[] getLineTypes() {
		return lineTypes;
	}

	public int getPassedObstacles() {
		return obstaclesPassed;
	}

	//number of score which is needed to pass one of the worlds
	public int getLeftScore(out bool onLeft) {
		//getting last sticked island
		Island prevST = islandsContainer.getPrevSticked();
		World prevWorld = prevST.getRow ().getWorld ();
		//how many islands are needed to pass its world
		int interm = getPassWorldScore (prevWorld.worldIndex, currentIteration);
		//previous world
		int nextWorldIndex = prevWorld.worldIndex - 1;
		//if we have zero index, we should search for the last world in the previous iteration
		int nextIteration = currentIteration;
		int nextSecond = 0;
		if (nextWorldIndex < 0) {
			if (currentIteration > 0) {
				nextIteration--;
				nextWorldIndex = worlds.Length - 1;
				nextSecond = getPassWorldScore (nextWorldIndex, nextIteration);
			}
		} else {
			nextSecond = getPassWorldScore(nextWorldIndex,nextIteration);
		}
		int result = interm - (int)currentPoints + bonusPoints;
		onLeft = (int)currentPoints - bonusPoints - nextSecond < result;
		return result;
	}

	public World getNextWorld() {
		Island prevST = islandsContainer.getPrevSticked();
		World prevWorld = prevST.getRow ().getWorld ();
		int nextWorldIndex = prevWorld.worldIndex + 1;
		if (nextWorldIndex >= worlds.Length) {
			nextWorldIndex = 0;
		}
		return worlds [nextWorldIndex];
	}

	protected int getPassWorldScore(int index, int iter) {
		int res = 0;
		//sum of all the islands spawned in worlds up to the given one
		for (int i = startWorldIndex; i < index + 1 + iter * worlds.Length; i++) {
			res += worlds [i % worlds.Length].islandsGenerator.islandsToGenerate;
		}
		return res;
	}

	//switch wordl to the sibling world
	protected void switchWorld() {
		Debug.Log ("Switching world");
		prevWorld = getCurrentWorld();
		currentWorldIndex++;

		currentWorldIndex = currentWorldIndex % worlds.Length;
		World currentWorld = getCurrentWorld ();
		currentWorld.init (gameEngine.getTopLeft(), gameEngine.getBottomRight());
		islandsContainer.setGenerator (currentWorld.islandsGenerator);

		cloudsContainer.setSpawning (currentWorld.hasClouds, currentWorld.cloudsPrefabs);
		if (currentWorld.hasClouds) {
			// Clouds of the new world start 2 units above the newest island's top point.
			cloudsContainer.spawnFirstInNewWorld (islandsContainer.getLastIsland ().topPoint.position.y + 2f);
		}
	}

	//train passed line - analyzing what is next - line or nothing
	//or we should lose a gameplay
	public void handleTrainPassedLine(Line line) {
		Line nextLine= currentLines.getNextLine (line);
		if (nextLine != null) {
			if (nextLine.isSticked ()) {
				Line nnLine = currentLines.getNextLine (nextLine);
				// Tells the train whether the line after next is also stuck.
				bool closeToIsland = nnLine != null && nnLine.isSticked ();
				currentTrain.placeOnLine (nextLine, getCurrentMoveTime(), false, closeToIsland);
			} else {
				// Kept so setNewCar can remove the unstuck line later.
				lineToClear = nextLine;
				handleTrainDied ();

			}
		} else if (currentState == EnvironmentState.WORLD_SWITCH_BACK) {
			handleSwitchWorld (worldToSwitch);
		} else {
			handleTrainDied ();
		}
	}

	protected void handleTrainDied() {
		Line currLine = currentLines.getPrevLine ();
		currLine.enableRoadModelCollider ();
		currentTrain.handleDied ();
		// Loss is reported only from PLAYING, so a death during a switch or after ENDED does not
		// report twice.
		checkHandleDied ();
		islandsContainer.getPrevSticked ().activateColliders ();
	}

	protected void checkHandleDied() {
		if (currentState == EnvironmentState.PLAYING) {
			gameEngine.onLost ((int)currentPoints);
			finalCleanUp ();
			currentState = EnvironmentState.ENDED;
		} 
	}

	//stopping worlds
	public void finalCleanUp() {
		stopWorlds ();
	}

	protected float getCurrentMoveTime() {
		// At speed 150 this is 3 + 1.2 = 4.2; faster rotation gives shorter move times.
		return currentMoveAddition + 180f / currentSpeed;
	}

	protected void stopWorlds() {
		for (int i = 0; i < worlds.Length; i++) {
			worlds [i].stop ();
		}
	}

	protected void startWorlds() {
		for (int i = 0; i < worlds.Length; i++) {
			worlds [i].start ();
		}
	}

	public void onWorldChanging(World newWorld) {
		// The old world is read before actualWorldIndex is overwritten, so onNewWorldSticked
		// receives both.
		World oldWorld = worlds[actualWorldIndex];
		actualWorldIndex = newWorld.worldIndex;
		passedWorlds++;
		if (actualWorldIndex == 0) {
			currentIteration++;
		}
		turnRainAndClouds (newWorld);
		gameEngine.onNewWorldSticked (oldWorld, newWorld);
		gameEngine.setBackgroundColor (newWorld.backgroundColor);
	}

	protected void turnRainAndClouds(World world) {
		// A world without a rain prefab stops any rain from the previous world.
		if (world.rainPrefab != null) {
			GameObject go = Instantiate (world.rainPrefab);
			gameEngine.setRain (go);
		} else {
			gameEngine.stopRain (false);
		}
		cloudsContainer.setSpawning (world.hasClouds, world.cloudsPrefabs);
	}


	/// <summary>
	/// Tears down lines, islands, clouds, all worlds and any live special world; the focused
	/// obstacle's layer is restored first.
	/// </summary>
	public void clear() {
		currentLines.clear ();
		islandsContainer.clear ();
		cloudsContainer.clear ();
		defocusObstacle ();
		for (int i = 0; i < worlds.Length; i++) {
			worlds [i].clear ();
		}
		if (currentSpecialWorld != null) {
			currentSpecialWorld.clear ();
			Destroy (currentSpecialWorld.gameObject);
			currentSpecialWorld = null;
		}
	}

	public Vector3 getCurrentEnd() {
		return currentLines.getCurrentLine ().nextSpawnPosition.position;
	}


	public void handleHold(bool left, float pressure) {
		if (isPlaying () && currentLines.hasActiveLine ()) {
			// Exponent 30/(60+points^1.75): 0.5 at 0 points and about 0.26 at 10 points, so
			// pressure matters less as the score grows. Rotation speed is spd/pressure, so
			// pressing harder rotates slower.
			pressure = Mathf.Pow (pressure, 30f / (60f + Mathf.Pow ((int)currentPoints, 1.75f)));
			float spd = currentSpeed;
			// Over the first three points the speed eases from tutorialSpeed toward currentSpeed,
			// for example lerp(120,160,1/3) ≈ 133 at one point, and pressure is capped at 1.2.
			if ((int)currentPoints < 3 && hadTutorial) {
				spd = Mathf.Lerp (tutorialSpeed, currentSpeed, (int)currentPoints / 3f);
				if (pressure > 1.2f) {
					pressure = 1.2f;
				}
			}
			float sspeed = 1f / pressure * spd;
			currentLines.moveActive (left, sspeed);
			Line active = currentLines.getCurrentLine ();
			Island st = checkStick (active.trackEnd.position);
			// The drop hint is shown only while the line end is over a free island that can still
			// be stuck.
			if (st != null && !st.isSticked() && st.canBeSticked()) {
				active.setCanBeDropped (true);
				gameEngine.onCanBeDropped (true);
			} else {
				active.setCanBeDropped (false);
				gameEngine.onCanBeDropped (false);
			}
		}
	}

	public void handlePress(bool left) {
		if (currentState == EnvironmentState.PLAYING) {
			if (currentLines.hasActiveLine ()) {
				// A line still swinging is released first, as if the finger had lifted;
				// handleRelease ignores its argument.
				handleRelease (true);
			}
			if (currentLines.canCreateLine () && isPlaying()) {
				pressTime = Time.time;
				currentLines.startNewLine (nextLen, left);
				// Slot 0 counts left lines, slot 1 counts right lines.
				lineTypes [left ? 0 : 1]++;
				defocusObstacle ();
			}
		}
	}

	public void onCoinConsumed() {
		currentCoins++;
		gameEngine.updateCoins ((int)currentCoins, true);
	}

	public bool isNormalGameplay() {
		return gameplayType == GameplayType.NORMAL;
	}


	/// <summary>
	/// Does nothing without an active line or outside PLAYING. A hit on a free, stickable island
	/// scores; otherwise a quick early release may be discarded, and any other miss becomes a loss.
	/// </summary>
	public void handleRelease(bool left) {
		if (currentLines.hasActiveLine () && isPlaying()) {
			Line active = currentLines.getCurrentLine ();
			Island st = checkStick (active.trackEnd.position);
			if (st != null && !st.isSticked() && st.canBeSticked()) {
				bool obst;
				if (st.hasObstacle (out obst)) {
					gameEngine.hideSigns ();
				}
				if (isNormalGameplay ()) {
					if (prevWorld != null) {
						// Obstacles of both the previous and the current generating world are
						// checked, since the stuck point may lie near their boundary.
						obstaclesPassed += prevWorld.disactiveLastObstacle (active.trackEnd.position);
					}
					obstaclesPassed += getCurrentWorld ().disactiveLastObstacle (active.trackEnd.position);
					islandsContainer.setStickedTo (st);
				}
				currentLines.stickActiveLine ();
				st.setSticked (true);
				st.setColonized (active.trackStart.position, active.trackEnd.position, active.getRoadWidth () + hideDecsMargin);
				// The order matters: points rise before increaseSpeed reads them, and the island
				// is registered as sticked before nextLen is measured to the following island.
				currentPoints++;
				if (!isNormalGameplay ()) {
					bonusPoints++;
				}
				increaseSpeed ();
				currentTrain.speedUp ();
				if (isNormalGameplay()) {
					// The previously stuck island is colonized along the same road before
					// prevSticked moves on to the new island.
					islandsContainer.getPrevSticked ().setColonized (active.trackStart.position, active.trackEnd.position, active.getRoadWidth () + hideDecsMargin);
					islandsContainer.setPrevSticked (st);
				} else {
					currentSpecialWorld.handleSticked (st);
				}
				gameEngine.onScore ((int)currentPoints);
				if (!st.isSpecialIsland()) {
					if (isNormalGameplay()) {
						nextLen = getNextLen ();
						Island nextIsland = islandsContainer.getNextIsland ();
						if (nextIsland.hasObstacle (out obst)) {
							gameEngine.showSign (obst);
							// The obstacle tutorial pauses the train only for the first obstacle
							// ever, and only with car id 0.
							if (obstaclesPassed == 0 && getCurrentCar ().carId == 0) {
								gameEngine.showObstacleTutorial (obst);
								currentTrain.pause ();
								focusObstacle (nextIsland.getObstacle ());
							}
						}
						int newIndex = st.getRow ().getWorld ().worldIndex;
						// The score updates immediately, but the world change is raised only once
						// an island of another world is stuck.
						if (newIndex != actualWorldIndex) {
							onWorldChanging (st.getRow ().getWorld ());
						}
					} else if (!currentSpecialWorld.hasMoreIslands()) {
						// With no islands left in the special world, the train runs to the end of
						// the road; handleTrainPassedLine then calls handleSwitchWorld(0), which
						// returns to normal gameplay.
						specialSpeedUp (null, 0);
					} else {
						nextLen = getNextLen ();
					}
				} else {
					//"punching" portal and handling world switch gameplay
					IslandPortal iport = (IslandPortal)st;
					iport.punchPortal ();
					portaledIsland = iport;
					specialSpeedUp (iport.portal.transform,iport.specialWorldIndex);
				}
			} else if (hadTutorial && (int)currentPoints == 0 && Time.time - pressTime < pressDelta) {
				currentLines.removeLastLine ();
			} else {
				handleDiedNotSticked (active);
			}
		} 
	}

	//just increasing speed at the start of special gameplay or at the end of it
	protected void specialSpeedUp(Transform portal, int worldToS) {
		Debug.Log ("Final speed up from special"+Time.time);
		if (portal != null) {
			currentLines.addStaticLine (portal.position);
		}

		worldToSwitch = worldToS;
		currentState = EnvironmentState.WORLD_SWITCH_BACK;
		currentTrain.finalSpeedUp ();
	}

	public void resumeCar() {
		currentTrain.start ();
	}

	//switching world from normal gameplay to special gameplay
	protected void handleSwitchWorld(int specialInd) {
		Debug.Log ("World switch "+Time.time);
		//hiding portal in animation
		if (portaledIsland != null) {
			portaledIsland.hidePortal ();
			portaledIsland = null;
		}
		currentTrain.pause ();
		stopWorlds ();
		currentState = EnvironmentState.WORLD_SWITCH;
		gameEngine.playBonus ();
		//scheduling blinking and world switch
		StartCoroutine (scheduledShowBlink (0.3f, specialInd));
	}

	IEnumerator scheduledShowBlink(float time,int specialInd) {
		yield return new WaitForSeconds (time);
		gameEngine.showBlink ();
		StartCoroutine (scheduledSwitchSpecialWorld (specialInd, switchSpecialTimeout));
	}

	IEnumerator scheduledSwitchSpecialWorld(int specialWorldIndex, float timeout) {
		yield return new WaitForSeconds (timeout);
		if (isNormalGameplay()) {
			showSpecialWorld (specialWorldIndex);
		} else {
			backFromSpecialWorld ();
		}
	}

	/// <summary>
	/// Special lines are cleared before currentLines points back to normalLines. The train is
	/// re-placed at once, accepts input after 0.15 s and starts moving after 0.5 s.
	/// </summary>
	protected void backFromSpecialWorld() {
		gameplayType = GameplayType.NORMAL;
		if (cloudsContainer != null) {
			cloudsContainer.start ();
		}
		startWorlds ();
		currentLines.clear ();
		currentLines = normalLines;
		// Drops the newest normal line before the train is placed on the current one.
		currentLines.removeLastLine ();
		currentTrain.resetPosition ();
		currentTrain.placeOnLine (currentLines.getCurrentLine (), getCurrentMoveTime(), false, false);
		currentSpecialWorld.clear ();
		Destroy (currentSpecialWorld.gameObject);
		currentSpecialWorld = null;
		StartCoroutine(scheduledStartCar (0.5f));
		normalLines.setRemovingLinesActive (true);
		gameEngine.playMusic (worlds [actualWorldIndex].levelMusic);
		currentState = EnvironmentState.WORLD_SWITCH;
		// Centres the camera between the next row and the last stuck island.
		gameEngine.focusPosition (getNextIslandCenter (), true);
		StartCoroutine (scheduledStartPlaying (0.15f));
		nextLen = getNextLen ();
	}

	IEnumerator scheduledStartCar(float t) {
		yield return new WaitForSeconds (t);
		currentTrain.start ();
	}

	//switching to special gameplay
	protected void showSpecialWorld(int specialWorldIndex) {
		currentTrain.pause ();
		stopWorlds ();
		if (cloudsContainer != null) {
			cloudsContainer.stop ();
		}
		currentSpecialWorld = ((GameObject)Instantiate (specialWorldsPrefabs [specialWorldIndex].gameObject, specialWorldPosition.position, Quaternion.identity)).GetComponent<FixedWorld> ();
		currentSpecialWorld.transform.parent = specialWorldPosition;
		currentSpecialWorld.gameObject.SetActive (true);
		currentSpecialWorld.init (gameEngine.getTopLeft(), gameEngine.getBottomRight());
		normalLines = currentLines;
		normalLines.setRemovingLinesActive (false);
		currentLines = specialLines;
		currentLines.init (currentSpecialWorld.getFirstLinePosition(), initialLength, this);
		Line ln = currentLines.getCurrentLine ();
		// The special world's first island is colonized along its starting line, as init does for
		// the normal start island.
		currentSpecialWorld.getIsland (0).setColonized (ln.trackStart.position, ln.trackEnd.position, ln.getRoadWidth() + hideDecsMargin);
		gameEngine.focusPosition (currentSpecialWorld.transform.position, true);
		gameEngine.playMusic (currentSpecialWorld.levelMusic);
		currentTrain.resetPosition ();
		currentTrain.placeOnLine (currentLines.getCurrentLine (), getCurrentMoveTime(), true, false);
		currentState = EnvironmentState.WORLD_SWITCH;
		gameplayType = GameplayType.SPECIAL_WORLD;

		// Input resumes after 0.15 s, but the car starts only after 0.3 s.
		StartCoroutine (scheduledStartPlaying (0.15f));
		StartCoroutine (scheduledStartCar (0.3f));
		nextLen = getNextLen ();
	}

	IEnumerator scheduledStartPlaying(float time) {
		yield return new WaitForSeconds (time);
		// Only switch states are promoted, so a loss, ENDED or tutorial reached in the meantime is
		// not overwritten.
		if (currentState == EnvironmentState.WORLD_SWITCH || currentState == EnvironmentState.WORLD_SWITCH_BACK) {
			Debug.Log ("Scheduled staert playing "+Time.time);
			currentState = EnvironmentState.PLAYING;
		}
	}

	public int getCurrentPoints() {
		return (int)currentPoints;
	}

	public Vector3 getNextIslandCenter() {
		if (isNormalGameplay ()) {
			// Midpoint between the next row and the last stuck island, or between the special
			// world's next and previous islands.
			return 0.5f * (islandsContainer.getNextRow ().getPosition () + islandsContainer.getPrevSticked ().transform.position);
		} else {
			return 0.5f * (currentSpecialWorld.getNextIslandPos () + currentSpecialWorld.getPrevIslandPos ());
		}
	}


	//analyzing what we should do if we've not hit the next island
	public void handleRoadHitedObstacle(Line currentLine) {
		handleDiedNotSticked (currentLine);
	}

	/// <summary>
	/// Does not change state; the train speeds up to the failed line and the engine is told where
	/// the line started.
	/// </summary>
	protected void handleDiedNotSticked(Line currentLine) {
		islandsContainer.getPrevSticked ().activateColliders ();
		currentTrain.finalSpeedUp ();
		currentLine.handleLost ();
		lineToClear = currentLine;
		gameEngine.onLineNotSticked (currentLine.trackStart);
	}


	protected void increaseSpeed() {
		// The index moves at most one step per stick and never past the last entry.
		if ((int)currentPoints >= modifsScore [currentModifIndex] && currentModifIndex < modifsScore.Length-1) {
			currentModifIndex++;
		}
		currentSpeed += speedModifs [currentModifIndex];
	}

	/// <summary>
	/// Island colliders sit on a child or a grandchild of the Island object. If the parent has no
	/// Island, the grandparent's component is returned and may be null.
	/// </summary>
	protected Island checkStick(Vector3 position) {
		Collider2D col = Physics2D.OverlapPoint (position,islandsMask);
		if (col != null) {
			Island col_i = col.transform.parent.GetComponent<Island> ();
			if (col_i != null) {
				return col_i;
			} else {
				return col.transform.parent.parent.GetComponent<Island> ();
			}
		} 
		return null;
	}

	protected World getCurrentWorld() {
		return worlds [currentWorldIndex];
	}

	public World getWorldForStart() {
		return islandsContainer.getPrevSticked ().getRow ().getWorld ();
	}

	protected bool isPlaying() {
		return currentState == EnvironmentState.PLAYING;
	}

	public int getStartWorldIndex() {
		return startWorldIndex;
	}

	public void handlePaused(bool paused) {
		if (paused) {
			currentTrain.stop ();
		} else {
			currentTrain.start ();
		}
	}
		

	/// <summary>
	/// Used to resume after a loss: the failed line goes first so the new train is placed on the
	/// last good line. Then the old train is destroyed, the state returns to PLAYING and the worlds
	/// restart.
	/// </summary>
	public void setNewCar(Train train) {
		Debug.Log ("Setting new car "+Time.time);
		if (lineToClear != null) {
			Debug.Log ("Removing last line "+Time.time);
			currentLines.handleLineLost (lineToClear);
			lineToClear.clear ();
			Destroy (lineToClear.gameObject);
			lineToClear = null;
		}
		if (currentTrain != null) {
			Destroy (currentTrain.gameObject);
        }
		currentTrain = train;
		currentTrain.transform.parent = transform;
		currentTrain.init (this);
		currentTrain.placeOnLine (currentLines.getCurrentLine (), getCurrentMoveTime(), true, false);
		currentState = EnvironmentState.PLAYING;
		startWorlds ();
    }

    public World getPlayableWorld() {
        return worlds[actualWorldIndex];
    }

	/// <summary>
	/// The world indices are set before initWorld. The islands container is initialized before
	/// getPrevSticked and getNextLen read from it, and the train is placed only after the lines
	/// exist.
	/// </summary>
	public void init(GameEngine gameE, int currentWorldInd = 0) {
		gameEngine = gameE;
		currentTrain = gameEngine.createCurrentTrain ();
		currentTrain.transform.parent = transform;
		currentLines.init (currentLines.transform.position, initialLength, this);
		currentWorldIndex = currentWorldInd;
		startWorldIndex = currentWorldIndex;
		actualWorldIndex = currentWorldIndex;
		initWorld (gameEngine.getTopLeft(), gameEngine.getBottomRight());
		getCurrentWorld ().activateStartIsland ();
		gameEngine.setBackgroundColor (getCurrentWorld().backgroundColor);
		turnRainAndClouds (worlds[currentWorldIndex]);
		List<ScoreNote> scNotes = gameEngine.getScoreNotes ();
		islandsContainer.setScores (scNotes);
		islandsContainer.init (getCurrentWorld().islandsGenerator, gameEngine.getTopLeft(), gameEngine.getBottomRight());
		Line active = currentLines.getCurrentLine ();
		islandsContainer.getPrevSticked ().setColonized (active.trackStart.position, active.trackEnd.position, active.getRoadWidth () + hideDecsMargin); 
		nextLen = getNextLen ();
		currentTrain.init (this);
		currentTrain.placeOnLine (currentLines.getCurrentLine (), getCurrentMoveTime(), true, false);
		cloudsContainer.init (gameEngine.getTopLeft(), gameEngine.getBottomRight(), getCurrentWorld().cloudsPrefabs, UnityEngine.Random.value < 0.5f, getCurrentWorld().hasClouds);
		startTime = Time.time;
		currentState = EnvironmentState.PLAYING;
	}

	protected void focusObstacle(SeaObstacle obst) {
		focusedObstacle = obst;
		// The obstacle moves to the tutorial layer; defocusObstacle later restores obstacleLayer.
		GameEngine.SetLayerRecursively (obst.gameObject, GameEngine.tutorialLayer);
	}

	protected void defocusObstacle() {
		if (focusedObstacle != null) {
			GameEngine.SetLayerRecursively (focusedObstacle.gameObject, GameEngine.obstacleLayer);
			focusedObstacle = null;
		}
	}

	/// <summary>
	/// From PLAYING this is the tutorial's first entry and marks hadTutorial. On later calls the
	/// previous tutorial line is removed before a new one starts in the given direction.
	/// </summary>
	public void setRotatingToNextIsland(bool left, int layer) {
		if (currentState == EnvironmentState.PLAYING) {
			islandsContainer.getNextIsland ().setModelLayer (layer);
			hadTutorial = true;
		} else {
			currentLines.removeLastLine ();
		}
		tutorialDirection = left;
		currentLines.startNewLine (nextLen, tutorialDirection);
		GameEngine.SetLayerRecursively (currentLines.getCurrentLine().lineModel.gameObject, GameEngine.tutorialLayer);
		GameEngine.SetLayerRecursively (currentLines.getCurrentLine().glow.gameObject, GameEngine.tutorialLayer);
		startRotatitngTime = Time.time;
		currentState = EnvironmentState.TUTORIAL;
		switchedDir = false;
	}

	protected void handleTutorial() {
		// The line waits rotateTutDelta (0.5 s) before it starts to swing.
		if (Time.time - startRotatitngTime > rotateTutDelta && currentLines.hasActiveLine()) {
			currentLines.moveActive (tutorialDirection, tutorialSpeed);
			Line active = currentLines.getCurrentLine ();
			Island st = checkStick (active.trackEnd.position);
			if (st != null && !st.isSticked() && st.canBeSticked()) {
				active.setCanBeDropped (true);
				gameEngine.onCanBeDropped (true);
				if (!switchedDir) {
					float dist = Vector2.Distance (active.trackEnd.position, st.getDestPosition ());
					// Stops when within stickDelta, or when the distance starts to grow while
					// under 1 unit, meaning the closest point has just been passed. prevDist
					// carries over from the previous call.
					if ((dist < stickDelta) || ((dist > prevDist) && (dist < 1f))) {
						switchedDir = true;
						currentState = EnvironmentState.TUTORIAL_WAIT;
						StartCoroutine (scheduledSwitchTutorial (0.7f));
					}
					prevDist = dist;
				}
			} else {
				active.setCanBeDropped (false);
				gameEngine.onCanBeDropped (false);
			}
		}
	}

	IEnumerator scheduledSwitchTutorial(float t) {
		// The finger is hidden at once. The direction switch happens only if the state is still
		// TUTORIAL_WAIT after the delay.
		gameEngine.guiController.autoTutorial.fingers [tutorialDirection ? 0 : 1].hide ();
		yield return new WaitForSeconds (t);
		if (currentState == EnvironmentState.TUTORIAL_WAIT) {
			gameEngine.switchTutorial (!tutorialDirection);
		}
	}

	public void endAutotutorial() {
		currentState = EnvironmentState.PLAYING;
		// With two lines, the second one is the tutorial's swinging line and is removed.
		if (currentLines.getLinesNumber () == 2) {
			currentLines.removeLastLine ();
		}
		islandsContainer.getNextIsland ().setNormalLayer ();
	}

	public float getPlayTime() {
		return Time.time - startTime;
	}

	public Train getCurrentCar() {
		return currentTrain;
	}

	/// <summary>
	/// The distance from the current line's end to the next island's destination point sets the
	/// length of the next line.
	/// </summary>
	protected float getNextLen() {
		Island nextIsland = null;
		if (gameplayType == GameplayType.NORMAL) {
			nextIsland = islandsContainer.getNextIsland ();
		} else {
			nextIsland = currentSpecialWorld.getNextIsland ();
		}
		Line currentLine = currentLines.getCurrentLine ();
		return Vector3.Distance (nextIsland.getDestPosition (), currentLine.trackEnd.position);
	}
}

/// <summary>
/// Pairs a name and a score with a BalloonType; CompareTo orders notes by ascending score.
/// </summary>
public class ScoreNote : IComparable {
	public string name;
	public int score;
	public BalloonType type;

	public ScoreNote(string nn, int scr, BalloonType tt) {
		name = nn;
		score = scr;
		type = tt;
	}

	//comparison needed for ascending order by score
	public int CompareTo(object obj) {
		ScoreNote side = obj as ScoreNote;
		return score.CompareTo (side.score);
	}
}

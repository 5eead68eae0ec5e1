/*
 * Checks the game's behaviour headless, frame by frame. Play sets up a run, Frames feeds fixed
 * 1/30 s frames with or without a touch, and each test then reads the scene through
 * Object.FindObjectsOfType, the GUI's labels and panels, and the environment's getters. Time,
 * loaded scenes and the touch list live in EngineLoop's static state, which every test drives only
 * through these helpers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

//one test for each job of the game, through GameEngine started in the game scene
public class JobTests {

	/// <summary>
	/// Projects p onto the segment from trackStart to trackEnd, clamps the fraction to [0, 1] and
	/// measures in the x-y plane only: a = (0, 0), b = (0, 4), p = (1, 6) gives a fraction of 1.5,
	/// clamped to 1, so the nearest point is (0, 4) and the distance is about 2.24.
	/// </summary>
	static float distanceToRoad(Vector3 p, Line road) {
		Vector3 a = road.trackStart.position, b = road.trackEnd.position;
		float t = Mathf.Clamp01(Vector3.Dot(p - a, b - a) / Vector3.Dot(b - a, b - a));
		return Vector2.Distance(p, a + (b - a) * t);
	}

	[Fact]
	public void loadingScreenCountsUpThenOpensTheGame() {
		// Loads the loading scene itself, as Program.Main does, instead of going through Play.
		EngineLoop.Reset();
		GameScene.register();
		EngineLoop.LoadScene(0);
		SpriteText label = Object.FindObjectsOfType<StartScene>()[0].progressLab;
		List<int> shownValues = new List<int>();
		List<float> times = new List<float>();
		// Stops once a GameEngine exists, with 5 s of game time as a bound.
		while (Object.FindObjectsOfType<GameEngine>().Length == 0 && Time.time < 5) {
			Frames.step(null);
			// The label reads like "42%"; only changed values are recorded, each with the time it
			// first showed.
			int value = int.Parse(label.Text.TrimEnd('%'));
			if (shownValues.Count == 0 || shownValues.Last() != value) {
				shownValues.Add(value);
				times.Add(Time.time);
			}
		}
		int at90 = shownValues.IndexOf(90);
		Assert.Equal(0, shownValues[0]);
		// At least six distinct values before 90 means the count went up gradually; if 90 never
		// showed, IndexOf gives -1 and this fails.
		Assert.True(at90 > 5);
		for (int i = 1; i < shownValues.Count; i++) {
			Assert.True(shownValues[i] > shownValues[i - 1]);
		}
		//at 90% the label steps on by one every 0.3 s while the scene activates
		Assert.Equal(new[] { 90, 91, 92 }, shownValues.Skip(at90));
		Assert.True(times[at90 + 1] - times[at90] >= 0.3f);
		Assert.Empty(Object.FindObjectsOfType<StartScene>());
		// One more frame is stepped before an Environment is expected.
		Frames.step(null);
		Assert.Single(Object.FindObjectsOfType<Environment>());
	}

	[Fact]
	public void runStartsOnTheStartIslandOfTheCarsWorld() {
		Play p = new Play(1, true);
		World world = p.env.getPlayableWorld();
		Assert.Equal(p.engine.carPrefab.startingWorldIndex, world.worldIndex);
		Assert.True(p.env.islandsContainer.getPrevSticked().isSticked());
		Assert.True(world.startIsland.activeSelf);
		//the start row and 5 rows ahead, water strips between them
		Assert.Equal(6, p.count<IslandsRow>());
		Assert.Equal(5, p.count<WaterScript>());
		//the start road, and the auto tutorial's road unfolding from it
		Assert.Equal(2, p.env.currentLines.getLinesNumber());
		// The car must sit within 0.01 of the start road.
		Assert.True(distanceToRoad(p.env.getCurrentCar().transform.position, p.env.currentLines.getPrevLine()) < 0.01f);
		Assert.NotEmpty(Object.FindObjectsOfType<Cloud>());
		Assert.Equal(world.backgroundColor, p.engine.followCamera.GetComponent<Camera>().backgroundColor);
		SoundEngine sound = SoundEngine.getInstance();
		// startRun passed the world's levelMusic to playMusic, so that clip is the one playing.
		Assert.Same(sound.musicClips[(int)world.levelMusic], sound.musicSource.clip);
		Assert.True(sound.musicSource.isPlaying);
	}

	[Fact]
	public void holdingASideUnfoldsARoadFromTheLastEndTowardsThatSide() {
		// The same checks run for each side, each on a new Play.
		foreach (bool left in new[] { true, false }) {
			Play p = new Play(1);
			Line start = p.env.currentLines.getCurrentLine();
			// Began reaches handlePress through handleTouchBegan; the road it makes is the new
			// current line.
			Frames.step(Frames.touchAt(left, TouchPhase.Began));
			Line road = p.env.currentLines.getCurrentLine();
			Assert.True(road.isActive());
			for (int i = 0; i < 20; i++) {
				Frames.step(Frames.touchAt(left, TouchPhase.Stationary));
			}
			// The new road starts within one road width of the start road's end.
			Assert.True(Vector3.Distance(road.trackStart.position, start.trackEnd.position) <= road.getRoadWidth() + 0.01f);
			// After 20 held frames (about 0.67 s) the end must be more than 1 unit to the held
			// side.
			float sideways = road.trackEnd.position.x - start.trackEnd.position.x;
			Assert.True(left ? sideways < -1 : sideways > 1);
			Assert.False(p.canDrop);
			// stateColors[1] while the road cannot be dropped yet, stateColors[0] once it can.
			Assert.Equal(road.stateColors[1], road.glow.color);
			// Holds for at most 90 more frames (3 s) until the drop panel shows.
			for (int i = 0; i < 90 && !p.canDrop; i++) {
				Frames.step(Frames.touchAt(left, TouchPhase.Stationary));
			}
			Assert.True(p.canDrop);
			Assert.Equal(road.stateColors[0], road.glow.color);
			Assert.True(Vector2.Distance(road.trackEnd.position, p.nextIsland.getDestPosition()) < p.nextIsland.getWidth());
		}
	}

	[Fact]
	public void droppingOnTheIslandSticksTheRoadScoresAndSpeedsUp() {
		Play p = new Play(1);
		Island from = p.env.islandsContainer.getPrevSticked();
		Island target = p.nextIsland;
		int decorations = p.count<Decoration>();
		Vector3 camera = p.engine.followCamera.transform.position;
		Assert.True(p.buildRoad());
		Assert.False(p.canDrop);
		float firstSpeed = p.turnSpeed;
		Assert.True(p.env.currentLines.getCurrentLine().isSticked());
		Assert.True(target.isSticked());
		Assert.Equal(1, p.env.getCurrentPoints());
		Assert.Equal("1", p.gui.scoreLabel.Text);
		Assert.Same(target, p.env.islandsContainer.getPrevSticked());
		Assert.True(Play.shown(target.stickedPanel));
		Assert.True(p.count<Decoration>() > decorations);
		Frames.run(1f);
		Vector3 focus = p.env.getNextIslandCenter();
		// At FollowCamera's default followSpeed of 3 and 1/30 s frames, each LateUpdate closes a
		// tenth of the gap, so 30 frames leave about 0.9^30, roughly 4%, well under the half asked
		// for.
		Assert.True(Vector2.Distance(p.engine.followCamera.transform.position, focus) < Vector2.Distance(camera, focus) / 2);
		Assert.True(p.buildRoad());
		// The first road's turn speed is compared with the second's.
		Assert.True(p.turnSpeed > firstSpeed);
		Assert.NotSame(from, target);
	}

	[Fact]
	public void carFollowsTheStuckRoadsAndCollectsCoins() {
		Play p = new Play(23);
		List<Line> roads = new List<Line> { p.env.currentLines.getCurrentLine() };
		HashSet<Line> driven = new HashSet<Line>();
		Transform car = p.env.getCurrentCar().transform;
		Coin flying = null;
		// Builds up to 12 roads, stepping up to 20 frames after each, and stops once a coin is
		// taken.
		for (int i = 0; i < 12 && flying == null; i++) {
			Assert.True(p.buildRoad());
			roads.Add(p.env.currentLines.getCurrentLine());
			for (int f = 0; f < 20 && flying == null; f++) {
				int coins = p.env.getCurrentCoins();
				Frames.step(null);
				// Every frame the car must lie within 0.01 of one of the roads built so far.
				Line road = roads.Find(r => r != null && distanceToRoad(car.position, r) < 0.01f);
				Assert.NotNull(road);
				driven.Add(road);
				if (p.env.getCurrentCoins() > coins) {
					// The taken coin is the one that no longer reports canBeConsumed.
					flying = Object.FindObjectsOfType<Coin>().First(c => !c.canBeConsumed());
				}
			}
		}
		Assert.True(driven.Count > 2);
		Assert.NotNull(flying);
		Assert.Equal(p.env.getCurrentCoins().ToString(), p.gui.coinsLabel.Text);
		float distance = Vector3.Distance(flying.transform.position, car.position);
		Frames.step(null);
		// Coin.Update moves it from where it was taken towards the car; at the default flySpeed of
		// 3 it arrives after 1/3 s, about 10 frames, and is then handed to its island.
		Assert.True(Vector3.Distance(flying.transform.position, car.position) < distance);
		p.waitFor(() => !flying.gameObject.activeInHierarchy, 1f);
		Assert.False(flying.gameObject.activeInHierarchy);
	}

	[Fact]
	public void releasingOverTheSeaBreaksTheRoadAndLosesTheRun() {
		Play p = new Play(1);
		Assert.True(p.buildRoad());
		// A short hold after a stuck road ends short of the next island, so its release breaks the
		// road.
		p.hold(true, 0.3f);
		Line broken = p.env.currentLines.getCurrentLine();
		Assert.False(broken.isActive() || broken.isSticked());
		Assert.False(broken.lineModel.gameObject.activeSelf);
		// The broken road falls apart into Rigidbody pieces named roadPiece.
		Assert.Contains(Object.FindObjectsOfType<Rigidbody>(), r => r.name.StartsWith("roadPiece"));
		Train car = p.env.getCurrentCar();
		p.waitFor(() => Play.shown(p.gui.lostPanel), 10f);
		Assert.True(Play.shown(p.gui.lostPanel));
		// The run scored 1 before losing, and onLost raised the best score to it.
		Assert.Equal("1", p.gui.bestLabel.Text);
		Assert.True(car.explode.activeSelf);
		Transform wheel = car.carModel.toDestroyParts[0];
		Assert.NotNull(wheel.GetComponent<Rigidbody>());
		// The wheel leaves the car and hangs under the environment with its own Rigidbody.
		Assert.Same(p.env.transform, wheel.parent);
	}

	static int named(string name) {
		// Counts transforms with exactly that name, such as the "(Clone)" names that Instantiate
		// gives.
		return Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
	}

	[Fact]
	public void seaGoesOnAndTheNextWorldStartsAfterTheWorldsIslands() {
		Play p = new Play(1);
		World first = p.env.getPlayableWorld();
		float startRow = p.env.islandsContainer.getPrevSticked().transform.position.y;
		float firstWater = Object.FindObjectsOfType<WaterScript>().Min(w => w.transform.position.y);
		p.playUntil(() => p.env.getPlayableWorld() != first, 10);
		World second = p.env.getPlayableWorld();
		Assert.Same(p.env.worlds[1], second);
		Assert.Same(second, p.nextIsland.getRow().getWorld());
		Assert.Equal(second.backgroundColor, p.engine.followCamera.GetComponent<Camera>().backgroundColor);
		Assert.Same(SoundEngine.getInstance().musicClips[(int)MusicType.LEVEL2], SoundEngine.getInstance().musicSource.clip);
		// Social.reported holds each ReportProgress call; onNewWorldSticked reports 100 for the
		// world left.
		Assert.Contains(new KeyValuePair<string, double>(first.getCompletedAchievementId(), 100), Social.reported);
		// setRain destroys any earlier rain at once, so a single instance remains.
		Assert.Equal(1, named("rain(Clone)"));
		//rows and water behind were removed, new rows lie ahead
		Assert.True(Object.FindObjectsOfType<IslandsRow>().Min(r => r.transform.position.y) > startRow);
		Assert.True(Object.FindObjectsOfType<WaterScript>().Min(w => w.transform.position.y) > firstWater);
		// Rows reach more than 5 units above the camera's top marker.
		Assert.True(Object.FindObjectsOfType<IslandsRow>().Max(r => r.transform.position.y) > p.engine.followCamera.topPoint.position.y + 5);
	}

	[Fact]
	public void obstaclesGlowShipsCrossAndTheFirstObstacleStopsTheCar() {
		Play p = new Play(1);
		p.playUntil(() => Play.shown(p.gui.obstacleTutorials[0]) || Play.shown(p.gui.obstacleTutorials[1]), 8);
		bool left;
		Assert.True(p.nextIsland.hasObstacle(out left));
		SeaObstacle obstacle = p.nextIsland.getObstacle();
		Assert.True(Play.shown(p.gui.signs[left ? 0 : 1]));
		Assert.True(Play.shown(p.gui.obstacleTutorials[left ? 0 : 1]));
		// The obstacle in the tutorial sits on GameEngine.tutorialLayer.
		Assert.Equal(GameEngine.tutorialLayer, obstacle.gameObject.layer);
		Transform car = p.env.getCurrentCar().transform;
		Vector3 stopped = car.position;
		HashSet<bool> glow = new HashSet<bool>();
		// Over 45 frames (1.5 s) the glow panel must be seen both shown and hidden while the car
		// stays put.
		for (int f = 0; f < 45; f++) {
			Frames.step(null);
			glow.Add(Play.shown(obstacle.glowPanel));
		}
		Assert.Equal(2, glow.Count);
		Assert.Equal(stopped, car.position);
		//ships, birds and planes cross the sea
		Ship[] ships = Object.FindObjectsOfType<Ship>().Where(s => !(s is Cloud)).ToArray();
		Samolot plane = Object.FindObjectsOfType<Samolot>().First();
		float[] xs = ships.Select(s => s.transform.position.x).ToArray();
		// The rotor's rotation is recorded to check that it turns later.
		Quaternion rotor = plane.rotor.transform.rotation;
		//a touch ends the tutorial: the car goes on and the obstacle is passed
		Assert.True(p.buildRoad());
		Assert.False(Play.shown(p.gui.obstacleTutorials[left ? 0 : 1]));
		Assert.NotEqual(stopped, car.position);
		// Passing the stopped obstacle counts once and hides it, which also takes down its sign.
		Assert.Equal(1, p.env.getPassedObstacles());
		Assert.True(obstacle.isHidden());
		Assert.False(Play.shown(p.gui.signs[left ? 0 : 1]));
		for (int i = 0; i < ships.Length; i++) {
			Assert.NotEqual(xs[i], ships[i].transform.position.x);
		}
		Assert.NotEqual(rotor, plane.rotor.transform.rotation);
	}

	[Fact]
	public void islandKindsBehaveAsTheirKind() {
		Play p = new Play(3);
		//moving islands move; those that move on stick start when a road sticks
		MovingIsland moving = Object.FindObjectsOfType<MovingIsland>().First(m => !m.moveOnStick && !m.isSticked());
		// An island that moves on stick stays still until a road sticks to it.
		MovingIsland onStick = Object.FindObjectsOfType<MovingIsland>().First(m => m.moveOnStick);
		float x = moving.movingObject.transform.localPosition.x, stickX = onStick.movingObject.transform.localPosition.x;
		Frames.run(0.3f);
		Assert.NotEqual(x, moving.movingObject.transform.localPosition.x);
		Assert.Equal(stickX, onStick.movingObject.transform.localPosition.x);
		Assert.True(p.buildRoad());
		Frames.run(0.3f);
		Assert.NotEqual(stickX, onStick.movingObject.transform.localPosition.x);
		//coined islands carry coins on their spots, coins lie on the path between islands
		IslandCoined coined = Object.FindObjectsOfType<IslandCoined>().First(c => c.GetComponentsInChildren<Coin>().Length > 0);
		Coin[] coins = coined.GetComponentsInChildren<Coin>();
		// Skip(1) drops coinsLocsParent itself, which GetComponentsInChildren lists first; each
		// remaining spot must hold a coin.
		foreach (Transform spot in coined.coinsLocsParent.GetComponentsInChildren<Transform>().Skip(1)) {
			Assert.Contains(coins, c => Vector3.Distance(c.transform.position, spot.position) < 0.01f);
		}
		// Coins more than 0.5 from their parent are the ones on the path between islands.
		Assert.Contains(Object.FindObjectsOfType<Coin>(), c => Vector3.Distance(c.transform.position, c.transform.parent.position) > 0.5f);
		//an island placed outside stays out of the view until the road before it sticks, then slides in
		Island outside = Object.FindObjectsOfType<Island>().First(i => i.placedOutside);
		// An island placed outside starts more than 1 unit sideways from its destination.
		Assert.True(Mathf.Abs(outside.transform.position.x - outside.getDestPosition().x) > 1);
		p.playUntil(() => p.nextIsland == outside, 4);
		Frames.run(0.5f);
		Assert.Equal(outside.getDestPosition(), outside.transform.position);
		//a hiding island takes no road while it is down
		p.playUntil(() => p.env.getCurrentPoints() == 4, 2);
		bool refused = false;
		// Over 120 frames (4 s), whenever a hiding island refuses a road, its first hiding object
		// must be off or its moving part lowered past z 0.1.
		for (int f = 0; f < 120; f++) {
			Frames.step(null);
			foreach (HidingIsland h in Object.FindObjectsOfType<HidingIsland>().Where(h => !h.canBeSticked())) {
				refused = true;
				Assert.True(!h.hidingObjects[0].activeSelf || h.movingPart.localPosition.z > 0.1f);
			}
		}
		Assert.True(refused);
	}

	[Fact]
	public void portalIslandLeadsToTheBonusWorldAndBack() {
		Play p = new Play(2);
		p.playUntil(() => p.nextIsland is IslandPortal, 3);
		IslandPortal portal = (IslandPortal)p.nextIsland;
		Assert.True(portal.hasPortal());
		int points = p.env.getCurrentPoints();
		Triangle[] before = Object.FindObjectsOfType<Triangle>();
		Assert.True(p.buildRoad());
		// The joints that the road to the portal added are the Triangles new since before.
		Triangle[] joints = Object.FindObjectsOfType<Triangle>().Except(before).ToArray();
		Assert.True(portal.portal.sprite.gameObject.activeSelf);
		Line toPortal = p.env.currentLines.getCurrentLine();
		Assert.True(Vector2.Distance(toPortal.trackEnd.position, portal.portal.transform.position) < toPortal.getRoadWidth());
		bool blinked = false;
		// The blink panel shows for only blinkTime, so the flag keeps the sighting while the wait
		// goes on until the bonus world takes over.
		p.waitFor(() => (blinked |= Play.shown(p.gui.blinkPanel)) && !p.env.isNormalGameplay(), 10f);
		Assert.True(blinked);
		p.waitFor(() => !Play.shown(p.gui.blinkPanel), 1f);
		Assert.False(Play.shown(p.gui.blinkPanel));
		FixedWorld bonus = Object.FindObjectsOfType<FixedWorld>().Single();
		Assert.Same(SoundEngine.getInstance().musicClips[(int)MusicType.BONUS], SoundEngine.getInstance().musicSource.clip);
		//its own roads, island to island, then back to the normal world where the run goes on
		p.playUntil(() => bonus == null && p.env.isNormalGameplay(), bonus.islands.Count);
		// The score grows by one for each bonus island and by one more: from 5 points with 4 bonus
		// islands it ends at 10.
		Assert.Equal(points + bonus.islands.Count + 1, p.env.getCurrentPoints());
		//the road to the portal went with its joints, the road to the island stays
		Assert.True(toPortal == null);
		// Of the six new joints, three were destroyed with the road to the portal and three
		// remain.
		Assert.Equal(new[] { 3, 3 }, new[] { joints.Count(t => t == null), joints.Count(t => t != null) });
		Assert.Same(SoundEngine.getInstance().musicClips[(int)p.env.getPlayableWorld().levelMusic], SoundEngine.getInstance().musicSource.clip);
	}

	[Fact]
	public void autoTutorialTurnsTheRoadToTheIslandFromBothSidesUntilATouch() {
		Play p = new Play(1, true);
		Decoration[] fingers = p.gui.autoTutorial.fingers;
		// Left when the next island lies left of the last stuck one.
		bool left = p.nextIsland.getDestPosition().x < p.env.islandsContainer.getPrevSticked().getDestPosition().x;
		// fingers[0] is the left finger and fingers[1] the right, as switchTutorial uses them.
		Assert.True(fingers[left ? 0 : 1].sprite.gameObject.activeSelf);
		Assert.False(fingers[left ? 1 : 0].sprite.gameObject.activeSelf);
		Vector3 car = p.env.getCurrentCar().transform.position;
		p.waitFor(() => p.canDrop, 4f);
		Assert.True(p.canDrop);
		Line first = p.env.currentLines.getCurrentLine();
		// Once the first road can be dropped, the tutorial switches to the other finger and a new
		// road.
		p.waitFor(() => fingers[left ? 1 : 0].sprite.gameObject.activeSelf, 2f);
		Assert.False(fingers[left ? 0 : 1].sprite.gameObject.activeSelf);
		Line second = p.env.currentLines.getCurrentLine();
		Assert.NotSame(first, second);
		Frames.run(1f);
		// The second road turns from the other side: after a left first road it heads right.
		Assert.True(left ? second.trackEnd.position.x > second.trackStart.position.x : second.trackEnd.position.x < second.trackStart.position.x);
		// The car does not move during the auto tutorial.
		Assert.Equal(car, p.env.getCurrentCar().transform.position);
		//a touch ends it and plays on
		Assert.True(p.buildRoad());
		Assert.False(fingers[0].sprite.gameObject.activeSelf || fingers[1].sprite.gameObject.activeSelf);
		Assert.Equal(2, p.env.currentLines.getLinesNumber());
	}

	[Fact]
	public void pauseStopsTheCarAndResumeStartsIt() {
		Play p = new Play(1);
		Frames.run(0.5f);
		Train car = p.env.getCurrentCar();
		Assert.True(car.engineSource.isPlaying);
		// SendPause delivers OnApplicationPause, which GameEngine passes to
		// environment.handlePaused.
		EngineLoop.SendPause(true);
		Assert.False(car.engineSource.isPlaying);
		EngineLoop.SendPause(false);
		Assert.True(car.engineSource.isPlaying);
		Vector3 pos = car.transform.position;
		Frames.run(0.3f);
		Assert.NotEqual(pos, car.transform.position);
	}

	[Fact]
	public void afterLosingATouchContinuesWithANewCarOrStartsANewRun() {
		Play p = new Play(1);
		Assert.True(p.buildRoad());
		Assert.True(p.buildRoad());
		Line lastStuck = p.env.currentLines.getCurrentLine();
		p.lose();
		Train oldCar = p.env.getCurrentCar();
		Frames.touch(true, 0.1f);
		Assert.False(Play.shown(p.gui.lostPanel));
		// A left touch on the lost screen gives a new car; the old one compares equal to null
		// because it was destroyed.
		Assert.True(oldCar == null);
		Assert.Same(lastStuck, p.env.currentLines.getCurrentLine());
		// The roads stay: the start road and the two stuck ones.
		Assert.Equal(3, p.env.currentLines.getLinesNumber());
		Assert.True(p.buildRoad());
		// The score goes on from 2 to 3 with the new car.
		Assert.Equal(3, p.env.getCurrentPoints());
		p.playUntil(() => p.env.getCurrentCoins() > 0, 10);
		p.lose();
		Environment oldRun = p.env;
		Frames.touch(false, 0.1f);
		// A right touch destroys the old environment and startRun builds a new one.
		Assert.True(oldRun == null);
		Assert.NotSame(oldRun, p.env);
		Assert.Equal(0, p.env.getCurrentPoints());
		Assert.Equal("0", p.gui.scoreLabel.Text);
		Assert.Equal("0", p.gui.coinsLabel.Text);
		Assert.False(Play.shown(p.gui.lostPanel));
		Assert.True(p.buildRoad());
	}

	[Fact]
	public void scoreBalloonsFloatOnTheirIslandsAndAreReleased() {
		Play p = new Play(1);
		// ScoreBallon.init writes the name, a space and the score, as in "Eve 3".
		ScoreBallon eve = Object.FindObjectsOfType<ScoreBallon>().Single(b => b.label.Text == "Eve 3");
		p.playUntil(() => p.env.getCurrentPoints() == 2, 2);
		// At 2 points the next island is the third, which carries the balloon with score 3.
		Assert.Same(p.nextIsland.transform, eve.transform.parent);
		ScoreBallon ann = Object.FindObjectsOfType<ScoreBallon>().Single(b => b.label.Text == "Ann 6");
		Assert.True(p.buildRoad());
		Frames.run(2.5f);
		// 2.5 s after its island is passed, Eve's balloon is gone, past the default releaseTime of
		// 2 s; Ann's, at 6, is still ahead.
		Assert.True(eve == null);
		Assert.False(ann == null);
		//a lost run's score is the next run's best balloon
		p.lose();
		Frames.touch(false, 0.1f);
		// getScoreNotes adds "Best" once the best score is above 0.
		Assert.Contains(Object.FindObjectsOfType<ScoreBallon>(), b => b.label.Text == "Best 3");
	}

	[Fact]
	public void progressFiguresForTheScreens() {
		Play p = new Play(1);
		bool onLeft;
		Assert.Equal(8, p.env.getLeftScore(out onLeft));
		Assert.True(onLeft);
		Assert.Same(p.env.worlds[1], p.env.getNextWorld());
		p.lose();
		Frames.touch(true, 0.1f);
		int lefts = 1;
		for (int i = 0; i < 2; i++) {
			lefts += p.side() ? 1 : 0;
			Assert.True(p.buildRoad());
		}
		Assert.Equal(6, p.env.getLeftScore(out onLeft));
		Assert.Equal(2, p.env.getCurrentPoints());
		Assert.Equal(new[] { lefts, 3 - lefts }, p.env.getLineTypes());
		// Play time equals game time less one frame, to three decimals.
		Assert.Equal(Time.time - Frames.frameTime, p.env.getPlayTime(), 3);
		Assert.Equal(0, p.env.getPassedObstacles());
		Assert.Equal(0, p.env.getCurrentCoins());
	}

	[Fact]
	public void seaLives() {
		Play p = new Play(1);
		Cloud cloud = Object.FindObjectsOfType<Cloud>().First();
		float x = cloud.transform.position.x;
		WaterScript[] waters = Object.FindObjectsOfType<WaterScript>();
		float[] offsets = waters.Select(w => w.getCurrentOffset()).ToArray();
		Frames.run(1f);
		Assert.NotEqual(x, cloud.transform.position.x);
		// At least one water strip's offset must have changed.
		Assert.Contains(waters, w => w.getCurrentOffset() != offsets[System.Array.IndexOf(waters, w)]);
		p.playUntil(() => !cloud.gameObject.activeInHierarchy, 6);
		//broken road pieces and the car's parts splash into the water
		p.hold(true, 0.3f);
		Rigidbody[] pieces = Object.FindObjectsOfType<Rigidbody>().Where(r => r.name.StartsWith("roadPiece")).ToArray();
		int splashes = 0;
		// The largest splash count seen is kept, as splashes may be gone before the pieces all
		// are.
		p.waitFor(() => (splashes = System.Math.Max(splashes, named("splash(Clone)"))) > 0 && pieces.All(r => !r.gameObject.activeSelf), 2f);
		Assert.True(splashes > 0);
		Assert.All(pieces, r => Assert.False(r.gameObject.activeSelf));
		Transform wheel = p.env.getCurrentCar().carModel.toDestroyParts[0];
		p.waitFor(() => Play.shown(p.gui.lostPanel), 10f);
		bool splashAtWheel = false;
		for (int f = 0; f < 30; f++) {
			Frames.step(null);
			// A splash must appear within 0.001 of the wheel's position in one of the 30 frames.
			splashAtWheel |= Object.FindObjectsOfType<Transform>().Any(t => t.name == "splash(Clone)" && Vector3.Distance(t.position, wheel.position) < 0.001f);
		}
		Assert.True(splashAtWheel);
	}
}

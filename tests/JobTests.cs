using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

//one test for each job of the game, through GameEngine started in the game scene
public class JobTests {

	static bool shown(UIPanel panel) {
		return panel.gameObject.activeSelf;
	}

	static float distanceToRoad(Vector3 p, Line road) {
		Vector3 a = road.trackStart.position, b = road.trackEnd.position;
		float t = Mathf.Clamp01(Vector3.Dot(p - a, b - a) / Vector3.Dot(b - a, b - a));
		return Vector2.Distance(p, a + (b - a) * t);
	}

	[Fact]
	public void loadingScreenCountsUpThenOpensTheGame() {
		EngineLoop.Reset();
		GameScene.register();
		EngineLoop.LoadScene(0);
		SpriteText label = Object.FindObjectsOfType<StartScene>()[0].progressLab;
		List<int> shownValues = new List<int>();
		List<float> times = new List<float>();
		while (Object.FindObjectsOfType<GameEngine>().Length == 0 && Time.time < 5) {
			Frames.step(null);
			int value = int.Parse(label.Text.TrimEnd('%'));
			if (shownValues.Count == 0 || shownValues.Last() != value) {
				shownValues.Add(value);
				times.Add(Time.time);
			}
		}
		int at90 = shownValues.IndexOf(90);
		Assert.Equal(0, shownValues[0]);
		Assert.True(at90 > 5);
		for (int i = 1; i < shownValues.Count; i++) {
			Assert.True(shownValues[i] > shownValues[i - 1]);
		}
		//at 90% the label steps on by one every 0.3 s while the scene activates
		Assert.Equal(new[] { 90, 91, 92 }, shownValues.Skip(at90));
		Assert.True(times[at90 + 1] - times[at90] >= 0.3f);
		Assert.Empty(Object.FindObjectsOfType<StartScene>());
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
		Assert.True(distanceToRoad(p.env.getCurrentCar().transform.position, p.env.currentLines.getPrevLine()) < 0.01f);
		Assert.NotEmpty(Object.FindObjectsOfType<Cloud>());
		Assert.Equal(world.backgroundColor, p.engine.followCamera.GetComponent<Camera>().backgroundColor);
		SoundEngine sound = SoundEngine.getInstance();
		Assert.Same(sound.musicClips[(int)world.levelMusic], sound.musicSource.clip);
		Assert.True(sound.musicSource.isPlaying);
	}

	[Fact]
	public void holdingASideUnfoldsARoadFromTheLastEndTowardsThatSide() {
		foreach (bool left in new[] { true, false }) {
			Play p = new Play(1);
			Line start = p.env.currentLines.getCurrentLine();
			Frames.step(Frames.touchAt(left, TouchPhase.Began));
			Line road = p.env.currentLines.getCurrentLine();
			Assert.True(road.isActive());
			for (int i = 0; i < 20; i++) {
				Frames.step(Frames.touchAt(left, TouchPhase.Stationary));
			}
			Assert.True(Vector3.Distance(road.trackStart.position, start.trackEnd.position) <= road.getRoadWidth() + 0.01f);
			float sideways = road.trackEnd.position.x - start.trackEnd.position.x;
			Assert.True(left ? sideways < -1 : sideways > 1);
			Assert.False(p.canDrop);
			Assert.Equal(road.stateColors[1], road.glow.color);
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
		float firstSpeed = p.turnSpeed;
		Assert.True(p.env.currentLines.getCurrentLine().isSticked());
		Assert.True(target.isSticked());
		Assert.Equal(1, p.env.getCurrentPoints());
		Assert.Equal("1", p.gui.scoreLabel.Text);
		Assert.Same(target, p.env.islandsContainer.getPrevSticked());
		Assert.True(shown(target.stickedPanel));
		Assert.True(p.count<Decoration>() > decorations);
		Frames.run(1f);
		Vector3 focus = p.env.getNextIslandCenter();
		Assert.True(Vector2.Distance(p.engine.followCamera.transform.position, focus) < Vector2.Distance(camera, focus) / 2);
		Assert.True(p.buildRoad());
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
		for (int i = 0; i < 12 && flying == null; i++) {
			Assert.True(p.buildRoad());
			roads.Add(p.env.currentLines.getCurrentLine());
			for (int f = 0; f < 20 && flying == null; f++) {
				int coins = p.env.getCurrentCoins();
				Frames.step(null);
				Line road = roads.Find(r => r != null && distanceToRoad(car.position, r) < 0.01f);
				Assert.NotNull(road);
				driven.Add(road);
				if (p.env.getCurrentCoins() > coins) {
					flying = Object.FindObjectsOfType<Coin>().First(c => !c.canBeConsumed());
				}
			}
		}
		Assert.True(driven.Count > 2);
		Assert.NotNull(flying);
		Assert.Equal(p.env.getCurrentCoins().ToString(), p.gui.coinsLabel.Text);
		float distance = Vector3.Distance(flying.transform.position, car.position);
		Frames.step(null);
		Assert.True(Vector3.Distance(flying.transform.position, car.position) < distance);
		p.waitFor(() => !flying.gameObject.activeInHierarchy, 1f);
		Assert.False(flying.gameObject.activeInHierarchy);
	}

	[Fact]
	public void releasingOverTheSeaBreaksTheRoadAndLosesTheRun() {
		Play p = new Play(1);
		Assert.True(p.buildRoad());
		p.hold(true, 0.3f);
		Line broken = p.env.currentLines.getCurrentLine();
		Assert.False(broken.isActive() || broken.isSticked());
		Assert.False(broken.lineModel.gameObject.activeSelf);
		Assert.Contains(Object.FindObjectsOfType<Rigidbody>(), r => r.name.StartsWith("roadPiece"));
		Train car = p.env.getCurrentCar();
		p.waitFor(() => shown(p.gui.lostPanel), 10f);
		Assert.True(shown(p.gui.lostPanel));
		Assert.Equal("1", p.gui.bestLabel.Text);
		Assert.True(car.explode.activeSelf);
		Transform wheel = car.carModel.toDestroyParts[0];
		Assert.NotNull(wheel.GetComponent<Rigidbody>());
		Assert.Same(p.env.transform, wheel.parent);
	}
}

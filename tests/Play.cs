using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//a run of the game scene as the program joins it, played as a player watches it
public class Play {

	public readonly GameEngine engine;
	//how fast the last road turned, in degrees a second
	public float turnSpeed;

	/// <summary>
	/// the engine loop is reset before seeding, and the seed is set before the scene loads, so two
	/// plays with one seed lay out the same islands
	/// </summary>
	public Play(int seed, bool firstGame = false) {
		EngineLoop.Reset();
		Random.InitState(seed);
		GameScene.register();
		EngineLoop.LoadScene(1);
		engine = GameEngine.getInstance();
		engine.firstGame = firstGame;
		Frames.step(null);
	}

	public Environment env { get { return engine.environment; } }

	public GUIController gui { get { return engine.guiController; } }

	public bool canDrop { get { return gui.dropPanel.gameObject.activeSelf; } }

	public Island nextIsland { get { return env.islandsContainer.getNextIsland(); } }

	//the side whose road reaches the next island without swinging over its obstacle
	public bool side() {
		bool obstacleLeft;
		// outside normal gameplay there is no island to aim at, so the left side is used
		if (!env.isNormalGameplay()) {
			return true;
		}
		// with an obstacle, the side away from it; otherwise left when the destination lies left
		// of the current end
		return nextIsland.hasObstacle(out obstacleLeft) ? !obstacleLeft : nextIsland.getDestPosition().x < env.getCurrentEnd().x;
	}

	//a road to the next island, pressed once the game takes touches again; true when it scored
	public bool buildRoad() {
		int points = env.getCurrentPoints();
		// hold returns false while the game starts no road, so it is retried every 0.1 s, for at
		// most 100 tries
		for (int tries = 0; !hold(side(), 3f); tries++) {
			Assert.True(tries < 100, "the game took no touch");
			Frames.run(0.1f);
		}
		// errors caught by the loop fail the road that raised them
		Assert.Empty(EngineLoop.exceptions);
		return env.getCurrentPoints() > points;
	}

	//holds until the glow says the road can be dropped, then lets go; false when no road was started
	public bool hold(bool left, float maxHold) {
		Frames.step(Frames.touchAt(left, TouchPhase.Began));
		// a touch that started no road is let go at once, so no touch stays pressed into the next
		// try
		if (!env.currentLines.getCurrentLine().isActive()) {
			Frames.step(Frames.touchAt(left, TouchPhase.Ended));
			return false;
		}
		Vector3 dir = Vector3.zero;
		int frames = 0;
		do {
			Frames.step(Frames.touchAt(left, TouchPhase.Stationary));
			frames++;
			// the angle between the second and third held frames over one frame time, e.g. 3
			// degrees over a 0.02 s frame gives 150
			if (frames == 2) {
				dir = env.currentLines.getCurrentLine().getVector();
			} else if (frames == 3) {
				turnSpeed = Vector3.Angle(dir, env.currentLines.getCurrentLine().getVector()) / Frames.frameTime;
			}
		} while (frames * Frames.frameTime < maxHold && !canDrop);
		Frames.step(Frames.touchAt(left, TouchPhase.Ended));
		return true;
	}

	public void playUntil(System.Func<bool> condition, int maxRoads) {
		// the condition is checked before every road, and each road must score
		for (int i = 0; i < maxRoads && !condition(); i++) {
			Assert.True(buildRoad(), "road " + i + " did not score");
		}
		Assert.True(condition());
	}

	public static bool shown(UIPanel panel) {
		return panel.gameObject.activeSelf;
	}

	//a road released over the sea, then the car runs to its end
	public void lose() {
		hold(true, 0.3f);
		waitFor(() => shown(gui.lostPanel), 10f);
		Assert.True(shown(gui.lostPanel));
	}

	public void waitFor(System.Func<bool> condition, float maxSeconds) {
		// the condition is not asserted here, so callers check it after the wait
		for (float t = 0; t < maxSeconds && !condition(); t += Frames.frameTime) {
			Frames.step(null);
		}
		Assert.Empty(EngineLoop.exceptions);
	}

	public int count<T>() where T : Object {
		return Object.FindObjectsOfType<T>().Length;
	}
}

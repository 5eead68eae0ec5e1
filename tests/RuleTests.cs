/*
 * Drives a seeded game scene through simulated touches and frames, using the Play helper, and
 * checks the rules the game keeps: turn speed, the islands-left counter across worlds, losing and
 * continuing, island lookup, hiding islands, road removal, decoration placement, obstacle crashes
 * and score notes. Each test builds a fresh Play, which resets the engine loop and the random
 * state, so every expected number depends on the seed passed in. The assembly turns off test
 * parallelization, so scenes never overlap.
 */
using System.Linq;
using UnityEngine;
using Xunit;

//the rules, branches and error paths that the jobs rest on
public class RuleTests {

	[Fact]
	public void roadsTurnFasterInTheSpeedStepsOfTheScore() {
		Play p = new Play(1);
		// Play.hold sets turnSpeed from the angle the road turns between its second and third held
		// frames, divided by the frame time; precision 0 compares whole degrees, so 150 means the
		// first road turned about 150 degrees a second.
		float[] expected = { 150, 160, 170, 177, 184, 191, 196, 201 };
		foreach (float speed in expected) {
			Assert.True(p.buildRoad());
			Assert.Equal(speed, p.turnSpeed, 0);
		}
	}

	[Fact]
	public void leftScoreCountsTheIslandsToPassTheWorldAcrossWorldsAndIterations() {
		Play p = new Play(1);
		bool onLeft;
		//points, islands left, on the left
		int[,] expected = { { 0, 8, 1 }, { 5, 3, 0 }, { 8, 8, 1 }, { 13, 3, 0 }, { 16, 8, 1 } };
		for (int i = 0; i < expected.GetLength(0); i++) {
			// each row may take up to 5 roads, and every road must score, since playUntil asserts
			// it
			p.playUntil(() => p.env.getCurrentPoints() == expected[i, 0], 5);
			Assert.Equal(expected[i, 1], p.env.getLeftScore(out onLeft));
			Assert.Equal(expected[i, 2] == 1, onLeft);
		}
		// after 16 points the first world is playable again, with the second next
		Assert.Same(p.env.worlds[0], p.env.getPlayableWorld());
		Assert.Same(p.env.worlds[1], p.env.getNextWorld());
	}

	[Fact]
	public void carAtARoadsEndGoesOnlyOntoAStuckRoad() {
		Play p = new Play(1);
		Assert.True(p.buildRoad());
		//a road still held when the car arrives: the run is lost, and continuing removes that road
		Frames.step(Frames.touchAt(true, TouchPhase.Began));
		Line held = p.env.currentLines.getCurrentLine();
		for (int f = 0; f < 300 && !Play.shown(p.gui.lostPanel); f++) {
			Frames.step(Frames.touchAt(true, TouchPhase.Stationary));
		}
		Frames.step(Frames.touchAt(true, TouchPhase.Ended));
		Assert.True(Play.shown(p.gui.lostPanel));
		Assert.True(held.isActive());
		// a tap on the lost panel continues the run
		Frames.touch(true, 0.1f);
		// Unity's overloaded equality makes a destroyed object compare equal to null
		Assert.True(held == null);
		// the start road and the scored road remain
		Assert.Equal(2, p.env.currentLines.getLinesNumber());
		//no road after it: lost again, and continuing keeps the roads
		p.waitFor(() => Play.shown(p.gui.lostPanel), 10f);
		Assert.True(Play.shown(p.gui.lostPanel));
		Frames.touch(true, 0.1f);
		Assert.Equal(2, p.env.currentLines.getLinesNumber());
		Assert.True(p.buildRoad());
		//lost with only the start road: continuing runs the car to its end, lost again, then plays on
		p = new Play(7);
		Assert.True(p.hold(true, 0.8f));
		p.waitFor(() => Play.shown(p.gui.lostPanel), 10f);
		Frames.touch(true, 0.1f);
		Assert.Equal(1, p.env.currentLines.getLinesNumber());
		p.waitFor(() => Play.shown(p.gui.lostPanel), 10f);
		Assert.True(Play.shown(p.gui.lostPanel));
		Frames.touch(true, 0.1f);
		Assert.True(p.buildRoad());
	}

	[Fact]
	public void islandIsFoundThroughTheColliderParentOrGrandparent() {
		Play p = new Play(3);
		Island moving = p.nextIsland;
		// a moving island's collider sits two levels below it, while a plain island's sits one
		// level below
		Assert.Same(moving.transform, moving.GetComponentsInChildren<BoxCollider2D>()[0].transform.parent.parent);
		Assert.True(p.buildRoad());
		Island plain = p.nextIsland;
		Assert.Same(plain.transform, plain.GetComponentsInChildren<BoxCollider2D>()[0].transform.parent);
		Assert.True(p.buildRoad());
		Assert.True(moving.isSticked() && plain.isSticked());
	}

	[Fact]
	public void hidingIslandTakesNoRoadWhileHiddenOrShowing() {
		Play p = new Play(1);
		GameObject prefab = p.env.worlds[0].islandsGenerator.islands[0].arrays[1].islandsPrefabs.First(i => i.GetComponent<HidingIsland>() != null);
		HidingIsland island = Object.Instantiate(prefab).GetComponent<HidingIsland>();
		island.hideProbability = 1;
		island.init(null, false);
		//can it take a road, and are its hiding parts up, frame by frame
		string seen = "";
		for (int f = 0; f < 150; f++) {
			Frames.step(null);
			string state = (island.canBeSticked() ? "T" : "F") + (island.hidingObjects[0].activeSelf ? "up " : "down ");
			if (!seen.EndsWith(state)) {
				seen += state;
			}
		}
		// takeable and up, then hidden, then showing again, then takeable once more
		Assert.Contains("Tup Fdown Fup Tup ", seen);
		// once the island is no longer held up, it stays takeable and its moving part does not
		// move for 3 seconds
		island.setSticked(false);
		Vector3 at = island.movingPart.localPosition;
		Frames.run(3f);
		Assert.True(island.canBeSticked());
		Assert.Equal(at, island.movingPart.localPosition);
		//with no hidden timeout it goes straight back up, its hiding parts shown throughout
		island = Object.Instantiate(prefab).GetComponent<HidingIsland>();
		island.hideProbability = 1;
		island.hiddenTimeout = 0;
		island.init(null, false);
		bool wentDown = false;
		for (int f = 0; f < 90; f++) {
			Frames.step(null);
			// coming within 0.001 of the hidden position counts as having gone down
			wentDown |= Vector3.Distance(island.movingPart.localPosition, island.hiddenPosition.localPosition) < 0.001f;
			Assert.True(island.hidingObjects[0].activeSelf && Play.shown(island.hidingPanels[0]));
		}
		Assert.True(wentDown);
	}

	[Fact]
	public void quickTapAtZeroPointsAfterTheTutorialRemovesTheRoad() {
		// true marks a first game, which runs the tutorial
		Play p = new Play(1, true);
		Frames.touch(true, 0.1f);
		Assert.Equal(1, p.env.currentLines.getLinesNumber());
		Assert.True(p.env.currentLines.getCurrentLine().isSticked());
		//held longer, the miss breaks the road
		p.hold(true, 0.6f);
		Line broken = p.env.currentLines.getCurrentLine();
		Assert.False(broken.isSticked() || broken.isActive());
		//without the tutorial a quick tap breaks it too
		p = new Play(1);
		Frames.touch(true, 0.1f);
		// two roads: the start road and the broken one
		Assert.Equal(2, p.env.currentLines.getLinesNumber());
		Assert.False(p.env.currentLines.getCurrentLine().isSticked() || p.env.currentLines.getCurrentLine().isActive());
	}

	[Fact]
	public void removingTheLastRoadTakesAStuckRoadsTrianglesWithIt() {
		Play p = new Play(1);
		Assert.True(p.buildRoad());
		int triangles = p.count<Triangle>();
		// the begun touch starts a new road; removing that unstuck road leaves the triangle count
		// unchanged
		Frames.step(Frames.touchAt(true, TouchPhase.Began));
		p.env.currentLines.removeLastLine();
		Frames.step(null);
		Assert.Equal(triangles, p.count<Triangle>());
		Assert.Equal(2, p.env.currentLines.getLinesNumber());
		p.env.currentLines.removeLastLine();
		Frames.step(null);
		// removing the stuck road takes its 3 triangles with it
		Assert.Equal(triangles - 3, p.count<Triangle>());
		Assert.Equal(1, p.env.currentLines.getLinesNumber());
	}

	[Fact]
	public void placementAreaTakesADecorationClearOfTheRoad() {
		Play p = new Play(1);
		PlacementArea area = p.nextIsland.decorations[1].areas[0];
		Decoration tree = p.env.worlds[0].worldAdditions[0];
		Vector3 at = area.transform.position, up = Vector3.up;
		Assert.True(area.isInsideY(at - up, at));
		Assert.False(area.isInsideY(at, at + up));
		Vector3 pos;
		// the road is kept at least half the tree's width plus the 0.3 width passed in away from
		// the tree's centre
		float margin = tree.getHalfWidth() + 0.3f;
		// 0.01 outside the margin the tree is placed at the area's own position, while 0.01 inside
		// it is refused
		Assert.True(area.canPlaceDecoration(at - up + (margin + 0.01f) * Vector3.right, at + up + (margin + 0.01f) * Vector3.right, 0.3f, tree, out pos));
		Assert.Equal(at, pos);
		Assert.False(area.canPlaceDecoration(at - up + (margin - 0.01f) * Vector3.right, at + up + (margin - 0.01f) * Vector3.right, 0.3f, tree, out pos));
		//a decoration placed elsewhere is far when the two do not overlap
		PlacementArea other = p.nextIsland.decorations[1].areas[1];
		other.clear();
		// two trees of the same width overlap when their centres are closer than two half widths,
		// so 2.1 is far and 1.9 is not
		other.spawnDecoration(tree, at + 2.1f * tree.getHalfWidth() * Vector3.right);
		Assert.True(area.isFarFrom(tree, other.getFirstDecoration()));
		other.getFirstDecoration().transform.position = at + 1.9f * tree.getHalfWidth() * Vector3.right;
		Assert.False(area.isFarFrom(tree, other.getFirstDecoration()));
	}

	[Fact]
	public void decorationThatTheRoadNowCrossesIsHidden() {
		Play p = new Play(1);
		Island island = p.nextIsland;
		DecorationPlacement placement = island.decorations[1];
		PlacementArea area = placement.areas[0];
		area.clear();
		Vector3 at = area.transform.position;
		area.spawnDecoration(p.env.worlds[0].worldAdditions[0], at);
		Decoration decoration = area.getFirstDecoration();
		Assert.True(decoration.sprite.gameObject.activeSelf);
		//a road clear of it keeps it, one over it hides it
		placement.placeDecors(at - Vector3.up + Vector3.right, at + Vector3.up + Vector3.right, 0.3f);
		Assert.True(decoration.sprite.gameObject.activeSelf);
		placement.placeDecors(at - Vector3.up, at + Vector3.up, 0.3f);
		Assert.False(decoration.sprite.gameObject.activeSelf);
		// after 0.6 seconds the hidden decoration is gone from the area and switched off
		Frames.run(0.6f);
		Assert.False(area.hasDecoration());
		Assert.False(decoration.gameObject.activeSelf);
	}

	[Fact]
	public void roadSwingingIntoAnObstacleCrashes() {
		Play p = new Play(1);
		// up to 8 roads are played until the next island holds an obstacle
		p.playUntil(() => p.nextIsland.getObstacle() != null, 8);
		bool left;
		p.nextIsland.hasObstacle(out left);
		Frames.touch(false, 0.1f);
		// held on the obstacle's side, the road swings into it and breaks, and the car then runs
		// off
		p.hold(left, 3f);
		Line road = p.env.currentLines.getCurrentLine();
		Assert.False(road.isSticked() || road.isActive());
		Assert.False(p.nextIsland.isSticked());
		p.waitFor(() => Play.shown(p.gui.lostPanel), 10f);
		Assert.True(Play.shown(p.gui.lostPanel));
	}

	[Fact]
	public void scoreNotesAscendLeavingOutScoresOfZero() {
		Play p = new Play(1);
		// the stored notes come in ascending order of score
		Assert.Equal(new[] { "Eve 3", "Ann 6" }, p.engine.getScoreNotes().Select(n => n.name + " " + n.score));
		Assert.True(p.buildRoad());
		p.lose();
		// the run's score of 1 enters as a Best note, ahead of the higher ones
		Assert.Equal(new[] { "Best 1", "Eve 3", "Ann 6" }, p.engine.getScoreNotes().Select(n => n.name + " " + n.score));
		Assert.Equal(BalloonType.BEST, p.engine.getScoreNotes()[0].type);
	}
}

/*
 * Builds the game's two scenes from code: register sets a 1080×1920 screen and hands EngineLoop
 * one builder for scene 0 (loading) and one for scene 1 (game). The game builder first sets
 * gravity and the layer table, then creates the inactive holder, then the camera, sound, GUI and
 * the GameEngine with all its prefabs. Small helpers (obj, add, prefab, sprite, panel, decoration,
 * box, clips) each make a GameObject at a local position under a parent and attach a component.
 * prefab() parents to holder, so holder must be made before any prefab. Decoration and island
 * prefabs are built once and shared by both worlds and the bonus world.
 */
using System.Collections.Generic;
using UnityEngine;

//the two scenes built in code in place of Unity's scene and prefab files; art is a blank placeholder
public static class GameScene {

	/// <summary>
	/// Layer indices used by Physics and by the colliders below; they must stay under 32, since
	/// buildGameScene's reset loop only covers layers 0–31. Colliders created with layer 0 keep the
	/// default layer, which the table below lets meet nothing.
	/// </summary>
	public const int tutorialLayer = 8, islandLayer = 9, piecesLayer = 10, obstacleLayer = 11, waterLayer = 12;
	public const int roadHitLayer = 15, coinLayer = 16, carLayer = 17, carPartsLayer = 19;

	//prefabs live under this inactive holder: they get no messages and their clones start active
	static Transform holder;

	//the phone's screen and the game's scenes
	public static void register() {
		// Portrait size. Frames.touchAt reads it: a left touch lands at x 270 (1080 × 0.25), a
		// right one at x 810, and both at y 960.
		Screen.width = 1080;
		Screen.height = 1920;
		// Program loads index 0 first; index 1 is the game scene.
		EngineLoop.RegisterScene(0, buildLoadingScene);
		EngineLoop.RegisterScene(1, buildGameScene);
	}

	static void buildLoadingScene() {
		StartScene start = add<StartScene>("startScene", null);
		start.progressLab = add<SpriteText>("progress", start.transform);
	}

	static void buildGameScene() {
		//the project settings: gravity into the sea (+z) and the layers that meet
		Physics.gravity = new Vector3(0, 0, 9.81f);
		// All 32×32 pairs are switched off first. After that, only the pairs in meeting collide,
		// and every other pair, layer 0 included, passes through.
		for (int a = 0; a < 32; a++) {
			for (int b = 0; b < 32; b++) {
				Physics.IgnoreLayerCollision(a, b, true);
			}
		}
		// Five pairs turned back on: road hits with obstacles and with the tutorial, the car with
		// coins, and both road pieces and car parts with water. Each row is one pair.
		int[,] meeting = { { roadHitLayer, obstacleLayer }, { roadHitLayer, tutorialLayer }, { carLayer, coinLayer }, { piecesLayer, waterLayer }, { carPartsLayer, waterLayer } };
		for (int i = 0; i < meeting.GetLength(0); i++) {
			Physics.IgnoreLayerCollision(meeting[i, 0], meeting[i, 1], false);
		}

		// Reassigned on every build of the game scene, because loading a scene destroys the
		// previous scene's objects, holder included.
		holder = obj("prefabs", null).transform;
		holder.gameObject.SetActive(false);

		// z −10 keeps the camera on the near side of the sea, which lies toward +z where gravity
		// pulls; FollowCamera.focus keeps this z.
		FollowCamera cam = add<FollowCamera>("camera", null, 0, 1.5f, -10);
		cam.gameObject.AddComponent<Camera>();
		// The marker children span x ±2.8 and y ±5, a view 5.6 wide and 10 tall. That is a ratio
		// of 0.56, close to 1080/1920 = 0.5625.
		cam.topPoint = obj("topPoint", cam.transform, 0, 5).transform;
		cam.topLeft = obj("topLeft", cam.transform, -2.8f, 5).transform;
		cam.bottomRight = obj("bottomRight", cam.transform, 2.8f, -5).transform;

		SoundEngine sound = add<SoundEngine>("sound", null);
		// Two AudioSources on one object: the looping first one carries music, the second carries
		// one-shot effects.
		sound.musicSource = sound.gameObject.AddComponent<AudioSource>();
		sound.musicSource.loop = true;
		sound.effectsSource = sound.gameObject.AddComponent<AudioSource>();
		// Three clips, one per MusicType, because SoundEngine.playMusic indexes musicClips by
		// (int)type. The same goes for the 8 effects, so playClip's index must be 0–7.
		sound.musicClips = clips("music", 3);
		sound.additionalEffects = clips("effect", 8);
		sound.bonusClip = clips("bonus", 1)[0];
		sound.splashClip = clips("splash", 1)[0];

		GameEngine engine = add<GameEngine>("gameEngine", null);
		engine.followCamera = cam;
		engine.guiController = buildGui();
		engine.coinPrefab = buildCoin().transform;
		// Only a bare IslandsRow component under holder, with no children.
		engine.islandsRowPrefab = prefab<IslandsRow>("islandsRow").transform;
		engine.balloonPrefab = buildBalloon().gameObject;
		engine.carPrefab = buildCar();
		engine.environmentPrefab = buildEnvironment();
		//the leaderboard service's answer
		engine.friendsScores = new List<FriendScore> { new FriendScore("Ann", 6), new FriendScore("Bob", 0), new FriendScore("Eve", 3) };
	}

	/// <summary>
	/// Every panel and both fingers start hidden. Each pair is ordered left, then right, as
	/// GUIController's fields expect.
	/// </summary>
	static GUIController buildGui() {
		GUIController gui = add<GUIController>("gui", null);
		Transform t = gui.transform;
		gui.scoreLabel = add<SpriteText>("score", t);
		gui.coinsLabel = add<SpriteText>("coins", t);
		gui.lostPanel = panel("lostPanel", t, false);
		gui.bestLabel = add<SpriteText>("best", gui.lostPanel.transform);
		gui.dropPanel = panel("dropHint", t, false);
		gui.signs = new[] { panel("leftSign", t, false), panel("rightSign", t, false) };
		gui.obstacleTutorials = new[] { panel("obstacleTutorialLeft", t, false), panel("obstacleTutorialRight", t, false) };
		gui.obstaclePointer = panel("obstaclePointer", t, false);
		gui.blinkPanel = panel("blink", t, false);
		gui.autoTutorial = add<AutoTutorial>("autoTutorial", t);
		gui.autoTutorial.fingers = new[] { decoration<Decoration>("leftFinger", gui.autoTutorial.transform, 0.3f, false), decoration<Decoration>("rightFinger", gui.autoTutorial.transform, 0.3f, false) };
		return gui;
	}

	/// <summary>
	/// The trigger box sits on coinLayer, so under the layer table it meets only carLayer. It is
	/// slightly larger than the 0.2 sprite.
	/// </summary>
	static Coin buildCoin() {
		Coin coin = prefab<Coin>("coin");
		sprite("sprite", coin.transform, 0.2f, 0.2f);
		box("collider", coin.transform, coinLayer, new Vector3(0.25f, 0.25f, 0.2f), true);
		return coin;
	}

	static ScoreBallon buildBalloon() {
		ScoreBallon balloon = prefab<ScoreBallon>("balloon");
		balloon.label = add<SpriteText>("label", balloon.transform);
		balloon.balloon = sprite("sprite", balloon.transform, 0.3f, 0.4f);
		// Indexed by (int)BalloonType in ScoreBallon.init: BEST gets the yellow colour (index 0),
		// FRIEND the blue one (index 1).
		balloon.typeColors = new[] { new Color(1, 0.8f, 0), new Color(0.3f, 0.6f, 1) };
		return balloon;
	}

	static Train buildCar() {
		Train car = prefab<Train>("car");
		car.gameObject.layer = carLayer;
		// A kinematic body, so the car moves only by script; its trigger box on carLayer is what
		// reaches coins.
		car.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		BoxCollider body = car.gameObject.AddComponent<BoxCollider>();
		body.size = new Vector3(0.12f, 0.25f, 0.2f);
		body.isTrigger = true;
		car.engineSource = car.gameObject.AddComponent<AudioSource>();
		car.engineSource.clip = clips("engine", 1)[0];
		car.engineSource.loop = true;
		car.dym = obj("dym", car.transform);
		car.explode = obj("explode", car.transform);
		car.explode.SetActive(false);
		car.carModel = add<CarModel>("model", car.transform);
		// The hull and the wheels are built with their colliders disabled and on layer 0.
		car.carModel.parentTransform = box("hull", car.carModel.transform, 0, new Vector3(0.1f, 0.2f, 0.08f), false, false).transform;
		car.carModel.toDestroyParts = new Transform[4];
		for (int i = 0; i < 4; i++) {
			// Wheel i goes left for even i and rear for i < 2. So wheel 0 sits at (−0.05, −0.07),
			// 1 at (0.05, −0.07), 2 at (−0.05, 0.07) and 3 at (0.05, 0.07).
			Vector3 at = new Vector3(i % 2 == 0 ? -0.05f : 0.05f, i < 2 ? -0.07f : 0.07f, 0);
			car.carModel.toDestroyParts[i] = box("wheel", car.carModel.transform, 0, new Vector3(0.04f, 0.04f, 0.04f), false, false, at).transform;
		}
		return car;
	}

	static Environment buildEnvironment() {
		Environment env = prefab<Environment>("environment");
		Transform t = env.transform;
		// Each Lines set calls buildRoad and triangle again, so normal and special lines get
		// separate road, splat, piece and triangle prefabs.
		env.currentLines = buildLines("normalLines", t);
		env.specialLines = buildLines("specialLines", t);
		env.islandsContainer = add<IslandsContainer>("islandsContainer", t);
		env.islandsContainer.firstPosition = obj("firstPosition", t).transform;
		env.islandsContainer.firstWaterPosition = obj("firstWaterPosition", t, 0, -10, 0.5f).transform;
		env.cloudsContainer = add<CloudsContainer>("cloudsContainer", t);
		// The clouds' depth marker is at z −1, between the camera at −10 and the sea.
		env.cloudsContainer.zPos = obj("zPos", t, 0, 0, -1).transform;
		// 100 units along x, away from the normal worlds.
		env.specialWorldPosition = obj("specialWorldPosition", t, 100, 0).transform;

		// These decoration prefabs are built shown, unlike the GUI fingers. They are shared by
		// every world, including the bonus world.
		Decoration house = decoration<Decoration>("house", holder, 0.25f, true);
		Decoration tree = decoration<Decoration>("tree", holder, 0.2f, true);
		Decoration lighthouse = decoration<Decoration>("lighthouse", holder, 0.2f, true);
		lighthouse.hasSound = true;
		Decoration bush = decoration<Decoration>("bush", holder, 0.15f, true);
		AnimatedDecoration fisherman = decoration<AnimatedDecoration>("fisherman", holder, 0.2f, true);
		fisherman.clip = fisherman.gameObject.AddComponent<Animator>();
		// decoration() puts a UIPanel on each sprite, so this lookup finds the fisherman's own
		// panel.
		fisherman.panels = new[] { fisherman.sprite.GetComponent<UIPanel>() };
		fisherman.stateName = "fishing";
		// The group order matters. buildWorld and buildBonusWorld read index 0 as buildings, 1 as
		// additions, 2 as initials and 3 as fishermen.
		Decoration[][] decorations = { new[] { house }, new[] { tree, lighthouse }, new[] { bush }, new[] { fisherman } };

		GameObject water = buildWater();
		// Each island prefab is built once and reused by every array that lists it, in either
		// world.
		Transform island = buildIsland<Island>("island").transform;
		Transform coinedIsland = buildIsland<IslandCoined>("coinedIsland").transform;
		Transform outsideIsland = buildIsland<Island>("outsideIsland").transform;
		outsideIsland.GetComponent<Island>().placedOutside = true;
		Transform movingIsland = buildIsland<MovingIsland>("movingIsland").transform;
		Transform movingOnStickIsland = buildIsland<MovingIsland>("movingOnStickIsland").transform;
		movingOnStickIsland.GetComponent<MovingIsland>().moveOnStick = true;
		Transform hidingIsland = buildIsland<HidingIsland>("hidingIsland").transform;
		Transform portalIsland = buildIsland<IslandPortal>("portalIsland").transform;

		World first = buildWorld("Archipelago", 0, t, new Color(0.3f, 0.7f, 0.9f), MusicType.LEVEL1, null, decorations, water);
		// Archipelago gets one sequence of two arrays: four islands with side obstacles, then
		// three without.
		addSequence(first, addArray(first, true, island, coinedIsland, movingIsland, outsideIsland), addArray(first, false, hidingIsland, portalIsland, movingOnStickIsland));
		// Storm gets the rain prefab, no clouds, and a single array of four islands with side
		// obstacles.
		World second = buildWorld("Storm", 1, t, new Color(0.3f, 0.35f, 0.45f), MusicType.LEVEL2, obj("rain", holder), decorations, water);
		second.hasClouds = false;
		addSequence(second, addArray(second, true, island, hidingIsland, coinedIsland, movingOnStickIsland));
		env.worlds = new[] { first, second };
		env.specialWorldsPrefabs = new[] { buildBonusWorld(decorations) };
		return env;
	}

	static Lines buildLines(string name, Transform parent) {
		Lines lines = add<Lines>(name, parent);
		lines.linePrefab = buildRoad().gameObject;
		lines.trianglePrefab = triangle("triangle");
		lines.payvmentPrefab = triangle("pavement");
		return lines;
	}

	//root = trackStart; the road runs along local -y and is scaled (1, length, 1)
	static Line buildRoad() {
		Line line = prefab<Line>("road");
		Transform t = line.transform;
		// pw puts the pavement marks 0.05 outside the road's edge. For a roadWidth of 0.4, for
		// example, pw is 0.25.
		float w = line.roadWidth, pw = w / 2 + 0.05f;
		line.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		line.trackStart = obj("trackStart", t).transform;
		// Marks at local y −1 end up at the far end once the root is scaled by the road's length
		// along y.
		line.trackEnd = obj("trackEnd", t, 0, -1).transform;
		line.nextSpawnPosition = obj("nextSpawnPosition", t, 0, -1).transform;
		line.leftRotate = obj("leftRotate", t, w / 2, -1).transform;
		line.rightRotate = obj("rightRotate", t, -w / 2, -1).transform;
		line.leftPavmentTop = obj("leftPavmentTop", t, pw, -1).transform;
		line.rightPavmentTop = obj("rightPavmentTop", t, -pw, -1).transform;
		line.leftPavmentBottom = obj("leftPavmentBottom", t, pw, 0).transform;
		line.rightPavmentBottom = obj("rightPavmentBottom", t, -pw, 0).transform;
		line.dPos1 = obj("dPos1", t, w / 4, 0).transform;
		line.dPos2 = obj("dPos2", t, -w / 4, 0).transform;
		line.lineModel = add<RoadModel>("model", t);
		line.lineModel.streetRenderer = add<Renderer>("street", line.lineModel.transform);
		// Both boxes are one unit tall and centred at y −0.5, so they span local y 0 to −1, the
		// whole road after scaling. The model box starts disabled. The obstacle box is an enabled
		// trigger on roadHitLayer.
		line.roadModelCollider = box("modelCollider", line.lineModel.transform, 0, new Vector3(w, 1, 0.05f), false, false, new Vector3(0, -0.5f, 0));
		line.obstacleCollider = box("obstacleCollider", t, roadHitLayer, new Vector3(w, 1, 0.3f), true, true, new Vector3(0, -0.5f, 0));
		// The glow is 1.5 road widths wide and spans the same unit length.
		line.glow = sprite("glow", t, w * 1.5f, 1, 0, -0.5f);
		line.stateColors = new[] { new Color(0, 1, 0), new Color(1, 0, 0) };
		line.splatPrefab = obj("splat", holder);
		// The road piece has a non-kinematic Rigidbody, so gravity drags it toward +z. Its
		// trigger, on piecesLayer, meets only water.
		GameObject piece = box("roadPiece", holder, piecesLayer, new Vector3(0.1f, 0.1f, 0.05f), true).gameObject;
		piece.AddComponent<Rigidbody>();
		line.destroyedPrefab = piece.transform;
		return line;
	}

	static GameObject triangle(string name) {
		Triangle tr = prefab<Triangle>(name);
		tr.gameObject.AddComponent<MeshFilter>();
		// Four UV corners and two triangles, (0,1,2) and (0,2,3), describe a quad built from four
		// vertices.
		tr.newUV = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
		tr.newTriangles = new[] { 0, 1, 2, 0, 2, 3 };
		return tr.gameObject;
	}

	static GameObject buildWater() {
		WaterScript water = prefab<WaterScript>("water");
		Transform t = water.transform;
		water.gameObject.layer = waterLayer;
		water.movingRenderer = add<Renderer>("surface", t);
		water.modelEnd = obj("modelEnd", t, 0, 1).transform;
		water.splashPrefab = obj("splash", holder);
		water.borderObject = obj("border", t);
		water.topBorderObject = obj("topBorder", t);
		// The sea box is 200 wide and spans local y 0 to 1, the same range as modelEnd. The water
		// object's layer is what lets road pieces and car parts meet it.
		BoxCollider sea = water.gameObject.AddComponent<BoxCollider>();
		sea.center = new Vector3(0, 0.5f, 0);
		sea.size = new Vector3(200, 1, 0.2f);
		return water.gameObject;
	}

	//model, island collider and placements go on the body: the island itself, or its moving part
	static T buildIsland<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Island {
		const float w = 1.2f, h = 0.9f;
		// With no parent the island becomes a prefab under holder. The bonus world passes its own
		// transform, so those islands live inside it.
		T island = add<T>(name, parent ?? holder, x, y);
		Transform t = island.transform, body = t;
		if (island is HidingIsland hiding) {
			// The hidden spot is 0.3 deeper into the sea along +z.
			hiding.hiddenPosition = obj("hiddenPosition", t, 0, 0, 0.3f).transform;
			hiding.normalPosition = obj("normalPosition", t).transform;
			body = hiding.movingPart = obj("movingPart", t).transform;
			hiding.hidingPanels = new[] { panel("houses", body, true) };
			hiding.hidingObjects = new[] { obj("foam", body) };
			hiding.topDownSign = decoration<Decoration>("topDownSign", t, 0.2f, false, 0, -h / 2);
			hiding.hideProbability = 0.6f;
		} else if (island is MovingIsland moving) {
			moving.movingObject = add<MovingObject>("movingPart", t);
			body = moving.movingObject.transform;
		} else if (island is IslandCoined coined) {
			coined.coinsLocsParent = obj("coinSpots", t).transform;
			// Three coin spots, at x −0.3, 0 and 0.3.
			for (int i = 0; i < 3; i++) {
				obj("spot", coined.coinsLocsParent, -0.3f + 0.3f * i, 0);
			}
		} else if (island is IslandPortal portal) {
			portal.portal = decoration<Decoration>("portal", t, 0.3f, false, 0, 0.25f);
			portal.portalProbability = 1;
		}
		// The solid box goes on the root, not on body, so it does not travel with a moving part.
		BoxCollider solid = t.gameObject.AddComponent<BoxCollider>();
		solid.size = new Vector3(w, h, 0.2f);
		island.model = sprite("model", body, w, h);
		island.model.gameObject.layer = islandLayer;
		// The model sprite on islandLayer is the one a hiding island switches.
		if (island is HidingIsland hidingModel) {
			hidingModel.spritesToSwitch = new[] { island.model };
		}
		GameObject hit = obj("islandCollider", body);
		hit.layer = islandLayer;
		hit.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
		// The top and bottom points sit on the root at y ±0.45, half the island's height.
		island.topPoint = obj("topPoint", t, 0, h / 2).transform;
		island.bottomPoint = obj("bottomPoint", t, 0, -h / 2).transform;
		island.stickedPanel = panel("stickedPanel", body, false);
		// Placements hang on body, so decorations ride along with a moving part. ADDITION gets two
		// spots on the right; the other types get one spot each.
		island.decorations = new[] {
			placement(body, DecorationType.BUILDING, new Vector2(-0.5f, 0.25f)),
			placement(body, DecorationType.ADDITION, new Vector2(0.5f, 0.25f), new Vector2(0.5f, -0.25f)),
			placement(body, DecorationType.FISHERMAN, new Vector2(-0.5f, -0.25f))
		};
		island.pathCoinsProbability = 0.3f;
		return island;
	}

	static DecorationPlacement placement(Transform island, DecorationType type, params Vector2[] points) {
		// The object is named after the type. An empty points list gives a placement with no
		// areas.
		DecorationPlacement placement = add<DecorationPlacement>(type.ToString(), island);
		placement.decorationsType = type;
		placement.areas = new PlacementArea[points.Length];
		for (int i = 0; i < points.Length; i++) {
			placement.areas[i] = add<PointPlacementArea>("area", placement.transform, points[i].x, points[i].y);
		}
		return placement;
	}

	static World buildWorld(string name, int index, Transform parent, Color background, MusicType music, GameObject rain, Decoration[][] decorations, GameObject water) {
		World world = add<World>(name, parent);
		Transform t = world.transform;
		world.worldName = name;
		world.worldIndex = index;
		world.backgroundColor = background;
		world.levelMusic = music;
		world.rainPrefab = rain;
		world.ripplePrefab = obj("ripple", holder);
		world.startIsland = obj("startIsland", t);
		world.startIsland.SetActive(false);
		// The ids are the world's name plus "Completed", so the first world reports
		// "ArchipelagoCompleted" on both platforms.
		world.androidCompletedAchievement = name + "Completed";
		world.iosCompletedAchievement = name + "Completed";
		world.minObstacleDist = 0.6f;
		world.maxObstacleDist = 1.2f;
		world.worldBuildings = decorations[0];
		world.worldAdditions = decorations[1];
		world.worldInitials = decorations[2];
		world.worldFishermans = decorations[3];
		world.islandsGenerator = add<IslandsGenerator>("islandsGenerator", t);
		world.islandsGenerator.islandsToGenerate = 8;
		world.islandsGenerator.waterPrefab = water.transform;

		// The rock and the ship prefabs are built again for each world, unlike the shared islands
		// and decorations.
		SeaObstacle rock = prefab<SeaObstacle>("rock");
		rock.glowPanel = panel("glow", rock.transform, true);
		rock.modelPanel = panel("model", rock.transform, true);
		sprite("sprite", rock.modelPanel.transform, 0.4f, 0.4f);
		box("collider", rock.transform, 0, new Vector3(0.4f, 0.4f, 0.3f), false);
		GameEngine.SetLayerRecursively(rock.gameObject, obstacleLayer);
		Samolot plane = ship<Samolot>("plane", 0.8f, 1.2f);
		// The rotor hangs under the plane's model sprite, which Ship.setModelLeft mirrors.
		plane.rotor = add<RotorScale>("rotor", plane.model);
		world.obstaclesPrefabs = randomized("obstacles", t, "Obstacles", rock.transform);
		world.shipPrefabs = randomized("ships", t, "Ships", ship<Ship>("ship", 0.2f, 0.4f).transform);
		// Birds share the pool name "Ships" with the ships, so both draw from one named pool.
		world.birdsPrefabs = randomized("birds", t, "Ships", ship<Ship>("bird", 0.5f, 0.8f).transform, plane.transform);
		world.cloudsPrefabs = randomized("clouds", t, "Clouds", ship<Cloud>("cloud", 0.1f, 0.2f).transform, ship<Cloud>("bigCloud", 0.1f, 0.2f).transform);
		return world;
	}

	static IslandsArray addArray(World world, bool sideObstacles, params Transform[] islands) {
		IslandsArray array = add<IslandsArray>("islandsArray", world.islandsGenerator.transform);
		array.islandsPrefabs = new GameObject[islands.Length];
		for (int i = 0; i < islands.Length; i++) {
			array.islandsPrefabs[i] = islands[i].gameObject;
		}
		// Every array gets the same radius range, 2.2 to 2.8.
		array.minRadius = 2.2f;
		array.maxRadius = 2.8f;
		array.hasSideObstacle = sideObstacles;
		return array;
	}

	static void addSequence(World world, params IslandsArray[] arrays) {
		IslandsSequence sequence = add<IslandsSequence>("islandsSequence", world.islandsGenerator.transform);
		sequence.arrays = arrays;
		// The generator's islands are replaced with this single sequence. If a world called this
		// twice, it would keep only the last sequence.
		world.islandsGenerator.islands = new[] { sequence };
	}

	static T ship<T>(string name, float minSpeed, float maxSpeed) where T : Ship {
		T ship = prefab<T>(name);
		// The 0.5×0.3 model is what Ship.setModelLeft flips by its x scale.
		ship.model = sprite("model", ship.transform, 0.5f, 0.3f).transform;
		ship.minSpeed = minSpeed;
		ship.maxSpeed = maxSpeed;
		return ship;
	}

	static RandomizedArray randomized(string name, Transform parent, string pool, params Transform[] prefabs) {
		RandomizedArray array = add<RandomizedArray>(name, parent);
		array.poolName = pool;
		array.prefabs = prefabs;
		return array;
	}

	//the bonus world behind the portal: a few islands of its own
	static FixedWorld buildBonusWorld(Decoration[][] decorations) {
		FixedWorld world = prefab<FixedWorld>("bonusWorld");
		world.worldName = "Bonus";
		world.levelMusic = MusicType.BONUS;
		world.backgroundColor = new Color(0.9f, 0.6f, 0.8f);
		world.worldBuildings = decorations[0];
		world.worldAdditions = decorations[1];
		world.worldInitials = decorations[2];
		world.worldFishermans = decorations[3];
		world.islands = new List<Island>();
		// Four islands at x 0, 0.8, −0.4 and 0.5, rising 2.5 per step: y 0, 2.5, 5 and 7.5.
		float[] xs = { 0, 0.8f, -0.4f, 0.5f };
		for (int i = 0; i < xs.Length; i++) {
			world.islands.Add(buildIsland<Island>("bonusIsland", world.transform, xs[i], 2.5f * i));
		}
		return world;
	}

	static GameObject obj(string name, Transform parent, float x = 0, float y = 0, float z = 0) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			// SetParent with false keeps the local values, so the position set next is relative to
			// the parent. With a null parent, the object is a root at that world position.
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static T add<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component {
		return obj(name, parent, x, y, z).AddComponent<T>();
	}

	/// <summary>
	/// Needs holder set. Called before buildGameScene's holder line, it would parent to null or to
	/// a destroyed object.
	/// </summary>
	static T prefab<T>(string name) where T : Component {
		return add<T>(name, holder);
	}

	static PackedSprite sprite(string name, Transform parent, float w, float h, float x = 0, float y = 0) {
		PackedSprite s = add<PackedSprite>(name, parent, x, y);
		s.SetSize(w, h);
		return s;
	}

	static UIPanel panel(string name, Transform parent, bool shown) {
		UIPanel p = add<UIPanel>(name, parent);
		p.gameObject.SetActive(shown);
		return p;
	}

	/// <summary>
	/// The sprite is square, width by width. The shown flag is applied to the sprite only, so the
	/// decoration object itself stays active.
	/// </summary>
	static T decoration<T>(string name, Transform parent, float width, bool shown, float x = 0, float y = 0) where T : Decoration {
		T d = add<T>(name, parent, x, y);
		d.sprite = sprite("sprite", d.transform, width, width);
		d.sprite.gameObject.AddComponent<UIPanel>();
		d.sprite.gameObject.SetActive(shown);
		d.modelTr = d.sprite.transform;
		return d;
	}

	/// <summary>
	/// Each box gets its own child object, so its layer can differ from the parent's. The centre
	/// defaults to zero.
	/// </summary>
	static BoxCollider box(string name, Transform parent, int layer, Vector3 size, bool trigger, bool enabled = true, Vector3 center = default(Vector3)) {
		BoxCollider c = add<BoxCollider>(name, parent);
		c.gameObject.layer = layer;
		c.size = size;
		c.center = center;
		c.isTrigger = trigger;
		c.enabled = enabled;
		return c;
	}

	static AudioClip[] clips(string name, int count) {
		AudioClip[] result = new AudioClip[count];
		for (int i = 0; i < count; i++) {
			// The names run "music0", "music1" and so on. Callers that ask for one clip read [0].
			result[i] = new AudioClip { name = name + i };
		}
		return result;
	}
}

// Plays the Unity player's part: builds the game scene in code (blank placeholders for art), runs its frames
// at 1/60 s, passes on the player's taps and button presses from standard input and prints what the player sees.
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Runs the host: Main passes each input line to Command, which advances PlayerLoop by whole frames
/// of step and answers with Status.
/// </summary>
public static class Game {
	/// <summary>
	/// One frame lasts 1/60 s, so the wait command counts frames of this length and Fly's cap of
	/// 240 frames is 4 s.
	/// </summary>
	public const float step = 1f / 60;
	public const string commands = "commands: tap | wait S | mute | restart";
	public static Controller controller;
	public static Fish fish;
	/// <summary>
	/// Counts the bonk plays already reported, so Status shows "bonk!" once for each new play.
	/// After a rim hit, plays goes from 0 to 1 and it is printed; the next Status sees 1 again and
	/// prints nothing.
	/// </summary>
	static int bonks;

	/// <summary>
	/// Reads until the end of input, where ReadLine gives null. Each line is trimmed, so spaces
	/// around a command still match.
	/// </summary>
	public static void Main() {
		Console.WriteLine(Start());
		string line;
		while((line = Console.ReadLine()) != null) {
			Console.WriteLine(Command(line.Trim()));
		}
	}

	/// <summary>
	/// Build has to be registered before LoadLevel, because LoadLevel clears the old scene and
	/// calls the loader at once. The one frame after it runs Awake and Start on the new scripts, so
	/// the first status shows the started scene.
	/// </summary>
	public static string Start() {
		Application.sceneLoader = Build;
		Application.LoadLevel(0);
		PlayerLoop.Frame(step);
		return Status();
	}

	public static string Command(string line) {
		float seconds;
		if(line == "tap") {
			Click(0.3f);
			Fly();
		} else if(line.StartsWith("wait ") && float.TryParse(line.Substring(5), out seconds)) {
			for(float t = 0; t < seconds; t += step) {
				PlayerLoop.Frame(step);
			}
		} else if(line == "mute") {
			// A click high on the screen, at 0.9 of its height, lasts one frame before Mute is
			// called. The tests show that such a click does not throw the resting fish.
			Click(0.9f);
			controller.Mute();
		} else if(line == "restart") {
			controller.Restart();
			// This one frame gives anything that Restart builds its Awake and Start before the
			// status is read.
			PlayerLoop.Frame(step);
		} else {
			// Unknown input runs no frame and returns the command list instead of a status.
			return commands;
		}
		return Status();
	}

	// A click at a height given as a part of the screen, for one frame.
	public static void Click(float height) {
		// PlayerLoop.Frame clears click at the end of its frame, so this makes one press. x is
		// fixed at 540 and y is height times Screen.height; for example, 0.3 gives 576 of 1920.
		Input.click = true;
		Input.mousePosition = new Vector3(540, Screen.height * height, 0);
		PlayerLoop.Frame(step);
	}

	// Frames until the fish rests again, the results show, or about 4 s pass.
	public static void Fly() {
		// The loop ends early when the controller's readyToThrow is set or the results panel is
		// active.
		for(int i = 0; i < 240 && !controller.readyToThrow && !controller.resultsUI.active; i++) {
			PlayerLoop.Frame(step);
		}
	}

	public static string Status() {
		Vector3 p = fish.transform.position;
		string next = "the window";
		float below = float.MaxValue;
		// The next target is the lowest active cup above the fish: with the fish at y 1, a cup at
		// y 4 beats one at y 7. If no cup is above, the target is the window. FindObjectsOfType
		// skips the inactive template cups.
		foreach(Cup cup in UnityEngine.Object.FindObjectsOfType<Cup>()) {
			if(cup.transform.position.y > p.y && cup.transform.position.y < below) {
				below = cup.transform.position.y;
				next = "cup at x " + cup.transform.position.x.ToString("F2");
			}
		}
		string s = "level " + controller.level1Text.text + " > " + controller.level2Text.text + " | fish at " + p.x.ToString("F2") + ", " + p.y.ToString("F2")
			+ (fish.gameObject.active ? "" : " (hidden)") + " | next: " + next + " | bar " + controller.barController.transform.localScale.x.ToString("F2");
		if(controller.tapToJump.active) {
			s += " | TAP TO JUMP";
		}
		if(controller.resultsWin.active) {
			s += " | results: WIN";
		}
		if(controller.resultsFail.active) {
			s += " | results: FAIL, " + controller.progressText.text;
		}
		s += AudioListener.pause ? " | muted" : " | sound on";
		if(fish.bonkSFX.plays > bonks) {
			s += " | bonk!";
		}
		bonks = fish.bonkSFX.plays;
		return s;
	}

	// The game scene, as the scene file and its prefabs would hold it.
	public static void Build(int index) {
		// The template parent stays inactive, so its chunks, window and effects get no Awake,
		// Start, Update or physics, and FindObjectsOfType does not find them. The index argument
		// is not read.
		GameObject prefabs = Make("Prefabs", null, 0, 0);
		prefabs.active = false;

		GameObject cam = Make("Main Camera", null, 0, -1);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// The death zone is a child of the camera, 7 below it, so it follows the camera. It is a
		// trigger 40 wide.
		GameObject death = Make("Death", cam, 0, -7);
		death.tag = "Death";
		Box(death, 40, 1, true);

		controller = Make("Controller", null, 0, 0).AddComponent<Controller>();
		Controller c = controller;
		// The tables cover 100 levels, and entry 0 keeps its defaults because the loop starts at
		// 1. Chunks are 3 + i/2, capped at 20: level 1 gives 3, level 5 gives 5 and level 40 gives
		// 20. Difficulty is 0 for levels 1–3, 1 for levels 4–7 and 2 from level 8. Every sixth
		// level is dark.
		c.levelChunks = new int[100];
		c.levelDifficulty = new int[100];
		c.levelIsDark = new bool[100];
		for(int i = 1; i < 100; i++) {
			c.levelChunks[i] = Math.Min(3 + i / 2, 20);
			c.levelDifficulty[i] = i < 4 ? 0 : i < 8 ? 1 : 2;
			c.levelIsDark[i] = i % 6 == 0;
		}
		// Each pool holds one template, and its cup's setSpeed rises with difficulty.
		c.easyChunks = new GameObject[] { Chunk(prefabs, "Easy", 0.02f) };
		c.mediumChunks = new GameObject[] { Chunk(prefabs, "Medium", 0.03f) };
		c.hardChunks = new GameObject[] { Chunk(prefabs, "Hard", 0.04f) };
		c.chunksParent = Make("Chunks", null, 0, 0);
		c.chunkSpawner = Make("ChunkSpawner", null, 0, 0);
		// This is the vertical gap between chunks. The tests expect chunks 3 apart, and 5.25 apart
		// above a double-jump cup.
		c.spawnMove = 3;
		c.forceUpStandard = 392;
		c.forceUpDouble = 515;
		c.forceUp = c.forceUpStandard;
		c.camFudge = 2;

		// The window's children are, in order, Sill 0, Glass 1 and Tutorial 2, and the tests reach
		// the tutorial with GetChild(2). The sill is the solid box tagged Window.
		c.window = Make("Window", prefabs, 0, 0);
		GameObject sill = Make("Sill", c.window, 0, -2.75f);
		sill.tag = "Window";
		Box(sill, 6, 0.4f, false);
		Make("Glass", c.window, 0, 0);
		Make("Tutorial", c.window, 0, 0).active = false;

		GameObject canvas = Make("Canvas", null, 0, 0);
		c.tapToJump = Make("TapToJump", canvas, 0, 0);
		c.barController = Make("Bar", canvas, 0, 0);
		// The progress bar starts with zero width, and Status prints its x scale.
		c.barController.transform.localScale = new Vector3(0, 1, 1);
		c.resultsUI = Make("Results", canvas, 0, 0);
		c.resultsUI.active = false;
		// Fail and Win sit under Results, and all three are hidden at first.
		c.resultsFail = Make("Fail", c.resultsUI, 0, 0);
		c.resultsFail.active = false;
		c.progressText = Make("Progress", c.resultsFail, 0, 0).AddComponent<Text>();
		c.resultsWin = Make("Win", c.resultsUI, 0, 0);
		c.resultsWin.active = false;
		c.level1Text = Make("Level", canvas, 0, 0).AddComponent<TextMeshProUGUI>();
		c.level2Text = Make("NextLevel", canvas, 0, 0).AddComponent<TextMeshProUGUI>();
		c.fishBlur = Make("FishBlur", canvas, 0, 0);
		c.fishBlur.active = false;

		// Floating one chunk gap below the first cup's water.
		c.fish = Make("Fish", null, 0, 0.3f - c.spawnMove);
		// The body and a solid 0.4 box make the fish stop on rims and the sill, while it passes
		// into the water triggers.
		c.fish.AddComponent<Animator>();
		c.fish.AddComponent<Rigidbody2D>();
		Box(c.fish, 0.4f, 0.4f, false);
		fish = c.fish.AddComponent<Fish>();
		// The sprite is the fish's child 0, which the skin test reads.
		Make("Sprite", c.fish, 0, 0).AddComponent<SpriteRenderer>();
		// There are sixteen blank skins, indices 0 to 15.
		fish.fishSprites = new Sprite[16];
		for(int i = 0; i < 16; i++) {
			fish.fishSprites[i] = new Sprite();
		}
		fish.bonkSFX = c.fish.AddComponent<AudioSource>();
		fish.controller = c.gameObject;
		fish.VFX = Effect(prefabs, "Burst");
		fish.VFXSplash = Effect(prefabs, "Splash");
		fish.VFXSplashSmall = Effect(prefabs, "SplashSmall");
		// The new fish's AudioSource starts at zero plays, so the reported count starts again.
		bonks = 0;
	}

	/// <summary>
	/// The parent is set first, then localPosition, so x and y are relative to the parent. A child
	/// at y -7 of an object at y -1 ends at world y -8.
	/// </summary>
	static GameObject Make(string name, GameObject parent, float x, float y) {
		GameObject g = new GameObject(name);
		if(parent != null) {
			g.transform.parent = parent.transform;
		}
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static void Box(GameObject g, float width, float height, bool trigger) {
		Collider2D box = g.AddComponent<Collider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
	}

	// A chunk: its cup at x 0, the cup's water (the trigger) first, solid rims at its sides, and the number.
	static GameObject Chunk(GameObject prefabs, string name, float setSpeed) {
		// The rims at x ±0.5 are 0.1 thick, so their inner faces are at ±0.45, and the 1.1-wide
		// water reaches ±0.55 over them. The number sits 2.5 to the right of the cup.
		GameObject chunk = Make(name, prefabs, 0, 0);
		Chunks chunks = chunk.AddComponent<Chunks>();
		chunks.cup = Make("Cup", chunk, 0, 0);
		chunks.cup.AddComponent<Cup>().setSpeed = setSpeed;
		GameObject water = Make("Water", chunks.cup, 0, 0.3f);
		water.tag = "Cup";
		Box(water, 1.1f, 0.9f, true);
		Box(Make("Rim", chunks.cup, -0.5f, 0.25f), 0.1f, 0.8f, false);
		Box(Make("Rim", chunks.cup, 0.5f, 0.25f), 0.1f, 0.8f, false);
		chunks.numbering = Make("Number", chunk, 2.5f, 0).AddComponent<TextMeshPro>();
		return chunk;
	}

	static GameObject Effect(GameObject prefabs, string name) {
		// The tests expect such an effect to be gone after a one-second wait and its pitch to
		// change within 0.7 to 1.3.
		GameObject effect = Make(name, prefabs, 0, 0);
		effect.AddComponent<KillMe>().waitTime = 1;
		effect.AddComponent<AudioSource>();
		effect.AddComponent<PitchChanger>();
		return effect;
	}
}

/*
 * Drives the game through Game's scene, commands and frames, then checks the controller, fish and
 * cups after taps, waits and restarts. Each test first calls Start, which points PlayerPrefs at a
 * new empty temporary file and reloads the scene, so saves and objects from earlier tests do not
 * carry over. Static flags such as AudioListener.pause do carry over, and the mute and first-start
 * tests set them by hand. Place and Win steer throws by moving cups under or beside the fish.
 * Saved re-reads the file to check what was actually written.
 */
using System.IO;
using UnityEngine;
using Xunit;

// One test for each job in shared/JOBS.md, then the rules they rest on, through the example's scene and player loop.
public class GameTests {
	/// <summary>
	/// Returns the controller of the scene that Start built last.
	/// </summary>
	static Controller c { get { return Game.controller; } }

	// A fresh save, with a level and fish unless level is 0, and a fresh scene, as the example starts it.
	static void Start(int level, int fishNumber) {
		// GetTempFileName makes a new empty file, and setting the path drops the cached values, so
		// each test begins with no saves. Level 0 leaves the file empty, which the tests expect to
		// count as a first start.
		PlayerPrefs.path = Path.GetTempFileName();
		if(level > 0) {
			PlayerPrefs.SetString("previoussave", "Save Exists");
			PlayerPrefs.SetInt("level", level);
			PlayerPrefs.SetInt("fishNumber", fishNumber);
		}
		Game.Start();
	}

	/// <summary>
	/// Returns active chunks in creation order, which AssertStacked expects to rise from bottom to
	/// top. The templates under the inactive Prefabs are left out.
	/// </summary>
	static Chunks[] Built() {
		return Object.FindObjectsOfType<Chunks>();
	}

	static Cup CupOf(Chunks chunk) {
		return chunk.cup.GetComponent<Cup>();
	}

	// Puts the cup of chunk i where it stays, x from the fish.
	static void Place(int i, float x) {
		Chunks chunk = Built()[i];
		// Speed 0 keeps the cup's own movement from shifting it. Only x changes, so the chunk
		// height stays the same.
		CupOf(chunk).speed = 0;
		chunk.cup.transform.position = new Vector3(Game.fish.transform.position.x + x, chunk.cup.transform.position.y, 0);
	}

	static void Win() {
		// Tap i first puts cup i straight over the fish, so each throw should land in the next
		// cup. There are at most 30 taps, and the loop ends when results show.
		for(int i = 0; i < 30 && !c.resultsUI.active; i++) {
			if(i < Built().Length) {
				Place(i, 0);
			}
			Game.Command("tap");
		}
	}

	// Chunks spawnMove apart, and 0.75 * spawnMove more above a double-jump cup.
	static void AssertStacked(Chunks[] chunks) {
		for(int i = 1; i < chunks.Length; i++) {
			// 3 is Build's spawnMove, and 5.25 is 3 plus 0.75 times 3. Heights are compared to 3
			// decimals.
			Assert.Equal(chunks[i - 1].transform.position.y + (CupOf(chunks[i - 1]).doubleJump ? 5.25f : 3), chunks[i].transform.position.y, 3);
		}
	}

	static int Saved(string key) {
		// Setting the path to itself empties the cache, so the value is read from the file: what
		// Save wrote, not unsaved memory.
		PlayerPrefs.path = PlayerPrefs.path;
		return PlayerPrefs.GetInt(key);
	}

	[Fact]
	public void FirstStartSavesDefaults() {
		// Set first to show that the first start turns sound back on and saves mute as 0.
		AudioListener.pause = true;
		Start(0, 0);
		Assert.Equal("1 0 0", Saved("level") + " " + Saved("fishNumber") + " " + Saved("mute"));
		Assert.True(PlayerPrefs.HasKey("previoussave") && c.level == 1 && !AudioListener.pause);
	}

	[Fact]
	public void LevelBuildStacksNumberedChunksUnderTheWindow() {
		Start(0, 0);
		PlayerLoop.Frame(Game.step);
		Chunks[] chunks = Built();
		AssertStacked(chunks);
		for(int i = 0; i < 3; i++) {
			// The numbers count down: the bottom chunk shows 3 and the top one shows 1.
			Assert.Equal((3 - i).ToString(), chunks[i].numbering.text);
			float x = chunks[i].cup.transform.position.x;
			// Only the first cup is centred; the others are off centre but within 1.8 either side.
			Assert.True(i == 0 ? x == 0 : x != 0 && x >= -1.8f && x <= 1.8f);
		}
		// After the three chunks, the window is chunksParent's fourth child, 5.55 above the top
		// chunk. Its Tutorial, child 2, is shown on level 1.
		Transform window = c.chunksParent.transform.GetChild(3);
		Assert.Equal(chunks[2].transform.position.y + 5.55f, window.position.y, 3);
		Assert.True(window.GetChild(2).gameObject.active);
		Assert.Equal("1 2", c.level1Text.text + " " + c.level2Text.text);
	}

	[Fact]
	public void DifficultyPicksThePoolMovingCupsAndDoubleJumps() {
		// Per Build's tables, level 1 is easy, 5 is medium, 6 is medium and dark, and 31 is hard.
		int[] levels = { 1, 5, 6, 31 };
		string[] pools = { "Easy", "Medium", "Medium", "Hard" };
		for(int l = 0; l < 4; l++) {
			Start(levels[l], 0);
			Chunks[] chunks = Built();
			AssertStacked(chunks);
			Assert.Equal(l == 2, c.fishBlur.active);
			for(int i = 0; i < chunks.Length; i++) {
				Cup cup = CupOf(chunks[i]);
				Assert.Equal(pools[l], chunks[i].gameObject.name);
				// A cup moves only on levels after the first and above the first chunk, and then
				// at a third of its setSpeed.
				Assert.True(cup.speed == 0 || l > 0 && i > 0 && cup.speed == cup.setSpeed / 3);
				// There is no double jump on the dark level or in the top cup.
				Assert.False(cup.doubleJump && (l == 2 || i == chunks.Length - 1));
			}
		}
		// These checks read the level-31 build, the last one made.
		Assert.Contains(Built(), chunk => CupOf(chunk).doubleJump);
		Assert.Contains(Built(), chunk => CupOf(chunk).speed > 0);
	}

	[Fact]
	public void TapThrowsOnlyALowClickOnTheRestingFish() {
		Start(0, 0);
		Rigidbody2D body = Game.fish.GetComponent<Rigidbody2D>();
		// A high click leaves the fish resting and static.
		Game.Click(0.9f);
		Assert.True(c.readyToThrow && body.bodyType == RigidbodyType2D.Static);
		Game.Click(0.3f);
		float v = body.velocity.y;
		Assert.True(v > 0 && !c.tapToJump.active && !Game.fish.GetComponent<Collider2D>().enabled);
		// A second low tap in flight adds nothing: the velocity keeps falling.
		Game.Click(0.3f);
		Assert.True(body.velocity.y < v);
		// The fish's collider is off on the way up and comes back on once the fish falls.
		while(body.velocity.y > 0) {
			PlayerLoop.Frame(Game.step);
		}
		Assert.True(Game.fish.GetComponent<Collider2D>().enabled);
	}

	[Fact]
	public void LandingSettlesTheFishAndSlidesItsCup() {
		Start(0, 0);
		Cup cup = CupOf(Built()[0]);
		cup.doubleJump = true;
		Game.Command("tap");
		Assert.Same(cup.transform.GetChild(0), Game.fish.transform.parent);
		Assert.Equal(c.forceUpDouble, c.forceUp);
		// The bar stands at a quarter after the first landing.
		Assert.Equal(0.25f, c.barController.transform.localScale.x, 2);
		Assert.True(c.readyToThrow && cup.hasBeenIn && cup.speed == cup.setSpeed);
		Assert.Contains(Object.FindObjectsOfType<KillMe>(), effect => effect.gameObject.name == "Splash");
		Game.Command("wait 0.5");
		// Half a second later, the camera has reached y 2.
		Assert.Equal(2, Camera.main.transform.position.y, 2);
		Assert.NotEqual(0, cup.transform.position.x);

		// Back into the cup it has been in: the bar stays, and a plain cup gives the standard force.
		cup.doubleJump = false;
		Game.Click(0.3f);
		Assert.Null(Game.fish.transform.parent);
		Place(0, 0);
		// Cup 0 sits under the fish and cup 1 beside it, so the throw comes back down into cup 0.
		Place(1, 1.5f);
		Game.Fly();
		Assert.Same(cup.transform.GetChild(0), Game.fish.transform.parent);
		Assert.Equal(c.forceUpStandard, c.forceUp);
		Assert.Equal(1, c.chunksComplete);
	}

	[Fact]
	public void MissEndsInTheDeathZoneWithTheProgress() {
		Start(0, 0);
		Game.Command("tap");
		Game.Click(0.3f);
		// Both cups sit 1.5 to the side, so the fish falls past them into the death zone.
		Place(0, 1.5f);
		Place(1, 1.5f);
		Game.Fly();
		Assert.True(!Game.fish.gameObject.active && c.resultsFail.active && !c.resultsWin.active);
		// One of three chunks is done.
		Assert.Equal("33% COMPLETE", c.progressText.text);
		// After a fail, a tap changes nothing.
		Assert.Equal(Game.Status(), Game.Command("tap"));
	}

	[Fact]
	public void WinSavesTheNextLevelAndFishAndRestartBuildsIt() {
		Start(1, 14);
		Win();
		Assert.True(c.resultsWin.active && !c.resultsFail.active && c.barController.transform.localScale.x >= 1);
		// Fish 14 becomes 15, and after the next win 15 wraps to 0.
		Assert.Equal("2 15", Saved("level") + " " + Saved("fishNumber"));
		Game.Command("restart");
		Assert.Equal("2 3", c.level1Text.text + " " + c.level2Text.text);
		// Level 2 has four chunks, so the window is child 4, and its tutorial is hidden.
		Assert.False(c.resultsUI.active || c.chunksParent.transform.GetChild(4).GetChild(2).gameObject.active);
		Win();
		Assert.Equal("3 0", Saved("level") + " " + Saved("fishNumber"));
	}

	[Fact]
	public void HittingARimBonksAndPushesTheFishOff() {
		Start(0, 0);
		Game.Command("tap");
		Game.Click(0.3f);
		Place(0, 1.5f);
		// Cup 1's left rim ends up 0.1 right of where the fish was, inside the fish's 0.2
		// half-width, so the fish strikes it.
		Place(1, 0.6f);
		Game.Fly();
		Assert.Equal(1, Game.fish.bonkSFX.plays);
		Assert.InRange(Game.fish.bonkSFX.pitch, 1.8f, 2f);
		Assert.True(c.resultsFail.active);
	}

	[Fact]
	public void MuteTogglesAllAudioAndIsSaved() {
		Start(0, 0);
		Game.Command("mute");
		Assert.True(AudioListener.pause && Saved("mute") == 1);
		// Cleared by hand, so the restart has to restore it from the save.
		AudioListener.pause = false;
		Game.Command("restart");
		Assert.True(AudioListener.pause);
		Game.Command("mute");
		Assert.False(AudioListener.pause || Saved("mute") == 1);
	}

	[Fact]
	public void FishShowsTheSavedSkin() {
		Start(1, 7);
		// The saved fishNumber 7 picks skin 7.
		Assert.Same(Game.fish.fishSprites[7], Game.fish.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);
	}

	[Fact]
	public void EffectsChangePitchAndRemoveThemselves() {
		Start(0, 0);
		Game.Click(0.3f);
		Game.Command("wait 0.1");
		// A throw from rest leaves a SplashSmall effect, which is the first KillMe found.
		KillMe splash = Object.FindObjectsOfType<KillMe>()[0];
		Assert.Equal("SplashSmall", splash.gameObject.name);
		float pitch = splash.GetComponent<AudioSource>().pitch;
		Assert.True(pitch != 1 && pitch >= 0.7f && pitch <= 1.3f);
		// One second, its waitTime, removes it.
		Game.Command("wait 1");
		Assert.DoesNotContain(splash, Object.FindObjectsOfType<KillMe>());
	}

	[Fact]
	public void StartPieceCentresTheCup() {
		Start(0, 0);
		PlayerLoop.Frame(Game.step);
		Chunks chunk = Built()[1];
		// StartPiece is called directly on the second chunk and moves its cup back to x 0.
		chunk.StartPiece();
		Assert.Equal(0, chunk.cup.transform.position.x);
	}

	[Fact]
	public void LevelPastTheTablesStillPlays() {
		// Level 150 is past the end of the 100-entry tables.
		Start(150, 0);
		Game.Command("tap");
		Assert.True(c.readyToThrow && c.chunksComplete == 1);
	}
}

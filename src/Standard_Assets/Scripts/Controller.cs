/*
 * Runs a level. Awake loads or creates the saved progress and mute state. Start builds the level's
 * stack of chunks with a window above them, and each tap then launches the fish upward. Fish
 * reports back through NextRound after a cup landing, UpdateBar to grow the progress bar, Death on
 * a fall and Win when it reaches the window. The level, chunksComplete, forceUp and dead fields
 * carry state across these calls: Fish writes forceUp before each jump, and Update reads dead and
 * readyToThrow to decide whether a tap counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class Controller : MonoBehaviour {

	/// <summary>
	/// These three arrays are indexed by level, capped at 99 wherever they are read, so each needs
	/// at least 100 entries.
	/// </summary>
	public int[] levelChunks;
	public int[] levelDifficulty; //0, 1, 2
	public bool[] levelIsDark;
	public int level = 1;
	public GameObject[] easyChunks;
	public GameObject[] mediumChunks;
	public GameObject[] hardChunks;
	public GameObject chunksParent;
	public GameObject chunkSpawner;
	public float spawnMove;
	public bool readyToThrow = true;
	public GameObject fish;
	/// <summary>
	/// Force for the next tap. Fish copies forceUpStandard or forceUpDouble into it on each cup
	/// landing.
	/// </summary>
	public float forceUp;
	public float forceUpStandard;
	public float forceUpDouble;
	public float camFudge;
	public GameObject tapToJump;
	public GameObject barController;
	/// <summary>
	/// A float, so the bar ratio and the percentage divide without integer truncation. It counts
	/// first landings in each cup plus the window hit.
	/// </summary>
	public float chunksComplete;
	public GameObject window;
	public bool doubleJump;
	public bool dead;
	public GameObject resultsUI;
	public GameObject resultsFail;
	public GameObject resultsWin;
	public Text progressText;
	public TextMeshProUGUI level1Text;
	public TextMeshProUGUI level2Text;
	public GameObject fishBlur;
	public bool cupMove;
	public int mute;

	// Use this for initialization
	public virtual void Awake () {
		// Runs on first launch only: it writes defaults and a marker key so later launches skip
		// this block.
		if(!PlayerPrefs.HasKey("previoussave")) {
			print("No save found - creating defaults");
			PlayerPrefs.SetInt("level", 1);
			PlayerPrefs.SetInt("fishNumber", 0);
			PlayerPrefs.SetInt("mute", 0);
			PlayerPrefs.SetString("previoussave", "Save Exists");
			PlayerPrefs.Save();
		}

		// Read in Awake so the level is known before Start calls LoadLevel. After Win saves
		// level+1, the scene reload in Restart comes back here and plays the next level.
		level = PlayerPrefs.GetInt("level");
		mute = PlayerPrefs.GetInt("mute");

		if(mute == 0) {
			AudioListener.pause = false;
		} else {
			AudioListener.pause = true;
		}
	}

	public virtual void Start () {
		LoadLevel();

		//Set Text
		level1Text.text = level.ToString();
		level2Text.text = (level + 1).ToString();
		

		fish.GetComponent<Animator>().Play("FishFloat",0,0);
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if(Input.GetMouseButtonDown(0) && readyToThrow && !dead)	{
				// Taps in the top fifth of the screen are ignored: on a 1920-pixel-high screen any
				// y of 1536 or more does nothing.
				if(!(Input.mousePosition.y >= Screen.height * 0.8f)){
				fish.GetComponent<Animator>().Play("FishIdle",0,0);
				tapToJump.active = false;
				readyToThrow = false;
				fish.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
				// The collider stays off while the fish rises. Fish.Update turns it back on once
				// vertical velocity goes negative, so the fish only lands on the way down.
				fish.GetComponent<Collider2D>().enabled = false;
				fish.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, forceUp));

				// Once every chunk has been counted the next target is the window, so Jump is told
				// to prepare for it.
				if(chunksComplete == levelChunks[Math.Min(level, 99)])	{
					StartCoroutine(fish.GetComponent<Fish>().Jump(true));
				} else {
					StartCoroutine(fish.GetComponent<Fish>().Jump(false));
				}
			}

		}
	}

	public virtual void OnTriggerEnter2D(Collider2D other) {

	}

	public virtual void OnCollisionEnter2D(Collision2D coll) {

	}

	/// <summary>
	/// Fish calls this 0.4 s after a landing, passing the cup it landed in.
	/// </summary>
	public virtual void NextRound(GameObject newCup) {
		fish.GetComponent<Animator>().Play("FishFloat2", 0, 0);

		readyToThrow = true;
		// Restores full speed, since cups moved during LoadLevel run at a third of it. Move(false)
		// marks the cup visited, so landing in it again later does not add to chunksComplete.
		newCup.GetComponent<Cup>().speed = newCup.GetComponent<Cup>().setSpeed;
		newCup.GetComponent<Cup>().Move(false);
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash("y", newCup.transform.position.y + camFudge, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
	}

	public virtual void LoadLevel() {
		// Levels above 99 reuse the settings of entry 99.
		int difIndex = level;
		if(difIndex > 99) {
			difIndex = 99;
		}
		
		// Once fishBlur is on, every loop below forces r to 0, so dark levels get no double-jump
		// cups.
		if(levelIsDark[difIndex]) {
			fishBlur.active = true;
		}

		if(levelDifficulty[difIndex] == 0) {
			for(int i = 0; i < levelChunks[difIndex]; i ++) {
				// Integer Random.Range excludes its upper bound, so r and cm run from 0 to 99.
				// Here r > 80 gives about a 19% double-jump chance, never on the last chunk.
				int r = UnityEngine.Random.Range(0,100);
				int cm = UnityEngine.Random.Range(0,100);
				if(cm > 100) {
					cupMove = true;
				}

				if(fishBlur.active) {
					r = 0;
				}

				if(r > 80 && i < levelChunks[difIndex] - 1 ) {
						doubleJump = true;
					}
				GameObject newChunk = Instantiate(easyChunks[UnityEngine.Random.Range(0,easyChunks.Length)], chunksParent.transform, false);
				newChunk.transform.position = chunkSpawner.transform.position;

				if(cupMove == true) {
					//move cup or jellyfish or hanger
					if(i > 0) {
						// Instantiate has already run the cup's Awake, so setSpeed is scaled and
						// this moving cup starts at a third of it.
						newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().speed = newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().setSpeed / 3;
						newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().Move(true);
					}
					cupMove = false;
				}

				if(doubleJump == true) {
						newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().doubleJump = true;
						// A double-jump cup gets an extra gap of 0.75 spawnMove above it: with
						// spawnMove 2 the next chunk sits 3.5 higher instead of 2.
						chunkSpawner.transform.position = new Vector3(chunkSpawner.transform.position.x, chunkSpawner.transform.position.y + (spawnMove * 0.75f), chunkSpawner.transform.position.z);
						doubleJump = false;
				}
				chunkSpawner.transform.position = new Vector3(chunkSpawner.transform.position.x, chunkSpawner.transform.position.y + spawnMove, chunkSpawner.transform.position.z);
				newChunk.GetComponent<Chunks>().SetNumber(levelChunks[difIndex] - i);
				if(i == 0) {
					newChunk.GetComponent<Chunks>().startPiece = true;
				}
				newChunk.GetComponent<Chunks>().numbering.text = (levelChunks[difIndex] - i).ToString();
			}
		} else if(levelDifficulty[difIndex] == 1) {
			for(int i = 0; i < levelChunks[difIndex]; i ++) {
				
			int r = UnityEngine.Random.Range(0,100);
			int cm = UnityEngine.Random.Range(0,100);
			// Medium: cm over 70 sets about 29% of chunks after the first moving, and r over 60
			// gives about 39% double jumps.
			if(cm > 70) {
				cupMove = true;
			}

			if(fishBlur.active) {
				r = 0;
			}

			if(r > 60 && i < levelChunks[difIndex] - 1 ) {
					doubleJump = true;
				}
			GameObject newChunk = Instantiate(mediumChunks[UnityEngine.Random.Range(0,mediumChunks.Length)], chunksParent.transform, false);
			newChunk.transform.position = chunkSpawner.transform.position;

			if(cupMove == true) {
					//move cup or jellyfish or hanger
					if(i > 0) {
						newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().speed = newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().setSpeed / 3;
						newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().Move(true);
					}
					cupMove = false;
				}

				if(doubleJump == true) {
						newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().doubleJump = true;
						chunkSpawner.transform.position = new Vector3(chunkSpawner.transform.position.x, chunkSpawner.transform.position.y + (spawnMove * 0.75f), chunkSpawner.transform.position.z);
						doubleJump = false;
				}
			chunkSpawner.transform.position = new Vector3(chunkSpawner.transform.position.x, chunkSpawner.transform.position.y + spawnMove, chunkSpawner.transform.position.z);

			newChunk.GetComponent<Chunks>().SetNumber(levelChunks[difIndex] - i);
			if(i == 0) {
				newChunk.GetComponent<Chunks>().startPiece = true;
			}

		}
		} else if(levelDifficulty[difIndex] == 2) {
			for(int i = 0; i < levelChunks[difIndex]; i ++) {

			int r = UnityEngine.Random.Range(0,100);
			if(fishBlur.active) {
				r = 0;
			}

			// Hard: r over 40 gives about 59% double jumps, and cm over 25 makes about 74% of cups
			// move.
			if(r > 40 && i < levelChunks[difIndex] - 1 ) {
					doubleJump = true;
				}

			int cm = UnityEngine.Random.Range(0,100);
			if(cm > 25) {
				cupMove = true;
			}

			GameObject newChunk = Instantiate(hardChunks[UnityEngine.Random.Range(0,hardChunks.Length)], chunksParent.transform, false);
			newChunk.transform.position = chunkSpawner.transform.position;

			if(doubleJump == true) {
					newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().doubleJump = true;
					chunkSpawner.transform.position = new Vector3(chunkSpawner.transform.position.x, chunkSpawner.transform.position.y + (spawnMove * 0.75f), chunkSpawner.transform.position.z);
					doubleJump = false;
			}

			if(cupMove == true) {
					//move cup or jellyfish or hanger
					if(i > 0) {
						newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().speed = newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().setSpeed / 3;
						newChunk.GetComponent<Chunks>().cup.GetComponent<Cup>().Move(true);
					}
					cupMove = false;
				}
			chunkSpawner.transform.position = new Vector3(chunkSpawner.transform.position.x, chunkSpawner.transform.position.y + spawnMove, chunkSpawner.transform.position.z);

			newChunk.GetComponent<Chunks>().SetNumber(levelChunks[difIndex] - i);
			if(i == 0) {
				newChunk.GetComponent<Chunks>().startPiece = true;
			}

		
		}
		
		}

		// The spawner already stands spawnMove above the last chunk, so the window ends up 1.85
		// spawnMove above that chunk.
		chunkSpawner.transform.position = new Vector3(chunkSpawner.transform.position.x, chunkSpawner.transform.position.y + (spawnMove * 0.85f), chunkSpawner.transform.position.z);
		GameObject newWindow = Instantiate(window, chunksParent.transform, false);
		newWindow.transform.position = chunkSpawner.transform.position;

		if(level == 1) {
			// The window's third child is shown only on level 1.
			newWindow.transform.GetChild(2).gameObject.active = true;
		}
	}

	/// <summary>
	/// hasBeenIn true means a revisit, which animates the bar without counting a new chunk.
	/// </summary>
	public virtual IEnumerator UpdateBar(bool hasBeenIn) {
		if(!hasBeenIn) {
				chunksComplete += 1;
			}
		
		// The target is chunksComplete over the chunk count plus one, the extra slot being the
		// window hit. With 10 chunks and 3 done the bar grows 0.01 per frame until x passes about
		// 0.273; the window hit brings the target to 11/11.
		while(barController.transform.localScale.x < (chunksComplete / (levelChunks[Math.Min(level, 99)] + 1)))
		{
			barController.transform.localScale = new Vector3(barController.transform.localScale.x + 0.01f, barController.transform.localScale.y, barController.transform.localScale.z);
			yield return null;
		}
	}

	public virtual void Death() {
		// Guarded so repeated death triggers show results only once. Setting dead also stops
		// Update from accepting taps.
		if(!dead) {
			fish.active = false;
			dead = true;
			resultsUI.active = true;
			resultsFail.active = true;
			// Percentage of chunks cleared: 3 of 10 shows "30% COMPLETE".
			progressText.text = (chunksComplete / levelChunks[Math.Min(level, 99)] * 100).ToString("F0") + "% COMPLETE";
		}
	}

	public virtual IEnumerator Win() {
		yield return new WaitForSeconds(1f);
		resultsUI.active = true;
		resultsWin.active = true;
		int fishNumber = PlayerPrefs.GetInt("fishNumber");
		fishNumber++;
		// Cycles the saved fish through 0 to 15, the values Fish.Awake uses to index fishSprites.
		if(fishNumber > 15) {
			fishNumber = 0;
		}
		PlayerPrefs.SetInt("fishNumber", fishNumber);
		level ++;
		PlayerPrefs.SetInt("level", level);
		PlayerPrefs.Save();
	}

	public virtual void Restart() {
		// Reloading the current scene reruns Awake, which picks up the level saved by Win.
		Application.LoadLevel(Application.loadedLevel);
	}

	public virtual void Mute() {
		// Toggles from the live pause state and saves it, so Awake restores it on the next launch.
		if(AudioListener.pause) {
			AudioListener.pause = false;
			mute = 0;
			PlayerPrefs.SetInt("mute", 0);
			PlayerPrefs.Save();
		} else {
			AudioListener.pause = true;
			mute = 1;
			PlayerPrefs.SetInt("mute", 1);
			PlayerPrefs.Save();
		}
	}

	public virtual void Main () {

	}
}

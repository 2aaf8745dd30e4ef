/*
 * Drives the fish. It waits as a static body, is launched by Controller, and turns and becomes
 * collidable as it falls. It then snaps into the cup trigger it hits, or ends the level on a death
 * trigger or the window. A landing reports back to Controller in order: set the next jump force,
 * update the bar, then call NextRound after 0.4 seconds. The saved fishNumber picks its sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class Fish : MonoBehaviour {

	public bool jumping;
	public bool setTurn;
	public GameObject controller;
	public GameObject myCup;
	public bool window;
	public bool win;
	public GameObject VFX;
	public GameObject VFXSplash;
	public GameObject VFXSplashSmall;
	public AudioSource bonkSFX;
	public int fishNumber;
	public Sprite[] fishSprites;

	// Use this for initialization
	public virtual void Awake () {
		fishNumber = PlayerPrefs.GetInt("fishNumber");
		// fishSprites needs an entry for every saved value from 0 to 15.
		transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = fishSprites[fishNumber];
	}

	public virtual void Start () {
		// Stays static until Controller.Update switches it to Dynamic for a jump.
		GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if(jumping) {
			// setTurn makes this run once per jump, at the top of the arc.
			if(GetComponent<Rigidbody2D>().velocity.y < 0 && !setTurn) {
				if(window) {
					transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = -4;
				}
				setTurn = true;
				GetComponent<Collider2D>().enabled = true;
				iTween.RotateTo(gameObject, iTween.Hash("z", 90, "time", 0.4f, "easetype", iTween.EaseType.easeOutSine));
			}
		}
	}

	public virtual IEnumerator OnTriggerEnter2D(Collider2D other) {
		if(other.tag == "Death") {
			controller.GetComponent<Controller>().Death();
		}

		if(other.tag == "Cup") {
			// The trigger is a child of the cup object, so the Cup component sits on its parent.
			// Zeroing speed ends its movement coroutine.
			other.transform.parent.GetComponent<Cup>().speed = 0;
			if(other.transform.parent.GetComponent<Cup>().doubleJump) {
				controller.GetComponent<Controller>().forceUp = controller.GetComponent<Controller>().forceUpDouble;
			} else {
				controller.GetComponent<Controller>().forceUp = controller.GetComponent<Controller>().forceUpStandard;
			}
			GameObject newVFX = Instantiate(VFXSplash, null, false);
			newVFX.transform.position = transform.position;
			setTurn = false;
			GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
			iTween.MoveTo(gameObject, iTween.Hash("position", other.transform.position, "time", 0.4f, "easetype", iTween.EaseType.easeOutSine));
			iTween.RotateTo(gameObject, iTween.Hash("z", 0, "time", 0.4f, "easetype", iTween.EaseType.easeOutSine));
			// Parenting to the trigger carries the fish along when the cup moves again after
			// NextRound.
			transform.parent = other.transform;
			myCup = other.gameObject;
			bool isPrevious = false;
			// Read before NextRound calls Move(false), so the first landing in a cup still counts
			// as new.
			if(other.transform.parent.gameObject.GetComponent<Cup>().hasBeenIn) {
				isPrevious = true;
			}
			StartCoroutine(controller.GetComponent<Controller>().UpdateBar(isPrevious));
			// Matches the 0.4 s move and rotate tweens, so the next round starts once the fish has
			// settled.
			yield return new WaitForSeconds(0.4f);
			controller.GetComponent<Controller>().NextRound(other.transform.parent.gameObject);
		}
	}

	public virtual void OnCollisionEnter2D(Collision2D coll) {
		if(coll.gameObject.tag == "Window" && !win) {
			GameObject newVFX = Instantiate(VFX, null, false);
			newVFX.transform.position = transform.position;
			newVFX.transform.position = new Vector3(newVFX.transform.position.x, newVFX.transform.position.y + 1, newVFX.transform.position.z);
			win = true;
			// Counts the window as the final slot so the bar fills completely.
			StartCoroutine(controller.GetComponent<Controller>().UpdateBar(false));
			StartCoroutine(controller.GetComponent<Controller>().Win());
			transform.GetChild(0).gameObject.active = false;
		} else {
			if(!win) {
				// Any other collision before winning plays a bonk at a random pitch between 1.8
				// and 2.
				bonkSFX.pitch = UnityEngine.Random.Range(1.8f,2f);
				bonkSFX.Play();
			}
		}
	}
		
	public virtual IEnumerator Jump(bool isWindow) {
		if(isWindow) {
			window = true;
		}
		jumping = true;
		iTween.RotateTo(gameObject, iTween.Hash("z", -90f, "time", 0.15f, "easetype", iTween.EaseType.easeOutSine));
		// Unparented so the fish leaves the cup instead of moving with it. The small splash
		// appears 0.05 s later at its new position.
		transform.parent = null;
		yield return new WaitForSeconds(0.05f);
		GameObject newVFX = Instantiate(VFXSplashSmall, null, false);
		newVFX.transform.position = transform.position;
	}

	public virtual void Main () {

	}
}

/*
 * Slides a cup back and forth between x -1.8 and 1.8 until its speed is zero. It also records
 * whether the fish has landed in it and whether landing there gives a double jump. Controller
 * starts the motion through Move, and Fish stops it by zeroing speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class Cup : MonoBehaviour {

	public float speed;
	public float setSpeed;
	public bool hasBeenIn;
	public bool doubleJump;

	// Use this for initialization
	public virtual void Awake () {
		// Scaled once per instance, so speed in units per second is setSpeed times 62.5: an
		// inspector value of 0.04 becomes 2.5.
		setSpeed *= 62.5f;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		print(Time.deltaTime);
	}

	public virtual void OnTriggerEnter2D(Collider2D other) {

	}

	public virtual void OnCollisionEnter2D(Collision2D coll) {

	}

	/// <summary>
	/// notIn false, as passed by NextRound, marks the cup visited. The starting direction is a
	/// 50/50 pick.
	/// </summary>
	public virtual void Move(bool notIn) {
		if(!notIn) {
			hasBeenIn = true;
		}
		int index = UnityEngine.Random.Range(0,2);
		if(index == 0) {
			StartCoroutine(MoveLeft());
		} else {
			StartCoroutine(MoveRight());
		}
	}

	public virtual IEnumerator MoveLeft() {
		// Each inner loop also checks speed, so setting speed to 0 stops the coroutine on its next
		// frame.
		while(speed > 0) {
			while(transform.position.x > -1.8f && speed > 0)
			{
				transform.position = new Vector3(transform.position.x - speed * Time.deltaTime, transform.position.y, transform.position.z);
				yield return null;
			}
			
			while(transform.position.x < 1.8f && speed > 0)
			{
				transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, transform.position.z);
				yield return null;
			}
		}
		
	}
	public virtual IEnumerator MoveRight() {
	while(speed > 0) {
			while(transform.position.x < 1.8f && speed > 0)
			{
				transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, transform.position.y, transform.position.z);
				yield return null;
			}
			
			while(transform.position.x > -1.8f && speed > 0)
			{
				transform.position = new Vector3(transform.position.x - speed * Time.deltaTime, transform.position.y, transform.position.z);
				yield return null;
			}
		}
	}

	public virtual void Main () {

	}
}

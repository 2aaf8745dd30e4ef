/*
 * Gives its AudioSource a random pitch between 0.7 and 1.3 once, on Start. Its other handlers do
 * nothing.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PitchChanger : MonoBehaviour {

	// Use this for initialization
	public virtual void Awake () {
		
	}

	public virtual void Start () {
				// Set once per object, so every later play keeps this pitch.
				GetComponent<AudioSource>().pitch = UnityEngine.Random.Range(0.7f, 1.3f);
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if(Input.GetMouseButtonDown(0))	{
			
		}
	}

	public virtual void OnTriggerEnter2D(Collider2D other) {

	}

	public virtual void OnCollisionEnter2D(Collision2D coll) {

	}

	public virtual void Main () {

	}
}

/*
 * Holds one segment's cup and number label. On Start the cup moves to a random x between -1.8 and
 * 1.8 unless the chunk is the start piece. SetNumber writes the countdown number that Controller
 * assigns.
 */
using UnityEngine;
using System;
using TMPro;

[System.Serializable]
public class Chunks : MonoBehaviour {

	public GameObject cup;
	public bool startPiece;
	public TextMeshPro numbering;

	// Use this for initialization
	public virtual void Awake () {
		
	}

	public virtual void Start () {
		if(!startPiece) {
			// Start runs after Controller.LoadLevel has set startPiece on the first chunk, so that
			// chunk's cup keeps its prefab x.
			cup.transform.position = new Vector3(UnityEngine.Random.Range(-1.8f, 1.8f), cup.transform.position.y, cup.transform.position.z);
		}
		
	}

	public virtual void StartPiece() {
		cup.transform.position = new Vector3(0, cup.transform.position.y, cup.transform.position.z);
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

	public virtual void SetNumber(int chunkNumber) {
		// The label counts down as the stack rises: with 5 chunks the bottom shows 5 and the top
		// shows 1.
		numbering.text = chunkNumber.ToString();
	}

	public virtual void Main () {

	}
}

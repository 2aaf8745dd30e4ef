using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class KillMe : MonoBehaviour {

	public float waitTime;

	// Use this for initialization
	public virtual void Start () {
		StartCoroutine(TimeToDie());
	}
	
	// Update is called once per frame
	public virtual void Update () {
		
	}

	public virtual IEnumerator TimeToDie() {
		yield return new WaitForSeconds(waitTime);
		Destroy(gameObject);
	}

	public virtual void Main () {

	}
}

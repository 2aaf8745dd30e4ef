// Stand-in for iTween, the tweening script: MoveTo and RotateTo over time along two eases, as the scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween {
	public enum EaseType { easeOutSine, easeInOutSine }

	class Tween {
		public GameObject target;
		public bool rotate;
		public Vector3 from, to;
		public float time, elapsed;
		public EaseType ease;
	}

	static List<Tween> tweens = new List<Tween>();

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for(int i = 0; i < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Vector3 from = target.transform.position;
		Vector3 to = args.ContainsKey("position") ? (Vector3)args["position"] : new Vector3(from.x, Convert.ToSingle(args["y"]), from.z);
		Add(target, false, from, to, args);
	}

	public static void RotateTo(GameObject target, Hashtable args) {
		Add(target, true, new Vector3(0, 0, target.transform.rotationZ), new Vector3(0, 0, Convert.ToSingle(args["z"])), args);
	}

	static void Add(GameObject target, bool rotate, Vector3 from, Vector3 to, Hashtable args) {
		for(int i = tweens.Count - 1; i >= 0; i--) {
			if(tweens[i].target == target && tweens[i].rotate == rotate) {
				tweens.RemoveAt(i);
			}
		}
		// Only time and easetype are read, and easetype must be the enum, so a missing or string
		// value throws here. iTween itself accepts ease names and has a default ease.
		tweens.Add(new Tween { target = target, rotate = rotate, from = from, to = to, time = Convert.ToSingle(args["time"]), ease = (EaseType)args["easetype"] });
	}

	internal static void Step(float deltaTime) {
		foreach(Tween t in tweens.ToArray()) {
			t.elapsed += deltaTime;
			double k = Math.Min(1, t.elapsed / t.time);
			k = t.ease == EaseType.easeOutSine ? Math.Sin(k * Math.PI / 2) : (1 - Math.Cos(k * Math.PI)) / 2;
			Vector3 v = t.from + (t.to - t.from) * (float)k;
			if(t.rotate) {
				t.target.transform.rotationZ = v.z;
			} else {
				t.target.transform.position = v;
			}
			if(t.elapsed >= t.time) {
				tweens.Remove(t);
			}
		}
	}

	internal static void Clear() {
		tweens.Clear();
	}
}

/*
 * Bobs the object between its start position and a point slightly above, only while its renderer
 * is visible; visibility callbacks start and stop the per-frame coroutine, and the animate check
 * keeps a second one from starting.
 */
using UnityEngine;
using System.Collections;
using System;
using Ralrono;

public class Cloud : MonoBehaviour {

	static float MOVE_Y = 0.03f;
	static float MOVE_Y_TIME_MIN = 1f;
	static float MOVE_Y_TIME_MAX = 1.5f;
	
	private float _moveTime;

	Coroutine animate;
	Vector3 pos1;
	Vector3 pos2;

    void Awake(){
		pos1 = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		pos2 = new Vector3(transform.position.x, transform.position.y + MOVE_Y, transform.position.z);	
		_moveTime = UnityEngine.Random.Range(MOVE_Y_TIME_MIN, MOVE_Y_TIME_MAX);
	}

	IEnumerator AnimateCoroutine() {
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.5f));

		while (true) {
			// One up-down trip takes 2/_moveTime seconds, e.g. 1.6 s at 1.25.
			transform.position = Vector3.Lerp(pos1, pos2, Mathf.PingPong(Time.time * _moveTime, 1.0f));
			yield return null;
		}
	}

	void OnBecameVisible(){
		if (animate == null) {
			animate = StartCoroutine (AnimateCoroutine ());
		}
	}

	void OnBecameInvisible() { 
		if (animate != null) {
			StopCoroutine(animate);
			animate = null;
		}
	}
			
}

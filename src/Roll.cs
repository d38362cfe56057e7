/*
 * Lets players tilt a table and throw dice, and shows the total of the dice values. Each physics
 * step rebuilds the die list from the children of the "cubes" object and finds "PlaneTable", so
 * dice added at runtime are picked up. Update then tilts, throws and sums using that list, and
 * OnGUI draws the sum.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Roll : MonoBehaviour {

	public DiceScript[] dices;

	private int summ;

	private GameObject table;

	void FixedUpdate() {
		List<GameObject> listDices = new List<GameObject>();
		foreach (Transform t in GameObject.Find("cubes").transform) {
			listDices.Add(t.gameObject);
		}
		dices = listDices.Select(o=>o.GetComponent<DiceScript>()).ToArray();
		table = GameObject.Find("PlaneTable");
	}

	void Update() {
		var mx = Input.GetAxis("Vertical");
		if (mx!=0) {
			table.transform.RotateAround(Vector3.right, mx*Time.deltaTime);
		}
		
		var mz = Input.GetAxis("Horizontal");
		if (mz != 0) {
			table.transform.RotateAround(Vector3.back, mz * Time.deltaTime);
		}

		// Eases the table back toward level every frame, so it settles flat once the arrow keys
		// are released.
		table.transform.rotation = Quaternion.Lerp(table.transform.rotation, Quaternion.identity, Time.deltaTime);

		if (Input.GetKeyDown(KeyCode.Space)) {
			foreach (var d in dices) {
				float power = 100;
				d.rigidbody.AddForce(new Vector3 (UnityEngine.Random.Range (-power, power), power, UnityEngine.Random.Range (-power, power))
					);
				d.rigidbody.AddTorque(UnityEngine.Random.onUnitSphere*100, ForceMode.Acceleration);
			}
		}
		summ = 0;
		foreach(var d in dices) {
			summ+=d.value;
		}
	}

	void OnGUI() {
		GUI.Label(new Rect(50, 50, 300, 200), summ.ToString());
	}
}

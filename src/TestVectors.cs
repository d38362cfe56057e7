/*
 * Lays out kinematic dice for checking side vectors, with one column per prefab and one row per
 * side, three units apart. Each copy is named after its side key and rotated so that the side's
 * vector points along Vector3.forward.
 */
using UnityEngine;

public class TestVectors : MonoBehaviour {

	// Use this for initialization
	void Start () {

		Material mat = Preload.Instance.GetMaterial(0);
		int x=0;
		foreach(var go in Preload.Instance.GetAllPrefabs()) {
			GameObject tmp = Instantiate(go) as GameObject;
		var sides = tmp.GetComponent<DiceScript>().GetSides();
		Destroy(tmp);
			int y = 0;
		foreach(var side in sides) {
				GameObject inst = Instantiate(go) as GameObject;
				inst.renderer.material = mat;
				inst.name = inst.name+" "+side.Key.ToString();
				inst.transform.position = new Vector3(x, y, 0);
				inst.transform.localRotation =  Quaternion.FromToRotation(side.Value.normalized, Vector3.forward);
				inst.rigidbody.isKinematic = true;
				y+=3;
			}
			x+=3;
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

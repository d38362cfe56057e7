/*
 * Records a chosen die as prefab and material indices and resolves both through Preload when it is
 * constructed. Instantiate creates a copy with that material, tints its second slot with
 * "_symbol_color" and keeps its DiceScript in Script.
 */
using UnityEngine;

public class StoneClass {
	public DiceScript Script;

	public int PrefabId;
	public int MaterialId;

	GameObject sourcePrefab;
	Material sourceMaterial;

	GameObject ObjectInstance;

	public StoneClass( int prefab, int material ){
		PrefabId = prefab;
		MaterialId = material;

		sourcePrefab = Preload.Instance.GetPrefab(prefab);
		sourceMaterial = Preload.Instance.GetMaterial(material);
	}


	public GameObject Instantiate() {
		GameObject go = Object.Instantiate(sourcePrefab)as GameObject;
		go.renderer.material = sourceMaterial;
		go.renderer.materials[1].SetColor("_Color",sourceMaterial.GetColor("_symbol_color"));
		Script =  go.GetComponent<DiceScript>();

		return go;
	}

}

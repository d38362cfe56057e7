/*
 * Runs the die selection screen, which instantiates every prefab as a kinematic stone in a
 * horizontal carousel, all sharing the current material. Horizontal drags from TouchHelper scroll
 * stonePosY. Update makes it coast or snap, lays the stones out and makes the stone nearest the
 * centre the current one. The arrow buttons cycle materials, which rebuilds the stones. The plus
 * button and a centre tap add a StoneClass to GameStatus and load the main scene, while back and
 * Escape load it without adding.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Selector : MonoBehaviour {

	public GUISkin skin;

	GameObject[] stonesPrefabs;
	Material[] customMaterials;

	int currentStoneIndex, currentMaterialIndex;


	List<GameObject> stones;

	float stonePosY;

	float bottomButtonsHeight ;
	/// <summary>
	/// These are the limits of the middle band where touches count, and OnGUI sets them each frame.
	/// Before the first OnGUI both are zero, so the touch handlers reject almost every position.
	/// </summary>
	float rollsActionUp, rollsActionDown;

	Vector2 startTouche;
	float space = 3;
	Vector2 prewDrag;
	bool command;

	Material CurrentMaterial {
		get { 
			return customMaterials[currentMaterialIndex];
		}
	}

	GameObject CurrentStonePrefab {
		get { 
			return stones[currentStoneIndex];
		}
	}

	void Awake() {
		stonesPrefabs = Preload.Instance.GetAllPrefabs();
		customMaterials = Preload.Instance.GetAllMaterials();
		stones = new List<GameObject>();
		currentStoneIndex = PlayerPrefs.GetInt("stone_type", 0);
		currentMaterialIndex = PlayerPrefs.GetInt("stone_material", 0);
		stonePosY = currentStoneIndex*space;
		UpdateObjects();
	}

	void Start() {
		TouchHelper.Instance.OnDragEvent+=this.OnTouchDrag;
		TouchHelper.Instance.OnTouchDownEvent+=this.OnTouchDown;
		TouchHelper.Instance.OnTouchUpEvent+=this.OnTouchUp;
		GameObject.Find("plane").renderer.material = Preload.Instance.Wallpapers[Preload.Instance.CurrentWallpaper];
	}

	void OnTouchDown(Vector2 pos, int key ) {
		prewDrag= pos;
		startTouche = pos;
		command = true;
	}

	int prevMaterialIndex;

	void OnTouchUp(Vector2 pos, int key ) {
		command = false;
		if (Vector2.Distance(startTouche,pos)<10) {
  			// This returns unless the touch lies in the middle band, which is y 300 to 700 for a
  			// height of 1000 and magicY of 200.
  			if (pos.y > Screen.height - this.rollsActionUp || pos.y < Screen.height - this.rollsActionDown) {
				return;
			}

			// A tap in the middle 40% of the width adds the current stone and loads the main
			// scene. Unlike the plus button, it does not write the choice to PlayerPrefs.
			if (pos.x>Screen.width*0.3 && pos.x<Screen.width*0.7) {
				GameStatus.Instance.Add(new StoneClass(currentStoneIndex,currentMaterialIndex));
				Application.LoadLevel("main");
				return ;
			}
		}
	}

	void OnTouchDrag(Vector2 pos, int key ) {
		if (pos.y > Screen.height - this.rollsActionUp || pos.y < Screen.height - this.rollsActionDown) {
			return;
		}
		Vector2 delta = (pos-prewDrag) * Time.deltaTime;
		stonePosY-=delta.x;
		prewDrag = pos;
	}
	void Update () {
		var maxY = (stones.Count-1)*space;

		if (currentMaterialIndex<0) {
			currentMaterialIndex = customMaterials.Length-1;
		}
		if (currentMaterialIndex>customMaterials.Length-1) {
			currentMaterialIndex = 0;
		}
		stonePosY = Mathf.Clamp(stonePosY, -1, maxY+1);

		if (!command) {
		// With no finger down, leftover swipe inertia keeps moving the carousel only while it
		// moves away from the current stone's slot, scaled by slotDistance. slotDistance is 0 when
		// a stone is centred and 0.5 midway between two, for example when stonePosY%space is 1.5.
		// Otherwise the carousel eases toward the current slot.
		var toY = -TouchHelper.Instance.inertia.x*0.5f;
		var slotDistance = stonePosY%space;
		slotDistance = -Mathf.Abs(slotDistance - (space/2));
		slotDistance = (slotDistance+(space/2))/space;

		if ((toY<0 && stonePosY-currentStoneIndex*space<0) || (toY>0 && stonePosY-currentStoneIndex*space>0)) {
			stonePosY+= toY *slotDistance;
		}else {
			stonePosY = Mathf.Lerp(stonePosY, currentStoneIndex*space,Time.deltaTime*5);
		}
		}

		// prevMaterialIndex starts at 0, so a remembered non-zero material causes one extra
		// rebuild on the first frame.
		if (prevMaterialIndex!=currentMaterialIndex) {
			UpdateObjects();
			prevMaterialIndex = currentMaterialIndex;
		}

		Vector2 activeElement = Vector2.zero;
		for(int i=0;i<stones.Count;i++) {
			var shift = i * space - stonePosY;
			// Height falls with distance from the centre: an offset of 0 gives 13cos(0) = 13, and
			// one or more slots gives 13cos(0.4π), about 4. The highest stone becomes
			// currentStoneIndex, and a tie keeps the lower index.
			float height = Mathf.Abs(Mathf.Clamp (stonePosY/space-i,-1,1))/2.5f;
			height = Mathf.Sin(Mathf.PI/2 + Mathf.PI * height)*13;

			if (activeElement.y<height) {
				activeElement = new Vector2(i,height);
			}

			GameObject go = stones[i];
			go.transform.position =new Vector3(shift, height, 0);

			if (i==currentStoneIndex) {
				go.transform.Rotate(Vector3.one, Time.deltaTime*30);
			}else {
				go.transform.localRotation = Quaternion.Lerp(go.transform.localRotation, Quaternion.identity, Time.deltaTime*10);
			}
		}
		currentStoneIndex = (int)activeElement.x;
		if (Input.GetKeyDown( KeyCode.Escape))
		{
			disableGUI = true;
			Application.LoadLevel( "main" );
		}
		}

	bool disableGUI;
	void OnGUI() {
		if (disableGUI) {
			return;
		}
		bottomButtonsHeight = Screen.height *0.1f;

		GUI.skin = this.skin;
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(string.Empty,"back",GUILayout.Height(bottomButtonsHeight),GUILayout.Width(bottomButtonsHeight))) {
			disableGUI = true;
			Application.LoadLevel( "main" );
		}
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(string.Empty,"plus",GUILayout.Height(bottomButtonsHeight),GUILayout.Width(bottomButtonsHeight))) {
			disableGUI = true;
			SelectStone();
			Application.LoadLevel( "main" );
		}		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.EndArea();

		float btnWidth = Screen.width/2;
		float btnHeight = btnWidth *0.3f;
		float magicY = Screen.height *0.2f;

		if (GUI.Button(new Rect(Screen.width/2-btnWidth/2, Screen.height/2 - magicY -btnHeight , btnWidth, btnHeight), string.Empty,"up_arrow")) {
			currentMaterialIndex--;
		}
		if (GUI.Button(new Rect(Screen.width/2-btnWidth/2, Screen.height/2 + magicY , btnWidth, btnHeight),string.Empty ,"down_arrow")) {
			currentMaterialIndex++;
		}
		rollsActionUp = Screen.height/2-magicY;
		rollsActionDown = Screen.height/2+ magicY ;
	}

	void SelectStone() {
		GameStatus.Instance.Add(new StoneClass(currentStoneIndex,currentMaterialIndex));
		PlayerPrefs.SetInt("stone_type", currentStoneIndex);
		PlayerPrefs.SetInt("stone_material", currentMaterialIndex);
		PlayerPrefs.Save();
	}

	void UpdateObjects() {
		Quaternion oldQ = Quaternion.identity;
		// Keeps the current stone's spin across the rebuild. In Awake the list is still empty, so
		// the stone starts unrotated.
		if (stones!=null && currentStoneIndex<stones.Count) {
			oldQ = stones[currentStoneIndex].transform.localRotation;
		}

		stones.ForEach(o=>Destroy(o));
		stones.Clear();
		for(int i=0;i<stonesPrefabs.Length;i++) {

			GameObject go = Instantiate(stonesPrefabs[i])as GameObject;
			go.renderer.material = CurrentMaterial;
			// Tints the second material slot with the scheme's "_symbol_color", so every prefab
			// needs at least two renderer materials.
			go.renderer.materials[1].SetColor("_Color",CurrentMaterial.GetColor("_symbol_color"));

			if (i==currentStoneIndex) {
				go.transform.localRotation = oldQ;
			}else {
				go.transform.localRotation = Quaternion.identity ;
			}

			go.rigidbody.isKinematic = true;
			stones.Add(go);
		}
	}
}

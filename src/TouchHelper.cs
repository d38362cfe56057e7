/*
 * Turns Input.touches into down, drag and up events for each finger and keeps a decaying swipe
 * inertia. Each Update compares this frame's touches with last frame's dictionary by fingerId,
 * fires the events, then replaces the dictionary. Awake sets Instance, so listeners subscribe in
 * Start or later.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchHelper : MonoBehaviour {

	Vector2 prewDrag;
	public Vector2 inertia;
	public float Fading;
	public event System.Action<Vector2,int> OnDragEvent;
	public event System.Action<Vector2,int> OnTouchDownEvent;
	public event System.Action<Vector2,int> OnTouchUpEvent;

	Dictionary<int, Touch> touches;
	static TouchHelper instance;

	public static TouchHelper Instance {
		get { 
			return instance;
		}
	}
	
	void Awake () {
		Fading = 1f;
		instance = this;
		touches = new Dictionary<int, Touch>();
	}
	
	void Update () {
		Dictionary<int,Touch> tmp = new Dictionary<int, Touch>();

		foreach (var t in Input.touches) {
			tmp.Add(t.fingerId,t);
			if (!touches.ContainsKey(t.fingerId)) {
				OnTouchDown(t.position, t.fingerId);
			}
			// A finger that is new this frame fires only a down event, because the dictionary
			// still holds last frame's touches. A lifted finger fires an up event with its last
			// known position.
			if (touches.ContainsKey(t.fingerId)) {
				if (t.deltaPosition.magnitude>0) {
					OnDrag(t.position, t.fingerId);
				}
			}

		}

		foreach (var kvp in touches) {
			int idx = GetTouchByFinger(Input.touches,kvp.Key);
			if (idx<0)	{
				OnTouchUp(kvp.Value.position,kvp.Value.fingerId);
			}
		}

		touches = tmp;

			// Inertia decays toward zero at rate Fading and snaps to zero once its magnitude is
			// below 0.1.
			inertia = Vector2.Lerp(inertia,Vector3.zero, Time.deltaTime*Fading);
		if (inertia.magnitude<0.1f) {
			inertia = Vector2.zero;
		}
	}

	void OnTouchUp(Vector2 pos, int id) {
		if (OnTouchUpEvent!=null) {
			OnTouchUpEvent(pos, id);
		}
	}

	void OnTouchDown(Vector2 pos,int id) {
		prewDrag = pos;
		if (OnTouchDownEvent!=null) {
			OnTouchDownEvent(pos, id);
		}
	}

	void OnDrag(Vector2 pos , int id) {
		inertia = (pos - prewDrag ) * Time.deltaTime;
		prewDrag = pos;
		if (OnDragEvent!=null) {
			OnDragEvent(pos, id);
		}
	}

	int GetTouchByFinger(Touch[] array, int fingerId){
		for (int i=0; i<array.Length; i++){
			if (array[i].fingerId == fingerId) return i;
		}
		return -1;
	}

	public static Vector2 MouseToGUIPosition(Vector2 pos) {
		return new Vector2(pos.x, Screen.height - pos.y);
	}


}

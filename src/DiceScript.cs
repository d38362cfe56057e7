/*
 * Base class for physics dice: subclasses fill sides with a local direction for each face value.
 * Once the rigidbody falls asleep, Update picks the face pointing most nearly up and stores it in
 * value and in the object's name. Reading rolling clears stopped while the body moves, so each
 * time the die settles its result is read exactly once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DiceScript : MonoBehaviour
{
	public int value;
	public bool stopped = false;
	public bool Locked = false;
	bool rolling
	{
		get
		{
			bool result = !rigidbody.IsSleeping();
			if (result)
			{
				stopped = false;
			}
			return result;
		}
	}
	protected Dictionary<int, Vector3> sides;

	public KeyValuePair<int, Vector3>[] GetSides()
	{
		return sides.OrderBy(o => o.Key).Select(o => new KeyValuePair<int, Vector3>(o.Key, o.Value)).ToArray();
	}

	protected virtual void Awake()
	{
		sides = new Dictionary<int, Vector3>();
	}

	void Start()
	{
		gameObject.AddComponent<AudioSource>();
		audio.clip = Resources.Load("rollSound") as AudioClip;
		rigidbody.maxAngularVelocity = 300f;
	}

	void GetValue()
	{
		value = -1;
		float favor = -1f;

		Vector3 v;
		foreach (var item in sides)
		{
			v = item.Value.normalized;
			var newFavor = Vector3.Dot(Vector3.up, transform.TransformDirection(v));

			if (newFavor > favor)
			{
				value = item.Key;
				favor = newFavor;
			}
		}

		gameObject.name = value.ToString();
		Debug.DrawRay(transform.position, transform.localRotation * sides[value].normalized, Color.red, 30);
	}

	void Update()
	{
		if (!rigidbody.isKinematic && !rolling && !stopped)
		{
			GetValue();
			stopped = true;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (GameBehavior.Sound)
		{
			audio.Play();
			// Example: a relative speed of 2.5 gives volume 0.5, and an impact force of 10 gives
			// pitch 1.0.
			audio.volume = collision.relativeVelocity.magnitude / 5;
			audio.pitch = collision.impactForceSum.magnitude / 20 + .5f;
		}
	}
}

/*
 * Twelve-sided die: keys 1 to 12 map to local face directions built from 0.65, 0.44 and 0 in
 * varied order and sign. GetValue normalizes each one and returns the key whose rotated direction
 * is most nearly world up.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dice_d12 : DiceScript
{

	protected override void Awake()
	{
		sides = new Dictionary<int, Vector3>();

		sides.Add(1, new Vector3(0.65f, 0.44f, 0f));
		sides.Add(2, new Vector3(-0.44f, 0f, -0.65f));
		sides.Add(3, new Vector3(-0.44f, 0f, 0.65f));
		sides.Add(4, new Vector3(0.65f, -0.44f, 0f));
		sides.Add(5, new Vector3(0f, 0.65f, 0.44f));
		sides.Add(6, new Vector3(0f, 0.65f, -0.44f));
		sides.Add(7, new Vector3(0f, -0.65f, 0.44f));
		sides.Add(8, new Vector3(0f, -0.65f, -0.44f));
		sides.Add(9, new Vector3(-0.65f, 0.44f, 0f));
		sides.Add(10, new Vector3(0.44f, 0f, -0.65f));
		sides.Add(11, new Vector3(0.44f, 0f, 0.65f));
		sides.Add(12, new Vector3(-0.65f, -0.44f, 0f));
	}
}

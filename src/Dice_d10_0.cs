/*
 * Ten-sided die numbered 0 to 9; each key maps to a local direction that GetValue compares with
 * world up. Dice_d10_1 and Dice_d10_100 use the same directions with different keys, so the face
 * read as 3 here reads 4 there and 30 respectively.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dice_d10_0 : DiceScript
{
	protected override void Awake()
	{
		sides = new Dictionary<int, Vector3>();

		sides.Add(0, new Vector3(0.330000f, 0.500000f, 0.500000f));
		sides.Add(1, new Vector3(0.330000f, -0.500000f, -0.500000f));
		sides.Add(2, new Vector3(0.000000f, 0.500000f, -0.500000f));
		sides.Add(3, new Vector3(-0.500000f, -0.500000f, 0.180000f));
		sides.Add(4, new Vector3(-0.330000f, 0.500000f, 0.500000f));
		sides.Add(5, new Vector3(0.000000f, -0.500000f, 0.500000f));
		sides.Add(6, new Vector3(-0.500000f, 0.500000f, -0.180000f));
		sides.Add(7, new Vector3(-0.330000f, -0.500000f, -0.5000000f));
		sides.Add(8, new Vector3(0.500000f, 0.500000f, -0.180000f));
		sides.Add(9, new Vector3(0.500000f, -0.500000f, 0.180000f));
	}
}

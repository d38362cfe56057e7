/*
 * Eight-sided die: unrotated, key 1 at (0, 0.44, 0.44) scores about 0.71 after normalizing, above
 * the 0.6 of keys 2, 3 and 5, so it reads 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dice_d8 : DiceScript
{

	protected override void Awake()
	{
		sides = new Dictionary<int, Vector3>();

		sides.Add(1, new Vector3(0f, 0.44f, 0.44f));
		sides.Add(2, new Vector3(-0.44f, 0.33f, 0f));
		sides.Add(3, new Vector3(0.44f, 0.33f, 0f));
		sides.Add(4, new Vector3(0f, -0.33f, 0.44f));
		sides.Add(5, new Vector3(0f, 0.33f, -0.44f));
		sides.Add(6, new Vector3(-0.44f, -0.33f, 0f));
		sides.Add(7, new Vector3(0.44f, -0.33f, 0f));
		sides.Add(8, new Vector3(0f, -0.33f, -0.44f));
	}
}

/*
 * Four-sided die: key 1 lies along local up, so an unrotated die reads 1; the other three point
 * downward at y -0.5.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dice_d4 : DiceScript
{

	protected override void Awake()
	{
		sides = new Dictionary<int, Vector3>();

		sides.Add(1, new Vector3(0f, 0.7f, 0f));
		sides.Add(2, new Vector3(0.400000f, -0.500000f, 0.700000f));
		sides.Add(3, new Vector3(-0.900000f, -0.500000f, 0f));
		sides.Add(4, new Vector3(0.400000f, -0.500000f, -0.700000f));
	}
}

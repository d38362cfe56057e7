/*
 * Twenty-sided die: the keys are added out of numeric order, which GetSides undoes by sorting.
 * Eight directions have every component at plus or minus 0.47, and twelve mix 0.7, 0.3 and 0.
 * Example: with no rotation, keys 15 and 9 at (0, 0.7, ±0.3) score about 0.92 after normalizing,
 * above the 0.58 of the ±0.47 entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dice_d20 : DiceScript
{
	protected override void Awake()
	{
		sides = new Dictionary<int, Vector3>();

		sides.Add(5, new Vector3(0.470000f, 0.470000f, 0.470000f));
		sides.Add(2, new Vector3(0.470000f, 0.470000f, -0.470000f));
		sides.Add(11, new Vector3(0.470000f, -0.470000f, 0.470000f));
		sides.Add(14, new Vector3(0.470000f, -0.470000f, -0.470000f));
		sides.Add(1, new Vector3(-0.470000f, 0.470000f, 0.470000f));
		sides.Add(10, new Vector3(-0.470000f, 0.470000f, -0.470000f));
		sides.Add(19, new Vector3(-0.470000f, -0.470000f, 0.470000f));
		sides.Add(16, new Vector3(-0.470000f, -0.470000f, -0.470000f));
		sides.Add(18, new Vector3(0.700000f, 0.300000f, 0f));
		sides.Add(4, new Vector3(0.700000f, -0.300000f, 0f));
		sides.Add(17, new Vector3(-0.700000f, 0.300000f, 0f));
		sides.Add(3, new Vector3(-0.700000f, -0.300000f, 0f));
		sides.Add(15, new Vector3(0f, 0.700000f, 0.300000f));
		sides.Add(9, new Vector3(0f, 0.700000f, -0.300000f));
		sides.Add(12, new Vector3(0f, -0.700000f, 0.300000f));
		sides.Add(6, new Vector3(0f, -0.700000f, -0.300000f));
		sides.Add(13, new Vector3(0.300000f, 0f, 0.700000f));
		sides.Add(20, new Vector3(0.300000f, 0f, -0.700000f));
		sides.Add(7, new Vector3(-0.300000f, 0f, 0.700000f));
		sides.Add(8, new Vector3(-0.300000f, 0f, -0.700000f));
	}
}

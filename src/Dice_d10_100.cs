/*
 * Percentile die with faces 0 to 90 in steps of ten, using the Dice_d10_0 directions with each key
 * multiplied by ten; a settled 70 comes from the face that reads 7 there.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dice_d10_100 : DiceScript
{
	protected override void Awake()
	{
		sides = new Dictionary<int, Vector3>();

		sides.Add(0, new Vector3(0.33f, 0.5f, 0.5f));
		sides.Add(10, new Vector3(0.33f, -0.5f, -0.5f));
		sides.Add(20, new Vector3(0f, 0.5f, -0.5f));
		sides.Add(30, new Vector3(-0.5f, -0.5f, 0.18f));
		sides.Add(40, new Vector3(-0.33f, 0.5f, 0.5f));
		sides.Add(50, new Vector3(0f, -0.5f, 0.5f));
		sides.Add(60, new Vector3(-0.5f, 0.5f, -0.18f));
		sides.Add(70, new Vector3(-0.33f, -0.5f, -0.5f));
		sides.Add(80, new Vector3(0.5f, 0.5f, -0.18f));
		sides.Add(90, new Vector3(0.5f, -0.5f, 0.18f));
	}
}

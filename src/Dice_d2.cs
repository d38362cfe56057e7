/*
 * Two-sided die: upright it reads 0 from local up, and upside down it reads 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dice_d2 : DiceScript
{

	protected override void Awake()
	{
		sides = new Dictionary<int, Vector3>();

		sides.Add(0, new Vector3(0f, 1f, 0f));
		sides.Add(1, new Vector3(0f, -1f, 0f));
	}
}

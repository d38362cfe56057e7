/*
 * Six-sided die with each face along a local axis: unrotated, key 4 on local up scores 1 and the
 * die reads 4, and with local -z pointing up it reads 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dice_d6 : DiceScript {

	protected override void Awake()
	{
		sides = new Dictionary<int, Vector3>();

		sides.Add(6, new Vector3(0f, 0f, 0.7f));
		sides.Add(2, new Vector3(-0.7f, 0f, 0f));
		sides.Add(3, new Vector3(0f, -0.7f, 0f));
		sides.Add(4, new Vector3(0f, 0.7f, 0f));
		sides.Add(5, new Vector3(0.7f, 0f, 0f));
		sides.Add(1, new Vector3(0f, 0f, -0.7f));
	}
}

/*
 * Names trophy and medal grades valued 1 to 8, with None as default.
 */
using UnityEngine;

public enum Awards
{
	None = 0,
	Trophy_Platinum = 1,
	Trophy_Gold = 2,
	Trophy_Silver = 3,
	Trophy_Bronze = 4,
	Medal_Platinum = 5,
	Medal_Gold = 6,
	Medal_Silver = 7,
	Medal_Bronze = 8

}

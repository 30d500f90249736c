/*
 * Names two genders with explicit values: MALE 0, FEMALE 1.
 */
using UnityEngine;

public enum Gender
{
	MALE = 0,
	FEMALE = 1
}

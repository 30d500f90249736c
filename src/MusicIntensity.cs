/*
 * Names three music intensities, Low through High, numbered 0 to 2.
 */
using UnityEngine;

public enum MusicIntensity
{
	Low,
	Medium,
	High

}

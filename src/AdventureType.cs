/*
 * Names five adventure kinds, numbered implicitly 0 to 4 in order.
 */
using UnityEngine;

public enum AdventureType
{
	Local,
	Map,
	Shipping,
	Deleted,
	Campaign
}

/*
 * Names objectives 0 to 2, with OnePlayerNoDeaths set apart at 100.
 */
using UnityEngine;

public enum ObjectiveType
{
    KillAllEnemies,
    NoSprint,
    NoDeaths,
	OnePlayerNoDeaths = 100
}

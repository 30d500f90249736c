/*
 * Names five top-level game states; Loading, at 0, is the default.
 */
using UnityEngine;

public enum GameState
{
	Loading,
	Menu,
	Game,
	Editor,
	Test
}

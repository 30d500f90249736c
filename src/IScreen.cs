/*
 * Declares a screen contract: enter and exit hooks plus Process on a MenuStack.
 */
using UnityEngine;

public interface IScreen
{
	void Process(MenuStack stack);

	void OnEnter();

	void OnExit();
}

/*
 * Base level switcher whose SetLevel has no effect until overridden.
 */
using UnityEngine;

public class EnemyLevelSwitcher : MonoBehaviour
{
	public virtual void SetLevel ( int level )
	{

	}
}

/*
 * AssignRandom draws an int in [0, RandomCap), stores it, and hands it to AssignRandomResult for
 * subclasses to apply. With the base cap of 0 nothing is drawn, and RandomResult keeps its last
 * value, which starts at 0.
 */
using UnityEngine;

public class EnemyRandomSwitcher : MonoBehaviour {

    int randomResult;
    public virtual int RandomCap
    {
        get
        {
            return 0;
        }
    }

    public int RandomResult
    {
        get
        {
            return randomResult;
        }
    }

    public void AssignRandom()
    {
        if (RandomCap > 0)
        {
            randomResult = Random.Range ( 0, RandomCap );
            AssignRandomResult ( randomResult );
        }
    }

    public virtual void AssignRandomResult ( int result )
    {

    }
}

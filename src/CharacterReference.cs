/*
 * Component that only holds a CharController reference and an EnemyController reference.
 */
using UnityEngine;

public class CharacterReference : MonoBehaviour
{
    public CharController charController;
    public EnemyController enemyController;
}

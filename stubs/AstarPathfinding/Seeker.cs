// Stand-in for A* Pathfinding Project Seeker: the path-finding component, only held by the game.
using UnityEngine;

public class Seeker : MonoBehaviour
{
}

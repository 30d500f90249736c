/*
 * Declares a trap type that adds nothing beyond TrapBase.
 */
using UnityEngine;

public class TrapPoison : TrapBase
{
}

/*
 * Twelve Key members numbered 0 to 11 in order, Spawn being the default.
 */
using UnityEngine;

namespace RPG
{
  public enum Key
  {
    Spawn,
    Location,
    Quit,
    Complete,
    Die,
    Kill,
    Chest,
    Loot,
    LootSpecial,
    Checkpoint,
    CheckpointHeal,
    Levelup,
  }
}

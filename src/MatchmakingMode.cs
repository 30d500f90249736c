using UnityEngine;

/// <summary>Used in OpJoinRandom for matchmaking logic that's defined per game/matchmaking-queue.</summary>
public enum MatchmakingMode : byte
{
	/// <summary>Default mode: Fill rooms until they are "full", then use next room.</summary>
	FillRoom = 0,
	/// <summary>Put players into a room depending on a player-ordering value (slow but sometimes needed).</summary>
	SerialMatching = 1,
	/// <summary>Uniform distribution of players across available rooms (not necessarily, but almost fully, random).</summary>
	RandomMatching = 2,
}

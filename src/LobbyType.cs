using UnityEngine;

/// <summary>Defined by the server. All desktop turn based games use Default, while Slot Racing uses SqlLobby.</summary>
public enum LobbyType : byte
{
	/// <summary>Used for games using default server logic.</summary>
	/// <see cref="MatchmakingMode"/>
	Default = 0,
	/// <summary>Used for games that use the Lite game server with 'range and count'-logic (Slot Racing).</summary>
	SqlLobby = 2
}

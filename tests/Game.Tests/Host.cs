using System;
using System.IO;
using UnityEngine;

// The host's part for the tests: a fresh engine world with its own data folder, started as the
// start starts the game (Program.Boot), and frames run until a condition holds.
public static class Host
{
	public static string NewWorld()
	{
		Engine.Reset();
		// The game's statics outlive the engine's reset: put back what a new process starts with.
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.networkingPeer.State = PeerState.PeerCreated;
		UserManager.users.Clear();
		UserManager.master = UserManager.slave = null;
		GM.theCharacters.Clear();
		GM.isQuitting = false;
		string data = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Engine.dataFolder = data;
		return data;
	}

	public static void Boot()
	{
		Program.Boot(NewWorld());
	}

	public static bool RunUntil(Func<bool> done, int maxFrames = 2000)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Engine.RunFrame();
		return done();
	}
}

using System.IO;
using UnityEngine;
using Xunit;

// The jobs that talk to the game's servers: online play (20), moderation (34) and the catalogue sync at
// start (35). The servers are not rebuilt: each request ends as on a machine without
// internet, and what is shown is the job's own failure path and its local work (local lists, files).
public class OnlineTests
{
	// Job 20: the online sign's server list; sharing on the local network: a three-part address is refused, 127.0.0.1
	// is saved but not tried (the boot's ping met the Photon stand-in's refusal), hosting times out; all stays offline.
	[Fact]
	public void Online_sign_shares_on_a_typed_local_server_and_stays_offline()
	{
		Host.Run("20-online.txt");
		Assert.Equal("127.0.0.1", UserManager.master.s.lastLAN);
		Assert.Equal("[999999]FAILED TO CONNECT TO [ffffff]127.0.0.1", UIOnlineServerListV3.inst.localConnectionStatus.text);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Null(PhotonNetwork.room);
		Assert.Equal(OnlineSetup.Setup, NM.inst.isSetup);
	}

	// Job 34: the failed begin call never flags the user, so the editor keeps its moderator button hidden.
	[Fact]
	public void Unflagged_user_finds_no_moderator_tools_in_the_editor()
	{
		Host.Run("34-moderation.txt");
		Assert.Equal("_Adventure", Application.loadedLevelName);
		Assert.False(GM.isCommunity);
		Assert.False(LevelManager.inst.ackModeratorButton.activeSelf);
	}

	// Job 35: a second start over job 3's data folder with the bundled level in StreamingAssets: the saved shipping list
	// and hero load, the level and its icon are copied (not the stray .meta), and the failed begin queues nothing.
	[Fact]
	public void Second_start_loads_the_saved_lists_and_copies_the_bundled_level()
	{
		string data = Host.Run("03-characters.txt"), dir = System.AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "start", "jobs"))) dir = Path.GetDirectoryName(dir);
		foreach (string f in Directory.GetFiles(Path.Combine(dir, "start", "jobs", "35-StreamingAssets")))
			File.Copy(f, Path.Combine(Application.streamingAssetsPath, Path.GetFileName(f)));

		Host.Run("35-catalogue.txt", data);
		Assert.True(AdventureManager.inst.foundShippingAdventures);
		Assert.Equal("HARBOUR", Assert.Single(AdventureManager.inst.adventuresShipping).name);
		Assert.Equal("BRAVE BO", Assert.Single(UserManager.master.characters).name);
		Assert.True(File.Exists(Path.Combine(data, "harbour.bytes")) && File.Exists(Path.Combine(data, "m_harbour.png")));
		Assert.False(File.Exists(Path.Combine(data, "harbour.bytes.meta")));
		Assert.Empty(AdventureManager.inst.adventureListToGrab);
	}
}

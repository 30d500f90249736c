using UnityEngine;
using Xunit;

// NM over the Photon stand-in: the boot's region ping fails as with no network and NM's own
// callbacks switch the game to offline mode; in offline mode with a room, NM's RPCs reach their methods.
public class NetworkTests
{
	static void BootOffline()
	{
		GM.hasInternet = true;
		PhotonNetwork.offlineMode = false;
		Host.Boot();
		Assert.True(Host.RunUntil(() => NM.inst != null && NM.inst.isSetup != OnlineSetup.Pinging, 200));
	}

	[Fact]
	public void Boot_falls_back_to_offline_mode_when_the_servers_cannot_be_reached()
	{
		BootOffline();
		Engine.RunFrames(10);

		Assert.Equal(OnlineSetup.Setup, NM.inst.isSetup);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.False(NM.inst.waitingForPing);
		Assert.False(GM.hasInternet);
		Assert.False(NM.inst.isOnline);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu"));
	}

	[Fact]
	public void Hosting_without_network_times_out_back_to_offline_mode()
	{
		BootOffline();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu"));
		int fails = GM.internetFailCount;

		NM.inst.HostGame();
		Assert.True(Host.RunUntil(() => GM.internetFailCount > fails, 600));

		Assert.Equal("WE LOST CONNECTION TO THE SERVER, SORRY!", GM.inst.networkMessageLabel.text);
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Null(PhotonNetwork.room);
		Assert.Equal(OnlineSetup.Setup, NM.inst.isSetup);
	}

	[Fact]
	public void Warning_reaches_the_local_player_through_PhotonView_RPC_in_an_offline_room()
	{
		BootOffline();
		// The scene holds NM's PhotonView on NM's own object.
		NM.inst._pview = NM.inst.gameObject.AddComponent<PhotonView>();
		Assert.True(PhotonNetwork.CreateRoom("solo", true, true, 4, null, null));

		NM.inst.WarnPlayer(PhotonNetwork.player);

		Assert.Equal("THE HOST HAS SENT YOU A WARNING!", GM.inst.networkMessageLabel.text);
		Assert.True(GM.inst.networkMessageLabel.gameObject.activeSelf);
	}
}

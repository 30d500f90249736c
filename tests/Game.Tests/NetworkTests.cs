using UnityEngine;
using Xunit;

// NM over the Photon stand-in: the boot's region ping fails as with no network and NM's own
// callbacks switch the game to offline mode; hosting without network times out back to it.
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
}

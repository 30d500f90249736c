// Stand-in for Photon PUN (Region): a Photon Cloud region (none is known without the name server).
public class Region
{
	public CloudRegionCode Code;
	public string HostAndPort;
	public int Ping;
}

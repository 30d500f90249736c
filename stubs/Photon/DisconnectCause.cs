// Stand-in for Photon PUN (DisconnectCause): why a connection failed or ended.
public enum DisconnectCause
{
	ExceptionOnConnect = 1023,
	TimeoutDisconnect = 1040,
	InvalidRegion = 32756
}

// Stand-in for Photon's client library (ExitGames.Client.Photon.OperationResponse): no server ever answers.
namespace ExitGames.Client.Photon
{
	public class OperationResponse
	{
	}
}

// Stand-in for Steamworks.NET EResult: the result codes this stand-in gives.
namespace Steamworks
{
	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultNoConnection = 3,
		k_EResultIOFailure = 15
	}
}

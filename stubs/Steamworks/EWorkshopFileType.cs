// Stand-in for Steamworks.NET EWorkshopFileType.
namespace Steamworks
{
	public enum EWorkshopFileType
	{
		k_EWorkshopFileTypeCommunity = 0
	}
}

// Stand-in for Vectrosity LineType.
namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete
	}
}

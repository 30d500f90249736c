/*
 * TGA header enums: ColorMapType is byte-backed with values 0 and 1, both transfer orders use -1
 * for UNKNOWN, and TGAFormat jumps to 100 and 200.
 */
namespace Paloma
{
	public enum ColorMapType : byte
	{
		NO_COLOR_MAP	= 0,
		COLOR_MAP_INCLUDED
	}

	public enum VerticalTransferOrder : int
	{
		UNKNOWN		= -1,
		BOTTOM		= 0,
		TOP
	}

	public enum HorizontalTransferOrder : int
	{
		UNKNOWN		= -1,
		RIGHT		= 0,
		LEFT
	}
	
	public enum TGAFormat : int
	{
		UNKNOWN = 0,
		ORIGINAL_TGA 	= 100,
		NEW_TGA 		= 200
	}
	
	public enum RLEPacketType : int
	{
		RAW			= 0x00000000,
		RUN_LENGTH	= 0x00000001
	}
	
	public enum FirstPixelDestination : int
	{
		UNKNOWN 	= 0,
		TOP_LEFT	= 1,
		TOP_RIGHT	= 2,
		BOTTOM_LEFT	= 3,
		BOTTOM_RIGHT= 4		
	}
}

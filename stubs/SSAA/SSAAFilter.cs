// Stand-in for the SSAA (SuperSampling_SSAA asset) SSAAFilter: the upscale filters.
namespace SSAA
{
	public enum SSAAFilter
	{
		NearestNeighbor,
		Bilinear,
		HighQualityBicubic
	}
}

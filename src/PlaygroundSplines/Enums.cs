using UnityEngine ; 

namespace PlaygroundSplines
{
	/// <summary>
	/// Spline control point mode.
	/// </summary>
	public enum BezierControlPointMode
	{
		/// <summary>
		/// Aligned is 0, the default for a new control point.
		/// </summary>
		Aligned,
		Mirrored,
		Free
	} ;

	public enum SplineMode
	{
		Vector3,
		Transform
	} ;
}

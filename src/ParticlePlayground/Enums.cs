/*
 * Settings enums for a particle system, grouped by region into emitter, manipulator, collision,
 * event, playback and advanced options. All take implicit values from zero, so the first member is
 * each type's default. Several enums reuse member names in another order or after an added first
 * member, so the same name can carry different integers across types.
 */
using System;

namespace ParticlePlayground
{
	#region Emitter
	public enum VALUEMETHOD
	{
		Constant,
		RandomBetweenTwoValues
	}

	public enum OVERFLOWMODEC
	{
		SourceTransform,
		World,
		SourcePoint
	}

	public enum TARGETSORTINGC
	{
		Scrambled,
		Linear,
		Reversed
	}

	/// <summary>
	/// Same members as TARGETSORTINGC in another order: Scrambled is 2 here but 0 there, so casting
	/// one to the other through int changes the meaning.
	/// </summary>
	public enum MASKSORTINGC
	{
		Linear,
		Reversed,
		Scrambled
	}

	public enum BRUSHDETAILC
	{
		Perfect,
		High,
		Medium,
		Low
	}

	public enum VELOCITYBENDINGTYPEC
	{
		SourcePosition,
		ParticleDeltaPosition
	}

	public enum ONDONE
	{
		Inactivate,
		Destroy
	}

	public enum LERPTYPEC
	{
		PositionColor,
		Position,
		Color
	}
	#endregion

	#region Manipulators
	public enum MANIPULATORSHAPEC
	{
		Sphere,
		Box
	}

	public enum MINMAXVECTOR3METHOD
	{
		Rectangular,
		RectangularLinear,
		Spherical,
		SphericalLinear
	}

	public enum MANIPULATORTYPEC
	{
		None,
		Attractor,
		AttractorGravitational,
		Repellent,
		Property,
		Combined,
		Vortex
	}
	
	/// <summary>
	/// Attractor is 7 here but 1 in MANIPULATORTYPEC, and Vortex is 11 here but 6 there.
	/// </summary>
	public enum MANIPULATORPROPERTYTYPEC
	{
		None,
		Color,
		Velocity,
		AdditiveVelocity,
		Size,
		Target,
		Death,
		Attractor,
		Gravitational,
		Repellent,
		LifetimeColor,
		Vortex,
		MeshTarget,
		SkinnedMeshTarget,
		Turbulence,
		StateTarget,
		SplineTarget,
		Math
	}

	public enum TrackingMethod
	{
		ManipulatorId,
		ParticleId
	}
	#endregion
	
	#region Collision
	public enum COLLISIONTYPEC
	{
		Physics3D,
		Physics2D
	}
	
	public enum COLORMETHOD
	{
		Lifetime,
		ParticleArray
	}

	public enum COLORSOURCEC
	{
		Source,
		LifetimeColor,
		LifetimeColors
	}
	#endregion
	
	#region events
	public enum EVENTTYPEC
	{
		Birth,
		Death,
		Collision,
		Time
	}
	
	public enum EVENTINHERITANCEC
	{
		User,
		Particle,
		Source
	}
	
	public enum EVENTBROADCASTC
	{
		Target,
		EventListeners,
		Both
	}
	#endregion
	
	#region Playback
	public enum SOURCEC
	{
		State,
		Transform,
		WorldObject,
		SkinnedWorldObject,
		Script,
		Paint,
		Projection,
		Spline
	}
	
	public enum MANIPULATORPROPERTYTRANSITIONC
	{
		None,
		Lerp,
		Linear
	}
	
	public enum TRANSITIONTYPEC
	{
		Linear,
		EaseIn,
		EaseOut
	}
	
	/// <summary>
	/// Inherit takes 0, so Linear, EaseIn and EaseOut are 1 to 3 here but 0 to 2 in
	/// TRANSITIONTYPEC.
	/// </summary>
	public enum INDIVIDUALTRANSITIONTYPEC
	{
		Inherit,
		Linear,
		EaseIn,
		EaseOut
	}
	#endregion
	
	public enum SPLINETARGETMETHOD
	{
		SplineTime,
		ParticleTime
	}
	
	#region Advanced
	public enum SORTINGC
	{
		Scrambled,
		ScrambledLinear,
		Burst,
		Linear,
		Reversed,
		NearestNeighbor,
		NearestNeighborReversed,
		Custom
	}
	
	public enum NEARESTNEIGHBORORIGINMETHOD
	{
		SourcePoint,
		Vector3,
		Transform
	}

	public enum PIXELMODEC
	{
		Bilinear,
		Pixel32
	}

	public enum MATHMANIPULATORTYPE
	{
		Sin,
		Cos,
		Lerp,
		Add,
		Subtract
	}

	public enum MATHMANIPULATORPROPERTY
	{
		Size,
		Rotation,
		Velocity,
		Position
	}

	public enum MATHMANIPULATORCLAMP
	{
		None,
		ClampInValue,
		ClampOutValue
	}

	public enum ThreadMethod
	{
		NoThreads,
		OnePerSystem,
		OneForAll,
		Automatic
	}

	/// <summary>
	/// Inherit at 0 pushes NoThreads to 1 and OnePerSystem to 2, one above their ThreadMethod
	/// values, and there is no Automatic.
	/// </summary>
	public enum ThreadMethodLocal
	{
		Inherit,
		NoThreads,
		OnePerSystem,
		OneForAll
	}

	/// <summary>
	/// OnePerSystem 1 and OneForAll 2 match ThreadMethod's values, while 0 is
	/// InsideParticleCalculation instead of NoThreads.
	/// </summary>
	public enum ThreadMethodComponent
	{
		InsideParticleCalculation,
		OnePerSystem,
		OneForAll
	}
	#endregion
}

/*
 * A callback type taking one particle event, plus three turbulence choices with None as zero.
 */
using UnityEngine ;

namespace ParticlePlayground
{
	public delegate void OnPlaygroundParticle( PlaygroundEventParticle particle ) ;

	public enum TURBULENCETYPE
	{
		None,
		Simplex,
		Perlin
	}	
}

// Stand-in for Particle Playground PlaygroundEventParticle: the particle handed to playground event handlers (never raised here).
namespace ParticlePlayground
{
	public class PlaygroundEventParticle
	{
	}
}

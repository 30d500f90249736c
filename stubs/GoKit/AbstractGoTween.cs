// Stand-in for GoKit (prime31) AbstractGoTween: the base of the tweens handed to onComplete handlers.
public abstract class AbstractGoTween
{
}

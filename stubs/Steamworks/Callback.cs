// Stand-in for Steamworks.NET Callback<T>: holds its handler; no Steam event is ever raised here.
namespace Steamworks
{
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		DispatchDelegate func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T> { func = func };
		}

		public void Unregister()
		{
			func = null;
		}
	}
}

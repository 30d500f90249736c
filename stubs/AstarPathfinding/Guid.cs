// Stand-in for A* Pathfinding Project Pathfinding.Util.Guid: a random 128-bit id written as two 16-digit hex halves.
namespace Pathfinding.Util
{
	public struct Guid
	{
		ulong a, b;

		public static Guid NewGuid()
		{
			byte[] bytes = System.Guid.NewGuid().ToByteArray();
			return new Guid { a = System.BitConverter.ToUInt64(bytes, 0), b = System.BitConverter.ToUInt64(bytes, 8) };
		}

		public override string ToString()
		{
			return a.ToString("x16") + "-" + b.ToString("x16");
		}
	}
}

// Stand-in for CodeStage Anti-Cheat Toolkit ObscuredInt: holds the plain int (no memory obfuscation).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int value;

		ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.value; }
		public static ObscuredInt operator ++(ObscuredInt x) { return new ObscuredInt(x.value + 1); }
		public static ObscuredInt operator --(ObscuredInt x) { return new ObscuredInt(x.value - 1); }
		public override string ToString() { return value.ToString(); }
	}
}

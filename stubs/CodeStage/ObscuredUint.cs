// Stand-in for CodeStage Anti-Cheat Toolkit ObscuredUint: holds the plain uint (no memory obfuscation).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredUint
	{
		readonly uint value;

		ObscuredUint(uint value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredUint(uint value) { return new ObscuredUint(value); }
		public static implicit operator uint(ObscuredUint value) { return value.value; }
		public override string ToString() { return value.ToString(); }
	}
}

// Stand-in for CodeStage Anti-Cheat Toolkit ObscuredFloat: holds the plain float (no memory obfuscation).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredFloat
	{
		readonly float value;

		ObscuredFloat(float value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
		public static implicit operator float(ObscuredFloat value) { return value.value; }
		public override string ToString() { return value.ToString(); }
	}
}

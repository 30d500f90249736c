using Xunit;

public class RPGMathTests
{
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(12345)]
	[InlineData(int.MaxValue)]
	public void DecodeId_undoes_EncodeId(int id)
	{
		int encoded = RPGMath.EncodeId(id);
		Assert.True(encoded >= 0);
		Assert.Equal(id, RPGMath.DecodeId(encoded));
	}
}

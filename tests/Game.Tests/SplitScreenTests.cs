using Xunit;

// Job 19: local split-screen co-op in the hub, from the start (start/jobs/19-split-screen.txt).
public class SplitScreenTests
{
	[Fact]
	public void A_second_pad_joins_in_split_screen_and_drops_out_at_the_switch_sign()
	{
		string screen = HubObjectsTests.Printed(() => Host.Run("19-split-screen.txt"));
		Assert.Contains("screen headerLabel: WELCOME ADVENTURER #2", screen);
		Assert.Contains("screen theCamera shows 0.5..1 of the width", screen);
		Assert.Contains("screen errorLabel: YOU CANNOT USE THE ACK IN SPLITSCREEN", screen);
		Assert.Contains("Number of chars: 1", screen);
		Assert.Single(GM.theCharacters);
		Assert.False(CameraManager.inst.isSplitscreen);
	}
}

using System.IO;
using UnityEngine;
using Xunit;

// The editor's sharing jobs (the thumbnail, publishing, campaigns, analytics, the generated dungeon), each run
// from the start by its job file.
public class EditorSharingTests
{
	// Job 30: the editor menu's screenshot mode waits for SPACE (a click takes nothing), which writes the thumbnail.
	[Fact]
	public void The_thumbnail_is_written_as_a_PNG()
	{
		string data = Host.Run("30-thumbnail.txt");
		byte[] png = File.ReadAllBytes(Path.Combine(data, "z_" + AdventureManager.inst.currentAdventure.id + ".bytes"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[0..4]);
		Assert.Equal(500, (png[18] << 8) | png[19]);
		Assert.Equal(500, (png[22] << 8) | png[23]);
	}
}

using System.IO;
using UnityEngine;
using Xunit;

// Job 1: the start boots the game from scene 0 to the home world, and Space claims the keyboard and mouse.
public class BootTests
{
	[Fact]
	public void Boot_reaches_the_home_world_and_space_claims_mouse_as_master_and_opens_the_class_screen()
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu" && MenuManager.inst.menuLoaded, 1200));
		Assert.Equal(GameState.Menu, GM.inst.state);
		Assert.NotEmpty(MeshBuilder.inst._tiles);

		// The game waits for the master: the prompt asks for START or SPACE.
		Assert.True(Host.RunUntil(() => UIControllerInfo.inst.messageLabel.text.Contains("SPACE"), 1200));
		Assert.Equal(-1, IC.inst.masterID);
		Input.SetKey(KeyCode.Space, true);
		Engine.RunFrame();
		Input.SetKey(KeyCode.Space, false);
		Assert.True(Host.RunUntil(() => CharacterClassSelect.inst.currentUser == UserManager.master, 300));
		Assert.True(CharacterClassSelect.inst._root.activeSelf);

		Assert.Equal(0, IC.inst.masterID);
		Assert.Equal(InputMode.Mouse, GM.theCharacter.inputMode);
		string id = UserManager.master.identifier;
		Assert.True(File.Exists(Path.Combine(Engine.dataFolder, id + "_Settings.bytes")));
		Assert.True(File.Exists(Path.Combine(Engine.dataFolder, id + "_Progress.bytes")));
	}
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;
using XInputDotNetPure;

// Job 19: local split-screen co-op in the hub. A second pad presses START (MenuManager's drop-in check),
// picks a character on the class screen, is spawned with a second camera; using the switch sign drops out.
public class SplitScreenTests : System.IDisposable
{
	public void Dispose() { GamePad.SetState(PlayerIndex.One, new GamePadState()); }

	static readonly ButtonState p = ButtonState.Pressed, r = ButtonState.Released;

	// The second pad's START and X buttons.
	static void Pad(ButtonState start, ButtonState x)
	{
		GamePad.SetState(PlayerIndex.One, new GamePadState(true, new GamePadButtons(start, r, r, r, r, r, r, r, x, r), new GamePadDPad(r, r, r, r), new GamePadThumbSticks(), new GamePadTriggers()));
	}

	[Fact]
	public void A_second_pad_joins_in_split_screen_and_drops_out_at_the_switch_sign()
	{
		// The hub at its prompt (its stand-in hero removed: here the menu spawns the hero itself) and the master's second hero, made earlier.
		Object.Destroy(HubObjectsTests.Hub().gameObject);
		Character first = GM.theCharacter, second = UserManager.master.CreateCharacter();
		second.name = "SIDEKICK";
		second.SetGender(Gender.FEMALE);
		second.SetClass(Classes.Fighter);
		// The host's part: the heroes' body prefab, the second camera's rig, the weapon visuals, the menu scene's main
		// camera and its target slot, the hero's greeting sounds.
		CharController body = Play.ResourcePrefab<CharController>(second.prefabName);
		Play.Parts(body, typeof(WaterSplash));
		body._renderer = body.gameObject.AddComponent<Renderer>();
		body.fireSwordActive = false;
		CameraConnector rig = Play.Prefab("SecondCamera", typeof(CameraConnector)).GetComponent<CameraConnector>();
		Engine.FillSerializedFields(rig);
		CameraManager.inst.cameraPrefab = rig;
		foreach (string visual in new[] { "SwordSteelShort", "ShieldWoodRound" })
			Item.loadedItemVisuals[visual] = Play.Prefab(visual, typeof(ItemVisual)).GetComponent<ItemVisual>();
		CameraManager.inst.theCameras[0].tag = "MainCamera";
		MenuManager.inst.startSoundsFighter = new AudioClip[2];
		CameraManager.inst.targetTransform = new List<Transform> { new GameObject("Target").transform };
		CharacterClassSelect cs = CharacterClassSelect.inst;

		// At the prompt SPACE claims mouse and keyboard; the master picks the hero, who comes out of the hut.
		Assert.True(Host.RunUntil(() => UIControllerInfo.inst.messageLabel.text.Contains("SPACE"), 600));
		Play.Press(KeyCode.Space);
		Assert.True(Host.RunUntil(() => cs._root.activeSelf && cs.thumbnailsReady, 300));
		cs.SelectCharacterToLoad(0);
		Assert.True(Host.RunUntil(() => MenuManager.inst.menuReady && first.controller.isReady, 600));

		// START on the second pad: the class screen for player two, who picks the other hero; the screen splits.
		Pad(p, r);
		Assert.True(Host.RunUntil(() => GM.inst.spawningLocalCoOpPlayer && cs._root.activeSelf, 60));
		Pad(r, r);
		Engine.RunFrames(60);
		cs.SelectCharacterToLoad_Game(second);
		Assert.True(Host.RunUntil(() => CameraManager.inst.isSplitscreen, 120));
		Engine.RunFrames(60);
		Assert.Equal(new[] { first, second }, GM.theCharacters);
		Assert.Equal(1, second.controllerID);
		Assert.Equal(1, second.cameraID);
		Assert.Equal(2, CameraManager.inst.theCameras.Count);

		// Player two walks up to the hut's switch sign and presses X: out of the game, back to one screen, the pad free again.
		InteractiveObject sign = Engine.Place("SwitchSign", typeof(BoxCollider), typeof(InteractiveObject)).GetComponent<InteractiveObject>();
		sign.GetComponent<BoxCollider>().isTrigger = true;
		sign.objectType = InteractiveObject.InteractiveObjectType.MenuSwitchCharacter;
		Play.Touch(second.controller, sign);
		Pad(r, p);
		Engine.RunFrame();
		Pad(r, r);
		Engine.RunFrames(5);
		Assert.Equal(new[] { first }, GM.theCharacters);
		Assert.False(CameraManager.inst.isSplitscreen);
		Assert.Single(CameraManager.inst.theCameras);
		Assert.True(IC.inst.availableIDs[1]);
		Assert.False(second.controller);
		Assert.True(first.controller);
	}
}

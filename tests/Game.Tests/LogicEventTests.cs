using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Job 26's event pieces: a logic block and the notification, camera-shake, audio and VFX nodes it fires.
public class LogicEventTests
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	static object EP(string name, params object[] args) { return typeof(EditorPlacementTests).GetMethod(name, Any).Invoke(null, args); }
	static object CT(string name, params object[] args) { return typeof(ComponentTests).GetMethod(name, Any).Invoke(null, args); }
	// A logic piece's prefab: the piece, its receiver linked to it, its blank parts filled.
	static T Piece<T, R>(string link) where T : MonoBehaviour where R : EventReceiver
	{
		GameObject g = (GameObject)EP("Prefab", typeof(T).Name, new[] { typeof(T), typeof(R) });
		T piece = g.GetComponent<T>();
		Engine.FillSerializedFields(piece);
		typeof(R).GetField(link).SetValue(g.GetComponent<R>(), piece);
		FieldInfo back = typeof(T).GetField("receiver");
		if (back != null) back.SetValue(piece, g.GetComponent<R>());
		return piece;
	}
	static EventReference Wire(Tile t, string action) { return new EventReference { id = t._ID, tile = t, action = action }; }

	// A trigger wired to an any-input logic block; in test play the player stepping on the trigger
	// fires the block, which shows the notification, shakes the camera, plays the audio clip and sets the weather.
	[Fact]
	public void A_trigger_fires_a_logic_block_that_fires_a_notification_camera_shake_audio_clip_and_vfx()
	{
		LevelManager lm = (LevelManager)EP("Editor");
		LevelTrigger prefab = ((GameObject)EP("Prefab", "Trigger", new[] { typeof(BoxCollider), typeof(LevelTrigger) })).GetComponent<LevelTrigger>();
		CT("Rig", prefab);
		LevelTriggerManager.inst.triggerPrefab = prefab;
		lm._logicBlock = Piece<LogicBlock, EventReceiver_LogicBlock>("logicBlock");
		lm._notificationNode = Piece<NotificationNode, EventReceiver_Notification>("node");
		lm._logicCameraShake = Piece<LogicCameraShake, EventReceiver_LogicCameraShake>("cameraShake");
		lm._logicAudioClip = Piece<LogicAudioClip, EventReceiver_LogicAudioClip>("logic");
		lm._logicVFX = Piece<LogicVFX, EventReceiver_LogicVFX>("logicVFX");
		Engine.Place<UINotificationInspector>("NotificationInspector").colorSwatch.colors = new[] { Color.red };
		Engine.Place<UIFullscreenDialogueDisplay>("FullscreenDialogue");
		AudioClip clip = new AudioClip();
		SoundManager.inst.logicClips = new[] { clip };
		UserManager.master.s.camShake = true;

		Func<Tile> tile = () => (Tile)EP("NewTile", 3f * LevelTriggerManager.inst.triggers.Count, 0f);
		Tile tt = tile(), bt = tile(), nt = tile(), st = tile(), at = tile(), vt = tile();
		LevelTrigger trigger = LevelTriggerManager.inst.AddTrigger(tt);
		LogicBlock block = LogicBlock.AddLogicBlock(bt);
		block.logicType = LogicBlockType.AnyInput;
		NotificationNode note = NotificationNode.AddNotificationNode(nt);
		note.message = "THE GATE IS OPEN";
		LogicCameraShake.AddCameraShake(st);
		LogicAudioClip.AddLogicAudio(at).volume = 1f;
		LogicVFX vfx = LogicVFX.AddLogicVFX(vt);
		vfx.envEffectType = EnvEffectType.Rain;
		trigger.onTriggerEnter.Add(Wire(bt, "TRIGGER"));
		block.onFired.AddRange(new[] { Wire(nt, "FIRE NOTIFIFCATION"), Wire(st, "SHAKE CAMERA"), Wire(at, "PLAY CLIP"), Wire(vt, "SET VFX") });

		lm.currentEditMode = EditModes.Test;
		GM.inst.state = GameState.Test;
		LevelTriggerManager.inst.NotifyTriggersGameModeStart();
		LogicBlock.NotifyBlocksGameModeStart();
		NotificationNode.NotifyNotificationsGameModeStart();
		LogicCameraShake.NotifyBlocksGameModeStart();
		LogicAudioClip.NotifyBlocksGameModeStart();
		LogicVFX.NotifyBlocksGameModeStart();
		CharController player = (CharController)CT("SpawnPlayer", lm);
		player.gameObject.tag = "Player";
		trigger.OnTriggerEnter(player.GetComponent<Collider>());
		// A block fires at most once a second from its last firing (none yet: from the clock's start).
		Assert.True(Host.RunUntil(() => UIFullscreenDialogueDisplay.inst.message.text == "THE GATE IS OPEN", 120));
		Engine.RunFrames(2);
		Assert.True(UIFullscreenDialogueDisplay.inst.root.activeSelf);
		Assert.True(((bool[])typeof(CameraManager).GetField("isShaking", Any).GetValue(CameraManager.inst))[0]);
		Assert.Contains(SoundManager.inst.GetComponentsInChildren<AudioSource>(), s => s.clip == clip && s.isPlaying);
		Assert.All(AdventureManager.inst.currentAdventure.cachedEffectType, e => Assert.Equal((int)EnvEffectType.Rain, e));
		Assert.True(CameraManager.inst.fx_Rain[0].isPlaying);
	}
}

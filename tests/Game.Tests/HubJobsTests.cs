/*
 * Each test drives the hub through Program.Handle, either with a job file via Host.Run or with
 * inline event lines after Host.Boot, and then checks the game's singletons and the user that
 * Host.Saved reads back from the data folder. Host.Run returns its data folder, so a later job can
 * start from an earlier one's saved state: jobs 04 and 05 build on the hero that 03-characters.txt
 * makes. The workshop tests also copy the upload folder into that data folder before job 05 runs.
 */
using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

// The player's hub jobs 2-5, each run from the start with its host-event file (start/jobs).
public class HubJobsTests
{
	// The upload folder UIFileImportPanel lists: <data>/Data/../FightTheDragon_Workshop/Upload (given start/jobs/upload).
	static string Upload(string data) { return Path.Combine(data, "FightTheDragon_Workshop", "Upload"); }

	/// <summary>
	/// Job 2: after the run, a masterID of 1 and Controller mode show that the master moved off the
	/// mouse (BootTests sees ID 0 after Space), and the settings display is still open showing the
	/// new mode.
	/// </summary>
	[Fact]
	public void Space_claims_mouse_then_the_settings_switch_gives_the_master_to_the_pad_pressing_start()
	{
		Host.Run("02-master-input.txt");
		Assert.Equal(1, IC.inst.masterID);
		Assert.Equal(InputMode.Controller, GM.theCharacter.inputMode);
		Assert.True(UISettingsDisplay.inst.open);
		Assert.Equal("Controller", UISettingsDisplay.inst.controllerLabel.text);
	}

	[Fact]
	public void Characters_are_made_switched_and_deleted_at_the_hut()
	{
		Host.Run("03-characters.txt");
		// Assert.Single proves that the deletes in the job leave exactly one saved character.
		Character saved = Assert.Single(Host.Saved().characters);
		Assert.Equal("BRAVE BO", saved.name);
		Assert.Equal(Classes.Fighter, saved.charClass);
		Assert.Equal(Gender.FEMALE, saved.charGender);
		Assert.Equal("BRAVE BO", GM.theCharacter.name);
	}

	// The refusal's message blocks input while it shows, then hides and frees it.
	[Fact]
	public void A_name_with_a_banned_word_is_refused_and_nothing_is_saved()
	{
		Host.Boot();
		// The same events a job file would hold: wait for the menu, let Space claim the master,
		// then pick a fighter and type a name containing a banned word before Begin.
		foreach (string line in new[] { "frames 600", "key Space", "frames 120", "send CharacterClassSelect Select_Fighter", "type nameInput bitchface", "send CharacterClassSelect Begin", "frames 30" })
			Program.Handle(line);
		Assert.Contains("BANNED", UIInputErrorMessage.inst.message.text);
		Assert.True(UIInputErrorMessage.inst.root.activeSelf && IC.inst.BlockInput);
		// RunUntil gives the message at most 400 frames to hide on its own; input must stay
		// blocked until then.
		Assert.True(Host.RunUntil(() => !UIInputErrorMessage.inst.root.activeSelf, 400));
		Assert.False(IC.inst.BlockInput);
		// A class of None on the character and an empty saved list show the refusal made no hero
		// and saved nothing.
		Assert.Equal(Classes.None, GM.theCharacter.charClass);
		Assert.Empty(Host.Saved().characters);
	}

	// Back (a pad's B) at the first class select: there is no list to go back to, so the new hero is still made.
	[Fact]
	public void Back_at_the_first_class_select_keeps_the_screen_and_the_hero_is_made()
	{
		Host.Boot();
		// OnB is sent before any selection, then the normal fighter, female and name steps follow
		// to prove the screen still works.
		foreach (string line in new[] { "frames 600", "key Space", "frames 120", "send CharacterClassSelect OnB", "frames 30", "send CharacterClassSelect Select_Fighter", "send CharacterClassSelect Select_Female", "type nameInput brave bo", "send CharacterClassSelect Begin", "frames 300" })
			Program.Handle(line);
		Assert.Equal("BRAVE BO", GM.theCharacter.name);
		Assert.Equal(Classes.Fighter, GM.theCharacter.charClass);
	}

	[Fact]
	public void Dressing_a_character_at_the_wardrobe_saves_her_looks_and_name_on_close()
	{
		// The inner run's data folder seeds the outer run, so the wardrobe job starts with job 3's
		// hero.
		Host.Run("04-customise.txt", Host.Run("03-characters.txt"));
		Character saved = Assert.Single(Host.Saved().characters);
		Assert.Equal("LADY BO", saved.name);
		Assert.Equal("fighter-female-head-2", saved._headid);
		Assert.Equal("fighter-female-hair-2", saved._hairid);
		// Compared to 3 decimal places, because the tone is a float.
		Assert.Equal(0.8f, saved.skinToneR, 3);
		Assert.True(UICustomiseCharacter.inst.showArmour);
	}

	[Fact]
	public void A_head_authored_from_the_upload_folder_is_saved_and_publishing_reports_the_workshop_unreachable()
	{
		string data = Host.Run("03-characters.txt");
		// Puts the upload files where the import panel looks, inside this run's data folder.
		Host.Data("upload", Upload(data));
		Host.Run("05-workshop.txt", data);
		SerialisedWorkshopMeta meta = Assert.Single(CustomisationManager.inst.userWorkshopItemsMeta);
		Assert.True(File.Exists(Path.Combine(data, UserManager.master.identifier + "_WS_" + meta.id + ".bytes")));
		SerialisedWorkshopItem saved = CustomisationManager.inst.LoadUserWorkshopItem_Individual(meta);
		Assert.Equal("COOL HAT", saved.itemName);
		Assert.Equal((int)CustomisationItemType.Head, saved.type);
		Assert.EndsWith("hat.dae", saved.meshFN);
		Assert.EndsWith("hat.png", saved.textFN);
		// A publishedFileID of 0 means the failed upload never gave the item an ID.
		Assert.Equal(0ul, saved.publishedFileID);
		Assert.Equal("UPLOADING WORKSHOP ITEM FAILED! MAYBE TRY AGAIN?", GM.inst.messageLabel.text);
	}

	[Fact]
	public void A_mesh_over_500_triangles_is_refused_and_the_item_cannot_be_published()
	{
		string data = Host.Run("03-characters.txt");
		string upload = Host.Data("upload", Upload(data));
		string dae = File.ReadAllText(Path.Combine(upload, "hat.dae"));
		File.Delete(Path.Combine(upload, "hat.dae"));
		// Inflates the mesh: the count goes from 4 to 501, and the index list becomes 501 repeats
		// of "0 1 2" (1503 indices), one triangle past the 500 limit. hat.dae is removed, so the
		// import finds big.dae instead.
		File.WriteAllText(Path.Combine(upload, "big.dae"), dae.Replace("<triangles count=\"4\">", "<triangles count=\"501\">").Replace("0 1 2 0 1 3 1 2 3 2 0 3", string.Join(" ", Enumerable.Repeat("0 1 2", 501))));
		Host.Run("05-workshop.txt", data);
		Assert.Equal("MESH HAS TOO MANY TRIANGLES", UIAddCustomItem.inst.meshName.text);
		// The refused mesh is never attached to the new item, so the submit button stays disabled.
		Assert.Null(UIAddCustomItem.inst.newItem.mesh);
		Assert.True(UIAddCustomItem.inst.submitButton.disabled);
	}
}

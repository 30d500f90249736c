using UnityEngine;
using Xunit;

// Job 9's checkpoint steps: the hero reaches a checkpoint, dies and respawns at it.
public class RespawnTests
{
	[Fact]
	public void A_hero_killed_after_reaching_a_checkpoint_respawns_at_it_spending_a_life()
	{
		Play.Menu();
		// The checkpoint prefab: the portal, its event marker, its trigger and its rings, lights and arrows.
		Prop template = Play.PropTemplate("HealingPortal", PropType.HIDDEN, typeof(MarkerHealerSpawn), typeof(HealingPortal), typeof(BoxCollider));
		HealingPortal portal = template.GetComponent<HealingPortal>();
		portal._prop = template;
		portal._ownerMarker = template.GetComponent<MarkerHealerSpawn>();
		template.GetComponent<BoxCollider>().isTrigger = true;
		Play.PartArrays(portal);
		AdventureData d = Play.Level(6);
		Play.Put(d, "HealingPortal", PropType.HIDDEN, 4);
		CharController hero = Play.Start(Play.Save(d));

		HealingPortal checkpoint = Object.FindObjectOfType<HealingPortal>();
		hero.transform.position = checkpoint.transform.position;
		Play.Touch(hero, checkpoint);
		Assert.Same(checkpoint, hero.lastCheckpoint);
		int lives = hero.rpgCharacter.lives;
		Assert.True(lives > 0);

		// Walked back to the spawn, the hero takes heavy blows (each at most half his health) until he dies;
		// once the death message is shown, SPACE respawns him.
		hero.transform.position = new Vector3(0f, 1f, 0f);
		UIPlayerDisplay display = System.Array.Find(Object.FindObjectsOfType<UIPlayerDisplay>(), u => u.attachedCharacter == hero);
		for (int blow = 0; blow < 5 && !hero.isDead; blow++) hero.DamageCharacter(100000f);
		Assert.True(hero.isDead);
		Assert.Equal(hero.Health / hero.startHealth, display.healthSlider.value, 3);
		Engine.RunFrames(150);
		Play.Press(KeyCode.Space);
		Assert.True(Host.RunUntil(() => !hero.isDead && hero.isReady, 100));
		Assert.Equal(lives - 1, (int)hero.rpgCharacter.lives);
		Assert.True(Vector3.Distance(checkpoint.transform.position, hero.transform.position) < 0.5f);
	}
}

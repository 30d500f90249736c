using UnityEngine;
using Xunit;

// Issue 9: the hero's health display follows the hero's health after damage.
public class HealthDisplayTests
{
	[Fact]
	public void Damage_to_the_hero_shows_on_his_health_display()
	{
		Play.Menu();
		CharController hero = Play.Start(Play.Save(Play.Level(3)));
		// The display UIManager placed for the hero when the game set him up.
		UIPlayerDisplay display = System.Array.Find(Object.FindObjectsOfType<UIPlayerDisplay>(), u => u.attachedCharacter == hero);
		Assert.NotNull(display);
		Assert.Equal(1f, display.healthSlider.value, 3);

		float before = hero.Health;
		hero.DamageCharacter(hero.startHealth * 0.4f);
		Engine.RunFrame();
		Assert.True(hero.Health < before);
		Assert.Equal(hero.Health / hero.startHealth, display.healthSlider.value, 3);
		Assert.True(display.healthSlider.value < 1f);
		Assert.True(display.gameObject.activeSelf);
	}
}

using UnityEngine;
using Xunit;

// Game UI driving NGUI through the stand-in loop: a panel's fade tween and a radio group of toggles.
public class UiTweenTests
{
	static void BootToMenu()
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Menu" && MenuManager.inst != null));
	}

	[Fact]
	public void Input_error_fades_in_blocks_input_then_fades_out_and_hides()
	{
		BootToMenu();
		UIInputErrorMessage err = Engine.Place<UIInputErrorMessage>("UIInputErrorMessage");

		err.ShowError(BadWordResult.SHORT, 1f);
		Engine.RunFrames(30);

		Assert.Equal("YOU HAVE ENTERED TOO FEW CHARACTERS!", err.message.text);
		Assert.True(err.root.activeSelf);
		Assert.Equal(1f, err.panel.alpha);
		Assert.True(IC.inst.BlockInput);

		Assert.True(Host.RunUntil(() => !err.root.activeSelf, 200));
		Assert.Equal(0f, err.panel.alpha);
		Assert.False(IC.inst.BlockInput);
	}

	[Fact]
	public void Clicking_a_search_order_toggle_saves_its_index_and_turns_the_old_one_off()
	{
		BootToMenu();
		UserManager.master.s.advSearchOrder = 2;
		// The panel as the scene holds it: six order toggles in one radio group calling OnToggle_Setorder.
		GameObject go = new GameObject("UIAdvancedSearch");
		go.SetActive(false);
		UIAdvancedSearch search = go.AddComponent<UIAdvancedSearch>();
		search.searchOrder = new UIToggle[6];
		for (int i = 0; i < 6; i++)
		{
			GameObject t = new GameObject("Order" + i);
			t.transform.parent = go.transform;
			search.searchOrder[i] = t.AddComponent<UIToggle>();
			search.searchOrder[i].group = 7;
			EventDelegate.Add(search.searchOrder[i].onChange, search.OnToggle_Setorder);
		}
		Engine.FillSerializedFields(search);
		go.SetActive(true);
		Assert.True(search.searchOrder[2].value);

		search.searchOrder[4].gameObject.SendMessage("OnClick");

		Assert.Equal(4, UserManager.master.s.advSearchOrder);
		Assert.True(search.searchOrder[4].value);
		Assert.False(search.searchOrder[2].value);
	}
}

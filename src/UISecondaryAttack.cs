/*
 * Drives one of two per-player HUD strips, made up of ability slot items, potion counts with key
 * hints, and a fading tooltip. While enabled, each strip registers in the static inst array at its
 * id. SetCharacter binds a CharController whose abilities feed the slot items. Show slides the
 * strip in or out with a Go tween, and on the way out TurnOff deactivates the root only once the
 * slide completes. Potion clicks pick the character by NM.inst.isOnlineGame and act only when it
 * is ready and free.
 */
using UnityEngine;
using System.Collections;

public class UISecondaryAttack : MonoBehaviour
{
	public int id;
	public Transform _transform;
	public GameObject _root;
	public UISecondaryAttackItem[] _attackItems;
	/// <summary>
	/// Indexed by the id field, so id must be 0 or 1, or OnEnable and OnDisable throw.
	/// </summary>
	public static UISecondaryAttack[] inst = new UISecondaryAttack[2];
	public Vector3 stripOn = new Vector3(0f, 35f, 0f);
	public Vector3 stripOff = new Vector3(-0, -35f, 0f);
    public UISprite iconHealth;
	public UILabel valueHealth;
	public UISprite iconMana;
	public UILabel valueMana;
	public GameObject[] potionKBkeys;
	public UILabel[] potionKBvalues;
	public UILabel[] attackKeyBind;
    public UISprite[] attackKeyBindBack;
	public GameObject controllerInfo;
    /// <summary>
    /// Makes SetInput run on the items only during the first Show.
    /// </summary>
    bool inputSet = false;
    /// <summary>
    /// Captured in Awake so potion flashes can tween back to the original icon colors.
    /// </summary>
    Color iconHealthColor, iconManaColor;

	[InspectorNoteAttribute("Tooltip UI", "")]
	public bool noteTooltipsUI;
	public GameObject toolTipRoot;
	public UILabel toolTip;
	
	/// <summary>
	/// Seconds the tooltip stays visible, counted down by ShowToolTipNow.
	/// </summary>
	public float toolTipTimer = 0f;
	
	public CharController attachedController;

	Coroutine toolTipRoutine;

	void Awake()
	{
		iconHealthColor = iconHealth.color;
		iconManaColor = iconMana.color;
	}

	void OnEnable()
	{
		// Without GM.inst the strip returns early and does not register.
		if (!GM.inst)
			return;

		inst[id] = this;

		UpdateKeybindings();

		if (toolTipRoot != null)
		{
			// Fades the tooltip out over 0.1s and clears its text, so an old tip does not reappear
			// on enable.
			TweenAlpha.Begin(toolTipRoot, 0.1f, 0f);
			toolTip.text = string.Empty;
		}
	}

	void OnDisable()
	{
		inst[id] = null;
	}

	public void UpdateKeybindings()
	{
		if (attackKeyBind.Length > 0)
		{
			// Expects four key labels and four backgrounds whenever any exist. Each background is
			// the printed text width plus 10, so text 42 wide gets a back 52 wide.
			attackKeyBind[0].text = IC.inst.GetKeyCodeString(KBAction.SpecialAttack1);
			attackKeyBind[1].text = IC.inst.GetKeyCodeString(KBAction.SpecialAttack2);
			attackKeyBind[2].text = IC.inst.GetKeyCodeString(KBAction.SpecialAttack3);
			attackKeyBind[3].text = IC.inst.GetKeyCodeString(KBAction.SpecialAttack4);
			attackKeyBindBack[0].width = (int)attackKeyBind[0].printedSize.x + 10;
            attackKeyBindBack[0].MarkAsChanged();
			attackKeyBindBack[1].width = (int)attackKeyBind[1].printedSize.x + 10;
            attackKeyBindBack[1].MarkAsChanged();
			attackKeyBindBack[2].width = (int)attackKeyBind[2].printedSize.x + 10;
            attackKeyBindBack[2].MarkAsChanged();
			attackKeyBindBack[3].width = (int)attackKeyBind[3].printedSize.x + 10;
            attackKeyBindBack[3].MarkAsChanged();
		}

		if (GM.theCharacter.inputMode == InputMode.Mouse)
		{
			// In mouse mode the shown position rises from y 35 to 55, and the potion key hints
			// appear.
			stripOn.y = 55f;

			if (potionKBkeys.Length > 0)
			{
				potionKBvalues[0].text = IC.inst.GetKeyCodeString(KBAction.DrinkHealth);
				potionKBvalues[1].text = IC.inst.GetKeyCodeString(KBAction.DrinkMana);
				potionKBkeys[0].SetActive(true);
				potionKBkeys[1].SetActive(true);
			}
		}
		else
		{
			if (potionKBkeys.Length > 0)
			{
				potionKBkeys[0].SetActive(false);
				potionKBkeys[1].SetActive(false);
			}
		}
	}

	public void SetCharacter(CharController c)
	{
		attachedController = c;

		// Assumes the character has at least as many abilities as there are items. A null character
		// (detached) leaves the items as they are.
		if (c != null)
		for (int i = 0; i < _attackItems.Length; i++)
        {
            _attackItems[i].SetAbility(c.characterAbilities[i]);
        }

		// The controller info object shows only when the character uses controller input.
		if (controllerInfo != null && c != null)
			controllerInfo.SetActive(c.rpgCharacter.inputMode == InputMode.Controller);
	}

	public void SetClass(Classes c)
	{
        for (int i = 0; i < _attackItems.Length; i++)
        {
            _attackItems[i].icon.spriteName = GetClassSprite(c, _attackItems[i].id);
        }
	}

	public void ToggleController(bool state)
	{
		for (int i = 0; i < _attackItems.Length; i++)
		{
			_attackItems[i].SetController(state);
		}
	}

	/// <summary>
	/// The icon turns white, then tweens back to its captured color over 0.5s, while its scale pops
	/// to 1.2 and eases back to 1. Killing existing tweens first makes repeated updates restart the
	/// pop instead of stacking it.
	/// </summary>
	public void UpdateHealthPotions(int number)
	{
		valueHealth.text = number.ToString();
		iconHealth.color = Color.white;
        TweenColor.Begin(iconHealth.cachedGameObject, 0.5f, iconHealthColor);

        Go.killAllTweensWithTarget(iconHealth.transform);
        iconHealth.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        iconHealth.transform.scaleTo(0.5f, Vector3.one);
	}

	public void UpdateManaPotions(int number)
	{
		valueMana.text = number.ToString();
        iconMana.color = Color.white;
        TweenColor.Begin(iconMana.cachedGameObject, 0.5f, iconManaColor);

        Go.killAllTweensWithTarget(iconMana.transform);
        iconMana.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        iconMana.transform.scaleTo(0.5f, Vector3.one);
	}

	public void Show(bool state, float magic = 0f, int level = 1)
	{
		// Killing tweens first lets a new Show reverse a slide that is still running.
		Go.killAllTweensWithTarget(_transform);
		if(state)
		{
			_root.SetActive(true);
			Go.to(_transform, 1f, new GoTweenConfig().localPosition(state ? stripOn : stripOff).setEaseType(GoEaseType.QuadOut));
			for (int i = 0; i < _attackItems.Length; i++)
			{
				if (!inputSet)
				{
					_attackItems[i].SetInput(id);
				}
				_attackItems[i].SetCharge(magic);
			}
			inputSet = true;
		}
		else
		{
			// TurnOff runs only from onComplete, so the root stays active until the slide out
			// finishes.
			Go.to(_transform, 1f, new GoTweenConfig().localPosition(state ? stripOn : stripOff).setEaseType(GoEaseType.QuadOut).onComplete(TurnOff));
		}
	}

	public void TurnOff(AbstractGoTween tween)
	{
		_root.SetActive(false);
	}

	public void SetPower(float magic, int level)
	{
        for (int i = 0; i < _attackItems.Length; i++)
            _attackItems[i].SetCharge(magic);
	}

	/// <summary>
	/// This id parameter hides the field and is a slot index into _attackItems, not this strip's
	/// id.
	/// </summary>
	public void Flash(int id)
	{
		_attackItems[id].Flash();
	}

	public void OnClickedHealthPotion()
	{
		CharController ch = null;
		// Online play uses the local character; otherwise the character at this strip's id in
		// LevelManager is used.
		if (NM.inst.isOnlineGame)
			ch = GM.theCharacter.controller;
		else
			ch = LevelManager.inst._characters[id];

		if (ch != null && ch.isReady && !ch.isDead && !ch.ladderClimbing && !ch.inMenu && !LevelManager.inst.uiOpen)
		{
			ch.UseHealthPotion();
		}
	}

	public void OnClickedManaPotion()
	{
		CharController ch = null;
		if (NM.inst.isOnlineGame)
			ch = GM.theCharacter.controller;
		else
			ch = LevelManager.inst._characters[id];

		if (ch != null && ch.isReady && !ch.isDead && !ch.ladderClimbing && !ch.inMenu && !LevelManager.inst.uiOpen)
		{
			ch.UseManaPotion();
		}
	}

	/// <summary>
	/// An unlisted class, or a slot id outside 0 to 3, keeps the default sprite name.
	/// </summary>
	string GetClassSprite(Classes c, int id)
	{
		string sprite = "CHeckbox_White_Empty";

		if (c == Classes.Fighter)
		{
			switch (id)
			{
				case 0: sprite = "attack-blaster"; break;
				case 1: sprite = "attack-vortex"; break;
				case 2: sprite = "attack-circularsaw"; break;
				case 3: sprite = "attack-berzerk"; break;
			}
		}
		else if (c == Classes.FireLord)
		{
			switch (id)
			{
				case 0: sprite = "attack-firewave"; break;
				case 1: sprite = "attack-firering"; break;
				case 2: sprite = "attack-dragonbreath"; break;
				case 3: sprite = "attack-fireball"; break;
			}

		}
		else if (c == Classes.IceWizard)
		{
			switch (id)
			{
				case 0: sprite = "attack_frozenblock"; break;
				case 1: sprite = "attack_frozenorb"; break;
				case 2: sprite = "attack_icespear"; break;
				case 3: sprite = "attack_icebolt"; break;
			}

		}
		else if (c == Classes.Rogue)
		{
			switch (id)
			{
				case 0: sprite = "attack_rogue_1"; break;
				case 1: sprite = "attack_rogue_2"; break;
				case 2: sprite = "attack_rogue_3"; break;
				case 3: sprite = "attack_rogue_4"; break;
			}

		}

		return sprite;
	}

	/// <summary>
	/// Every call refreshes the text and resets the timer to 2s. The fade-in restarts only if the
	/// previous timer was under 0.5s, so a timer at 1.2 is just extended, while one at 0.3 fades in
	/// again.
	/// </summary>
	public void ShowToolTip(string tip)
	{
		if (toolTipRoot != null)
		{
			float currentTimer = toolTipTimer;
			toolTipTimer = 2f;
			toolTip.text = tip;

			if (currentTimer < 0.5f)
			{
				if (toolTipRoutine != null)
					StopCoroutine(toolTipRoutine);
				toolTipRoutine = StartCoroutine(ShowToolTipNow());
			}
		}
	}

	/// <summary>
	/// Fades in over 0.5s, subtracts frame time each frame until the timer runs out, then fades out
	/// over 0.5s.
	/// </summary>
	IEnumerator ShowToolTipNow()
	{
		TweenAlpha.Begin(toolTipRoot, 0.5f, 1f);
		while (toolTipTimer > 0f)
		{
			toolTipTimer -= Time.deltaTime;
			yield return null;
		}
		TweenAlpha.Begin(toolTipRoot, 0.5f, 0f);
	}
}

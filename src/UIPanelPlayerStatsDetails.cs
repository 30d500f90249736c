/*
 * Drives the on-screen stats panel for one player. Each instance registers itself in statsPanels
 * by panelID, SetPlayer binds a CharController and slides the panel in, and Update calls Populate
 * every second frame on high quality or every third frame otherwise. Populate refreshes lives,
 * health, stamina, XP, magic charge, unspent points, shield state and effect icons on every call.
 * With fullUpdate it also refreshes the equipment cards, stacking them with a running vertical
 * offset. The cached item fields make a card's text and icon be rewritten only when the item
 * reference changes, and ClearCachedItems forces a full rewrite.
 */
using UnityEngine;

public class UIPanelPlayerStatsDetails : MonoBehaviour
{
	/// <summary>
	/// There are two slots, so panelID must be 0 or 1 or Awake indexes out of range.
	/// </summary>
	public static UIPanelPlayerStatsDetails[] statsPanels = new UIPanelPlayerStatsDetails[2];

	public UIPanel panel;
	
	public int panelID;
	
	public CharController attachedCharacter;
	
	public UISlider healthSlider;
	public UISlider staminaBar;
	public UISlider xpBar;
	public UISlider chargeBar;
	public UISlider shieldBar;

	public UISprite staminaSprite;
	
	public UILabel currentMagicType;
	public UILabel playerName;
	public UILabel playerClass;
	
	public UILabel healthValue;
	public UILabel xpValue;
	public UILabel staminaValue;

	public UILabel staminaHeading;
	public UILabel magicHeading;
	public UILabel shieldHeading;
	public UILabel shieldValue;
	public UILabel shieldValueSuffix;

	/// <summary>
	/// Remembers the last shield state shown, so the heading and colour are rewritten only when it
	/// changes.
	/// </summary>
	private bool cachedDefending;
    private Color cachedColorShieldGrey;

    [InspectorNote("Equipment","")]
	public bool noteEquipment;
	
	public UILabel currentWeapon;
	public UILabel currentWeaponType;
	public UISprite currentWeaponIcon;
	public UIPanel currentWeaponPanel;
	
	public UILabel currentWeaponAlt;
	public UILabel currentWeaponAltType;
	public UISprite currentWeaponAltIcon;
	public UIPanel currentWeaponAltPanel;
	
	public UILabel currentShield;
	public UILabel currentShieldType;
	public UISprite currentShieldIcon;
	public UIPanel currentShieldPanel;
	
	public UILabel currentRing;
	public UILabel currentRingType;
	public UILabel currentRingTimer;
	public UISprite currentRingIcon;
	public UIPanel currentRingPanel;

    [InspectorNote("Details","")]
	public bool noteDetails;

	public GameObject homeUnspentPointRoot;
	public UILabel homeUnspendPointsLabel;
	public UISprite homeUnspecntPointsPlus;

    public UILabel playerLives;
    public UISprite playerHeart;
    private Color playerHeartColor;
    /// <summary>
    /// SetPlayer sets this to the bound character's lives, so binding a character does not flash
    /// the heart.
    /// </summary>
    private int playerLivesOld = -1;

    public Transform moveRoot;

	public Vector3 openPos;
	public Vector3 closedPos;

    public GameObject[] magicOverlays;
	public UILabel[] ringTimerCards;

	public UICharacterDamageEffect[] damageEffectUI;

	/// <summary>
	/// These are compared by reference against the character's current items on each full update.
	/// </summary>
	private Weapon cachedRightWeapon;
	private Weapon cachedAltWeapon;
	private Weapon cachedShieldWeapon;
	private Item cachedTimedItem;
	
	private void Awake()
	{
        statsPanels[panelID] = this;

        // The heart's authored colour is kept as the resting colour that the flash and the pulse
        // return to.
        playerHeartColor = playerHeart.color;
        cachedColorShieldGrey = new Color(0.66f,0.66f,0.66f, 1f);
    }

    public void UpdateLevelDisplay()
    {
		playerClass.text = string.Format("[aaaaaa]LEVEL [ffffff]{0} [aaaaaa]{1}", attachedCharacter.rpgCharacter.level, attachedCharacter.cachedClass);
    }

	public void SetPlayer(CharController p)
	{
        panel.enabled = false;
		if(p != null)
		{
			// An unnamed character is called "Character N", where N is the existing character
			// count plus one; with one character it is "Character 2".
			playerName.text = (!string.IsNullOrEmpty(p.rpgCharacter.name)) ? p.rpgCharacter.name : "Character " + (GM.theCharacters.Count + 1);
			playerClass.text = string.Format("[aaaaaa]LEVEL [ffffff]{0} [aaaaaa]{1}", p.rpgCharacter.level, p.cachedClass);
			attachedCharacter = p;
			ToggleDisplay(true);

			magicHeading.text = Character.GetSpecialAttackConsumableString(p.rpgCharacter.charClass);
            playerLivesOld = (int)p.rpgCharacter.lives;
		}
		else
		{
			attachedCharacter = null;
			ToggleDisplay(false);
		}
        panel.enabled = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (attachedCharacter == null)
			return;

		if(UserManager.master.s.quality == GameQuality.High)
		{
			// Throttles the refresh; at 60 fps that is 30 refreshes a second on high quality and
			// 20 otherwise.
			if(Time.frameCount % 2 == 0)
			{
				Populate();
			}
		}
		else
		{
			if(Time.frameCount % 3 == 0)
			{
				Populate();
			}
		}
	}

	/// <summary>
	/// Once these are null, the next full Populate sees every equipped item as changed and rewrites
	/// every card.
	/// </summary>
	public void ClearCachedItems()
	{
		cachedRightWeapon = null;
		cachedAltWeapon = null;
		cachedShieldWeapon = null;
		cachedTimedItem = null;
	}

	public void Populate(bool fullUpdate = true)
	{
        playerLives.text = attachedCharacter.rpgCharacter.lives.ToString();
        // At zero lives the heart pulses between its resting colour and white, going one way in
        // 0.25 s and back in 0.25 s. In this branch playerLivesOld is not updated, so any other
        // change of lives triggers one yellow flash.
        if(attachedCharacter.rpgCharacter.lives < 1)
        {
            float pingPong = Mathf.PingPong(Time.time * 4f, 1f);
            playerHeart.color = Color.Lerp(playerHeartColor, Color.white, pingPong);
        }
        else if((int)attachedCharacter.rpgCharacter.lives != playerLivesOld)
        {
            playerLivesOld = (int)attachedCharacter.rpgCharacter.lives;
            FlashHeart();
        }

        // The label rounds current health up, so 0.2 health shows as 1.
        healthSlider.value = attachedCharacter.Health / attachedCharacter.startHealth;
		healthValue.text = string.Format("{0}/{1}", Mathf.CeilToInt(attachedCharacter.Health), attachedCharacter.startHealth);

		staminaBar.value = attachedCharacter.normalizedStaminaAmount;
		staminaValue.text = string.Format("{0:0}/{1:0}", (int)attachedCharacter.currentStaminaAmount, attachedCharacter.maxStaminaAmount);
		
		xpBar.value = attachedCharacter.rpgCharacter.NormalizedLevelProgress();

        xpValue.text = string.Format("+{0}", attachedCharacter.rpgCharacter.experience);

        float normalizedValue = attachedCharacter.normalisedMagicCharge;

        // Each overlay marks a quarter of full charge; for example, a charge of 0.6 shows the
        // first two overlays and the label reads 60.
        NGUITools.SetActive(magicOverlays[0], normalizedValue >= 0.25f);
        NGUITools.SetActive(magicOverlays[1], normalizedValue >= 0.5f);
        NGUITools.SetActive(magicOverlays[2], normalizedValue >= 0.75f);
        NGUITools.SetActive(magicOverlays[3], normalizedValue >= 1f);

		currentMagicType.text = string.Format("{0:0}", normalizedValue * 100);
		if (chargeBar != null)
		{
            chargeBar.value = attachedCharacter.normalisedMagicCharge;
		}

		// The unspent points marker is shown only while there are points to spend, and its plus
		// icon pulses from grey to white.
		if(attachedCharacter.rpgCharacter.pointsToSpend > 0)
		{
			if(!homeUnspentPointRoot.activeSelf)
				NGUITools.SetActive(homeUnspentPointRoot, true);
			
			homeUnspendPointsLabel.text = attachedCharacter.rpgCharacter.pointsToSpend.ToString();
            float pingpong = Mathf.PingPong(Time.time * 4f, 1f);
            homeUnspecntPointsPlus.color = Color.Lerp(Color.grey, Color.white, pingpong);
		}
		else if(homeUnspentPointRoot.activeSelf)
		{
				NGUITools.SetActive(homeUnspentPointRoot, false);
		}

        // The shield section runs only without a two-handed weapon and with a shield bar assigned;
        // it reads the left-hand item.
        if (!attachedCharacter.rpgCharacter.twoHandEquipped && shieldBar != null)
        {
            shieldBar.value = attachedCharacter.currentLeftWeapon.GetNormalisedShieldProtection();
            shieldValue.text = string.Format("{0:0}", attachedCharacter.currentLeftWeapon.GetCurrentShieldProtection());
            if (attachedCharacter.currentLeftWeapon.itemType == ItemType.Shield)
            {
                if (attachedCharacter.currentLeftWeapon.GetCurrentShieldProtection() > 0f)
                {
                    if (attachedCharacter.defending)
                    {
                        // It also reacts when the heading reads "DEPLETED", so a shield that
                        // recovers while defending shows "ACTIVE" again.
                        if (!cachedDefending || shieldHeading.text == "DEPLETED")
                        {
                            cachedDefending = true;
                            shieldHeading.text = "ACTIVE";
                            shieldHeading.color = shieldBar.foregroundWidget.color;
                            shieldValueSuffix.text="HP";
                        }
                    }
                    if (!attachedCharacter.defending)
                    {
                        // Comparing against "PASSIVE" also restores the heading after "DEPLETED"
                        // or "CHARGING".
                        if (cachedDefending || shieldHeading.text != "PASSIVE")
                        {
                            cachedDefending = false;
                            shieldHeading.text = "PASSIVE";
                            shieldHeading.color = cachedColorShieldGrey;
                            shieldValueSuffix.text = "HP";
                        }
                    }
                }
                else
                {
                    // While depleted, the heading pulses every refresh between grey and the bar
                    // colour.
                    shieldHeading.text = "DEPLETED";
                    shieldValueSuffix.text = "HP";
                    float pingpong = Mathf.PingPong(Time.time * 4f, 1f);
                    shieldHeading.color = Color.Lerp(cachedColorShieldGrey, shieldBar.foregroundWidget.color, pingpong);
                }
            }
            else if(attachedCharacter.currentLeftWeapon.itemType == ItemType.Tome)
            {
                // A tome shows its charge as a percentage and pulses once the bar reaches 0.85.
                cachedDefending = false;
                shieldHeading.text = "CHARGING";
                shieldValueSuffix.text = "%";
                if(shieldBar.value >= 0.85f)
                {
                    float pingpong = Mathf.PingPong(Time.time * 4f, 1f);
                    shieldHeading.color = Color.Lerp(cachedColorShieldGrey, shieldBar.foregroundWidget.color, pingpong); 
                }
                else
                    shieldHeading.color = cachedColorShieldGrey; 
            }
        }

        // Effects fill the slots in order and the remaining slots are turned off; effects beyond
        // the number of slots are not shown.
        for(int i = 0; i < damageEffectUI.Length; i++)
	            {
	                if(i < attachedCharacter.currentEffects.Count)
	                {
						damageEffectUI[i].UpdateEffect((int)attachedCharacter.currentEffects[i].effectType, attachedCharacter.currentEffects[i].timeLeft, attachedCharacter.currentEffects[i].NormalisedTimeRemaining());
	                }
	                else
	                {
						damageEffectUI[i].TurnOff();
	                }
	            }

		if(fullUpdate)
		{
		// The offset starts at -64, takes 48 for each weapon card shown and 85 for a visible
		// shield card; with all three the shield goes to -160 and the ring to -245.
		int newY = -64;

        if (attachedCharacter.currentRightWeaponPri != null)
        {
            if (attachedCharacter.currentRightWeaponPri != cachedRightWeapon)
            {
		    	cachedRightWeapon = attachedCharacter.currentRightWeaponPri;
                currentWeapon.text = attachedCharacter.currentRightWeaponPri.itemName;
                currentWeaponType.text = attachedCharacter.currentRightWeaponPri.itemRarity.ToString().ToUpper();
                currentWeaponIcon.spriteName = attachedCharacter.currentRightWeaponPri.itemSpriteName64;
                currentWeaponIcon.color = ItemProgressManager.inst.itemRarityColors[(int)attachedCharacter.currentRightWeaponPri.itemRarity];
                currentWeaponType.color = ItemProgressManager.inst.itemRarityTextColors[(int)attachedCharacter.currentRightWeaponPri.itemRarity];

                if (!currentWeaponPanel.cachedGameObject.activeSelf)
                    NGUITools.SetActive(currentWeaponPanel.cachedGameObject, true);

                // The card in use is fully opaque and the other is dimmed to 0.33; this is set
                // only when the item reference changes.
                currentWeaponPanel.alpha = (attachedCharacter.rpgCharacter.primaryWeapon == true) ? 1 : 0.33f;

            }
            // The offset shifts on every refresh, so later panels are placed correctly.
            newY = -64 - 48;
        }
				
		if (attachedCharacter.currentRightWeaponAlt != null)
		{
			if (attachedCharacter.currentRightWeaponAlt != cachedAltWeapon)
			{
				cachedAltWeapon = attachedCharacter.currentRightWeaponAlt;
				currentWeaponAlt.text = attachedCharacter.currentRightWeaponAlt.itemName;
				currentWeaponAltType.text = attachedCharacter.currentRightWeaponAlt.itemRarity.ToString().ToUpper();
                currentWeaponAltIcon.spriteName = attachedCharacter.currentRightWeaponAlt.itemSpriteName64;
				currentWeaponAltIcon.color = ItemProgressManager.inst.itemRarityColors[(int)attachedCharacter.currentRightWeaponAlt.itemRarity];
                currentWeaponAltType.color = ItemProgressManager.inst.itemRarityTextColors[(int)attachedCharacter.currentRightWeaponAlt.itemRarity];
				
                if (!currentWeaponAltPanel.cachedGameObject.activeSelf)
                    NGUITools.SetActive(currentWeaponAltPanel.cachedGameObject, true);

				currentWeaponAltPanel.alpha = (attachedCharacter.rpgCharacter.primaryWeapon == false) ? 1 : 0.33f;

			}
			newY -= 48;
		}
		else if(currentWeaponAltPanel.cachedGameObject.activeSelf)
		{
			NGUITools.SetActive(currentWeaponAltPanel.cachedGameObject, false);
		}
			
		if (attachedCharacter.currentLeftWeapon != null)
		{
			if (attachedCharacter.currentLeftWeapon != cachedShieldWeapon)
			{
				cachedShieldWeapon = attachedCharacter.currentLeftWeapon;
				currentShield.text = attachedCharacter.currentLeftWeapon.itemName;
				currentShieldType.text = attachedCharacter.currentLeftWeapon.itemRarity.ToString().ToUpper();
                currentShieldIcon.spriteName = attachedCharacter.currentLeftWeapon.itemSpriteName64;
				currentShieldIcon.color = ItemProgressManager.inst.itemRarityColors[(int)attachedCharacter.currentLeftWeapon.itemRarity];
                currentShieldType.color = ItemProgressManager.inst.itemRarityTextColors[(int)attachedCharacter.currentLeftWeapon.itemRarity];

				currentShieldPanel.alpha = 1f;

				// The shield card slides to the current offset over 0.5 s and is hidden while the
				// right-hand weapon is two-handed.
				Go.to(currentShieldPanel.cachedTransform, 0.5f, new GoTweenConfig().localPosition(new Vector3(currentShieldPanel.cachedTransform.localPosition.x, newY, 0), false)
				                                  .setEaseType(GoEaseType.QuadOut));
                if (attachedCharacter.currentRightWeapon != null)
                {
                    if (attachedCharacter.currentRightWeapon.isTwoHanded && currentShieldPanel.cachedGameObject.activeSelf)
                    {
                        NGUITools.SetActive(currentShieldPanel.cachedGameObject, false);
                    }
                    else if(!attachedCharacter.currentRightWeapon.isTwoHanded && !currentShieldPanel.cachedGameObject.activeSelf)
                    {
                        NGUITools.SetActive(currentShieldPanel.cachedGameObject, true);
                    }
                }

			}
			// The 85 is taken only while the shield card is visible, so a hidden shield card does
			// not push the ring down.
			if (currentShieldPanel.cachedGameObject.activeSelf)
				newY -= 85;
		}
		else if(currentShieldPanel.cachedGameObject.activeSelf)
		{
			NGUITools.SetActive(currentShieldPanel.cachedGameObject, false);
		}

                // The ring card is shown only when no DragonController exists; otherwise it is
                // hidden.
                if (DragonController.inst == null)
                {
                    // The card is rewritten when the timed item changes, or when there is no item
                    // but the card is still visible so that it gets hidden.
                    if (cachedTimedItem != attachedCharacter.currentTimedItem || (attachedCharacter.currentTimedItem == null && currentRingPanel.cachedGameObject.activeSelf))
                    {
                        cachedTimedItem = attachedCharacter.currentTimedItem;
                        if (attachedCharacter.currentTimedItem != null)
                        {
                            currentRing.text = attachedCharacter.currentTimedItem.itemName;
                            if (attachedCharacter.currentTimedItem.itemType == ItemType.DragonRing)
                            {
                                currentRingType.text = "DRAGON FORGED";
                                currentRingType.color = currentRingIcon.color = Color.red;
                            }
                            else
                            {
                                currentRingType.text = "BOOSTER";
                                currentRingType.color = currentRingIcon.color = Color.yellow;
                            }
                            currentRingIcon.spriteName = attachedCharacter.currentTimedItem.itemSpriteName64;

                            if (!currentRingPanel.cachedGameObject.activeSelf)
                                NGUITools.SetActive(currentRingPanel.cachedGameObject, true);

                            Go.to(currentRingPanel.cachedTransform, 0.5f, new GoTweenConfig().localPosition(new Vector3(currentRingPanel.cachedTransform.localPosition.x, newY, 0), false)
                                                  .setEaseType(GoEaseType.QuadOut));


                            if (ringTimerCards.Length > 0)
                            {
                                // Copies the ring timer label's current text into each assigned
                                // extra card.
                                for (int i = 0; i < ringTimerCards.Length; i++)
                                {
                                    if (ringTimerCards[i] != null)
                                    {
                                        ringTimerCards[i].text = currentRingTimer.text;
                                    }
                                }
                            }
                        }
                        else if (currentRingPanel.cachedGameObject.activeSelf)
                        {
                            NGUITools.SetActive(currentRingPanel.cachedGameObject, false);
                        }
                    }

                    // While a timed item is shown, its timer text is refreshed on every full
                    // update.
                    if (cachedTimedItem != null && currentRingPanel.cachedGameObject.activeSelf)
                    {
                        currentRingTimer.text = attachedCharacter.currentTimedItem.formattedTime;
                    }
                }
                else
                {
                    if (currentRingPanel.cachedGameObject.activeSelf)
                        NGUITools.SetActive(currentRingPanel.cachedGameObject, false);
                }
            }
	}

    void FlashHeart()
    {
        playerHeart.color = Color.yellow;
        TweenColor.Begin(playerHeart.cachedGameObject, 0.5f, playerHeartColor);
    }

	/// <summary>
	/// Showing activates the panel and then slides it to openPos over 0.2 s; hiding slides it to
	/// closedPos and deactivates it in TurnOff when the tween completes.
	/// </summary>
	public void ToggleDisplay(bool state)
	{
		if(state)
		{
            panel.cachedGameObject.SetActive(true);
            moveRoot.localPositionTo(0.2f, state ? openPos : closedPos);
		}
        else
        {
            GoTween t = Go.to(moveRoot, 0.2f, new GoTweenConfig().localPosition(state ? openPos : closedPos, false).onComplete(TurnOff));
        }
	}

    public void TurnOff(AbstractGoTween tween)
    {
        panel.cachedGameObject.SetActive(false);
    }

	public void OnClick()
	{
		// Sets a flag on the character asking it to open its menu.
		attachedCharacter.externalOpenMenuInput = true;
	}

	/// <summary>
	/// Ids out of range and empty slots are ignored; only moveRoot is toggled, not the panel
	/// object.
	/// </summary>
	public static void SetVisibility(int id, bool state)
	{
		if(id >= 0 && id < statsPanels.Length)
		{
			if(statsPanels[id] != null)
			{
				NGUITools.SetActive(statsPanels[id].moveRoot.gameObject, state);
			}
		}
	}
}

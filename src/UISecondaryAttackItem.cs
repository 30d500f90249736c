/*
 * One ability slot in a UISecondaryAttack strip. It shows the ability icon and a fill bar whose
 * height tracks how much of the ability's mana cost the current magic covers. state is 0 while
 * charging and 1 once full, and only the first full charge blinks the icon. After use, Flash
 * drains the bar and resets state, then re-reads the controller's magic. A mouse click fires the
 * matching special attack.
 */
using UnityEngine;
using System.Collections;

public class UISecondaryAttackItem : MonoBehaviour
{
    public int uiID;
    public int id;
    public Transform rootT;
    public GameObject[] infoIcons;
    public UILabel infoLabel;
    public UISprite icon;
    public UIWidget itemUse;
    public UIWidget itemBack;
    bool locked = false;
    float charge = 0f;
    int state = 0;
    public Color flashOff;
    public Color flashOn;
    public UISecondaryAttack parent;
	public CharacterAbility ability;

	Color flashReadyColor = new Color(0.3f, 0.3f, 0.3f, 1f);
	Color colorLocked = new Color(0f, 0f, 0f, 1f);
	Color colorUnlocked = new Color(0f, 0f, 0f, 0.5f);

    float mLast = 0f;
    int lLast = 0;
    InputMode mode = InputMode.Mouse;

	bool hovering = false;

    void Awake()
    {        
        itemUse.color = flashOff;
		icon.color = Color.grey;
        infoLabel.text = string.Empty;
        rootT = transform;
    }

	/// <summary>
	/// A null ability gives a locked look: no sprite, the locked back color, a hidden fill bar and
	/// a dark red tint.
	/// </summary>
	public void SetAbility(CharacterAbility ab)
	{
		ability = ab;

		if (ab != null)
		{
			icon.spriteName = ab.uiSpriteName;
			icon.color = flashReadyColor;
			locked = false;
			state = 0;
			charge = 0f;
			locked = false;

			SetCharge(0f);
		}
		else
		{
			locked = true;
			icon.spriteName = string.Empty;
			itemBack.color = colorLocked;
			if(itemUse.cachedGameObject.activeSelf)
				itemUse.cachedGameObject.SetActive(false);
			icon.color = new Color(0.3f, 0f, 0f, 0.5f);
		}
	}

    /// <summary>
    /// charge is magic / manaCost clamped to 0..1, and the bar height is 64 * charge rounded.
    /// Example: magic 30 with cost 40 gives 0.75 and height 48. Only the change from state 0 to
    /// full triggers FlashIcon. A slot with no ability is left unchanged.
    /// </summary>
    public void SetCharge(float magic)
    {
		if (ability != null)
		{
			charge = Mathf.Clamp(magic / ability.manaCost, 0f, 1f);
			itemBack.color = colorUnlocked;
			if (charge == 1f)
			{
				if (state == 0)
					FlashIcon();
				state = 1;
			}
			else
			{
				state = 0;
				icon.color = flashReadyColor;
			}

			if (!itemUse.cachedGameObject.activeSelf)
				itemUse.cachedGameObject.SetActive(true);

			itemUse.height = Mathf.RoundToInt(64f * charge);
			itemUse.MarkAsChanged();
		}
    }

    public void SetInput(int id)
    {
        // Without a LevelManager the previous mode is kept, which is Mouse at first. The mouse
        // hint shows only in Mouse mode.
        if (LevelManager.inst != null)
        {
            mode = parent.attachedController.rpgCharacter.inputMode;
        }

        infoIcons[0].SetActive(false);
        infoIcons[1].SetActive(mode == InputMode.Mouse);

        itemUse.color = flashOff;
    }

	public void SetController(bool state)
	{
		infoIcons[0].SetActive(state);
	}

    public void Flash()
    {
        StartCoroutine(FlashNow());
    }

    /// <summary>
    /// The bar drains over 1s while the icon flashes. After 1.5s in total, state is forced to 0 and
    /// the charge re-read, so the ready blink can fire again.
    /// </summary>
    IEnumerator FlashNow()
    {
        icon.color = flashOn;

        TweenHeight.Begin(itemUse, 1f, 0);
        yield return new WaitForSeconds(0.5f);
        TweenColor.Begin(icon.cachedGameObject, 1f, flashReadyColor);
        yield return new WaitForSeconds(1f);
        state = 0;
        SetCharge(parent.attachedController.magicCharge);
    }

    void FlashIcon()
    {
		// StartCoroutine fails on an inactive object, so hidden slots skip the blink.
		if(gameObject.activeInHierarchy)
			StartCoroutine(FlashIconAvailable());
    }

    /// <summary>
    /// Blinks three times in 0.1s steps and ends white.
    /// </summary>
    IEnumerator FlashIconAvailable()
    {
		icon.color = flashReadyColor;
		yield return new WaitForSeconds(0.1f);
		icon.color = Color.white;
		yield return new WaitForSeconds(0.1f);
		icon.color = flashReadyColor;
		yield return new WaitForSeconds(0.1f);
		icon.color = Color.white;
		yield return new WaitForSeconds(0.1f);
		icon.color = flashReadyColor;
		yield return new WaitForSeconds(0.1f);
		icon.color = Color.white;
    }

    /// <summary>
    /// Ignored unless hovering and fully charged. Slot ids 0 to 3 map to First through Fourth, and
    /// any other id does nothing.
    /// </summary>
    public void OnClick()
    {
        if (!hovering || state == 0)
        {
            return;
        }

        if (parent.attachedController != null && parent.attachedController.CanSpecialAttack)
        {
            bool hasAttacked = false;

            if (id == 0)
            {
                this.parent.attachedController.lastSpecialAttackInput = MouseAttackInput.Mouse;
                this.parent.attachedController.ProcessSpecialAttack(SpecialAttackType.First, out hasAttacked);
            }
            else if (id == 1)
            {
                this.parent.attachedController.lastSpecialAttackInput = MouseAttackInput.Mouse;
                this.parent.attachedController.ProcessSpecialAttack(SpecialAttackType.Second, out hasAttacked);
            }
            else if (id == 2)
            {
                this.parent.attachedController.lastSpecialAttackInput = MouseAttackInput.Mouse;
                this.parent.attachedController.ProcessSpecialAttack(SpecialAttackType.Third, out hasAttacked);
            }
            else if (id == 3)
            {
                this.parent.attachedController.lastSpecialAttackInput = MouseAttackInput.Mouse;
                this.parent.attachedController.ProcessSpecialAttack(SpecialAttackType.Fourth, out hasAttacked);
            }
            return;
        }
    }
}

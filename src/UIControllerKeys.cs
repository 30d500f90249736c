using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One control that gamepad and keyboard navigation can land on. It names its neighbours in each
/// direction, belongs to a UIContainer, and shows its highlight through its background colour.
/// </summary>
public class UIControllerKeys : MonoBehaviour
{
	public UIContainer parentContainer;

	// Pressing A on this control hands focus to this container first.
	public UIContainer focusContainer;

	public UIControllerKeys selectOnUp;
	public UIControllerKeys selectOnDown;
	public UIControllerKeys selectOnLeft;
	public UIControllerKeys selectOnRight;

	public UISprite background;
	public UISprite checkmark;

	public Color baseColor = Color.white;
	public Color selectedColor = Color.white;
	// A visible flashColor makes a highlighted control pulse for players other than the first.
	public Color flashColor = new Color(0f, 0f, 0f, 0f);

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public bool disabled;
	public bool isHighlighted;

	public int lastUsedById;

	public bool shouldFlashHighlight
	{
		get { return this.isHighlighted && this.flashColor.a > 0f; }
	}

	/// <summary>
	/// Public so lists that reuse their controls can register them again; the container ignores
	/// a repeat. With no parent set, the nearest container above is used, and the first control
	/// to register becomes its default.
	/// </summary>
	public void Awake()
	{
		if (this.parentContainer == null)
		{
			this.parentContainer = this.GetComponentInParent<UIContainer>();
		}
		if (this.parentContainer != null)
		{
			this.parentContainer.RegisterControl(this, this.parentContainer.defaultControl == null);
		}
	}

	public void SetState(bool state)
	{
		this.isHighlighted = state;
		this.UpdateColor(state ? this.selectedColor : this.baseColor);
		this.SendMessage("OnHighlightStateChange", state, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A disabled control can't be clicked and is passed over by navigation; it shows at half
	/// alpha.
	/// </summary>
	public void SetDisabled(bool state)
	{
		this.disabled = state;
		Collider col = this.GetComponent<Collider>();
		if (col != null)
		{
			col.enabled = !state;
		}
		this.UpdateColor(this.isHighlighted ? this.selectedColor : this.baseColor);
	}

	void UpdateColor(Color c)
	{
		if (this.background == null)
		{
			return;
		}
		if (this.disabled)
		{
			c.a *= 0.5f;
		}
		this.background.color = c;
	}

	public void FlashHighlight()
	{
		this.UpdateColor(Color.Lerp(this.selectedColor, this.flashColor, Mathf.PingPong(RealTime.time * 2f, 1f)));
	}

	/// <summary>
	/// Mouse hover moves the container's selection here; leaving only drops the highlight.
	/// </summary>
	public void OnHover(bool state)
	{
		if (state && this.disabled)
		{
			return;
		}
		if (state && this.parentContainer != null)
		{
			this.parentContainer.SetCurrentControl(this);
		}
		else
		{
			this.SetState(state);
		}
	}

	public void OnClick()
	{
		if (this.disabled)
		{
			return;
		}
		EventDelegate.Execute(this.onClick);
	}

	/// <summary>
	/// Acts as if A were pressed on this control: its focus container takes focus and every
	/// script on the object gets OnClick.
	/// </summary>
	public void OnFakeClick()
	{
		if (this.focusContainer != null)
		{
			GamepadManager.inst.SetUIContainer(this.focusContainer, true);
		}
		this.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Follows the neighbour chain in the direction, passing over disabled or hidden controls.
	/// </summary>
	public bool CheckNav(Navigation nav, out UIControllerKeys target)
	{
		target = this.GetNext(this, nav);
		int steps = 0;
		while (target != null && (target.disabled || !target.gameObject.activeInHierarchy) && steps++ < 32)
		{
			target = this.GetNext(target, nav);
		}
		if (target != null && (target.disabled || !target.gameObject.activeInHierarchy))
		{
			target = null;
		}
		return target != null;
	}

	UIControllerKeys GetNext(UIControllerKeys k, Navigation nav)
	{
		switch (nav)
		{
			case Navigation.Up: return k.selectOnUp;
			case Navigation.Down: return k.selectOnDown;
			case Navigation.Left: return k.selectOnLeft;
			case Navigation.Right: return k.selectOnRight;
		}
		return null;
	}

	public void Move(UIControllerKeys target)
	{
		this.SetCurrent(target);
		SoundManager.inst.PlayMenuSFX(MenuSFX.Move);
	}

	/// <summary>
	/// Makes target the selected control of its container; a target in another container takes the
	/// highlight from this one.
	/// </summary>
	public void SetCurrent(UIControllerKeys target)
	{
		UIContainer c = (target != null && target.parentContainer != null) ? target.parentContainer : this.parentContainer;
		if (c != this.parentContainer || c == null)
		{
			this.SetState(false);
		}
		if (c != null)
		{
			c.SetCurrentControl(target);
		}
		else if (target != null)
		{
			target.SetState(true);
		}
	}
}

/*
 * Lets a gamepad player move the achievement panel's slider with a stick and close the panel with
 * B. Each frame it finds the owning character through UIAchievementPanel.inst.cachedCID. A stick
 * deflection beyond 0.6 either moves the slider continuously by multi, or, if the slider has
 * steps, moves it one step at most once every stepInterval seconds of real time.
 */
using System;
using UnityEngine;

public class UIAchievementPanelController : MonoBehaviour
{
	public enum Axis
	{
		X,
		Y
	}

	public UISlider slider;

	public Sticks stick;

	public UIAchievementPanelController.Axis axis;

	private float nextStep;

	public float multi = 0.01f;

	public bool setSteps = true;

	public float stepInterval = 0.2f;

	private void Start()
	{
		if (this.setSteps)
		{
			// With 24 steps, each step covers 1/24, about 0.0417, of the slider range.
			this.slider.numberOfSteps = 24;
		}
	}

	private void Update()
	{
		if (GM.isQuitting || IC.inst == null)
		{
			return;
		}
		if (UIAchievementPanel.inst.cachedCID >= GM.theCharacters.Count)
		{
			return;
		}
		if (GM.theCharacters[UIAchievementPanel.inst.cachedCID].inputMode == InputMode.Controller)
		{
			int controllerID = GM.theCharacters[UIAchievementPanel.inst.cachedCID].controllerID;
			if (this.slider != null)
			{
				// A positive stick value lowers the slider. For example, a value of 0.5 with Y at
				// 0.8 steps down to about 0.458, and the X reading is negated before this rule
				// applies.
				float stickValue = (this.axis != UIAchievementPanelController.Axis.X) ? IC.inst.GetAxisY(controllerID, this.stick) : (-IC.inst.GetAxisX(controllerID, this.stick));
				if (Mathf.Abs(stickValue) > 0.6f)
				{
					if (this.slider.numberOfSteps == 0)
					{
						// In continuous mode the slider only moves while its foreground widget is
						// visible.
						if (this.slider.foregroundWidget.color.a > 0f)
						{
							this.slider.value = Mathf.Clamp(this.slider.value - stickValue * this.multi, 0f, 1f);
						}
					}
					else if (RealTime.time > this.nextStep)
					{
						float stepChange = (stickValue >= 0f) ? (-1f / (float)this.slider.numberOfSteps) : (1f / (float)this.slider.numberOfSteps);
						this.slider.value = Mathf.Clamp(this.slider.value + stepChange, 0f, 1f);
						this.nextStep = RealTime.time + this.stepInterval;
					}
				}
			}
			if (IC.inst.GetInputUp(controllerID, GamePadInput.B) && UIAchievementPanel.inst._root.activeInHierarchy)
			{
				// The 0 passed here does not matter, because closing uses the panel's stored
				// character index.
				UIAchievementPanel.inst.Toggle(false, 0);
			}
		}
	}
}

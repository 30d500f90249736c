/*
 * Drives a fire's point light from one coroutine loop, Burn. Start launches it when the user's
 * visual-lights setting is on, and ToggleACKLight can launch it too. Each pass re-randomises the
 * light's intensity, fades it in or out with a test renderer's visibility, and ramps hard shadows
 * on while a player is within range. The shouldCoroutineBeRunning flag ends the loop. The position
 * cached under the setup flag is the point used for all range checks. While the component is
 * enabled and has a light, it registers itself in LevelManager's _ackFireLights list.
 * SwitchTexture and ChangeVisualState change the fire's look independently of the loop.
 */
using System.Collections;
using UnityEngine;

public class Fire : MonoBehaviour
{
	public Light fireLight;

	public ParticleEmitter fireParticles;

	public ParticleSystem[] fireShuriken;

	public Renderer[] _renderers;

	public float fireRate = 0.5f;

	public float fireFlickerBooster = 1f;

	public float fireIntensityBooster = 0.5f;

	public float fireLightRange = 4f;

	public bool fireBurn = true;

	public bool flickerLight = true;

	public bool castShadows = true;

	public bool shouldLight = true;

	private int numPlayersInRange;

	private float supression = 1f;

	private float shadowCheckRange = 4.1f;

	private bool outOfSight;

	private bool rampingLight;

	private bool isInView = true;

	public Renderer renderTestObject;

	[InspectorNoteAttribute("Visual Changes", "")]
	public bool noteVisual = false;

	public Renderer rendererToChange;

	private Texture2D currentTexture;

	public Texture2D offTexture;

	private Shader currentShader;

	public Shader offShader;

	private Color currentColor;

	private Color offColor;

	private float chechShadowTimer;

	private Vector3 position;

	private bool setup;

	private bool isshadow;

	private Coroutine shadowRamp;

	private bool shouldCoroutineBeRunning;

	/// <summary>
	/// Shadows start fully off, and Burn ramps them on later. The renderer's current shader,
	/// texture and colour are cached as the "on" look. The "off" colour is that colour with alpha
	/// set to zero. offShader is always replaced by the first entry of CustomisationManager's
	/// default shaders, whatever the inspector holds.
	/// </summary>
	private void Awake()
	{
		if ((Object)fireLight != (Object)null)
		{
			fireLight.shadowStrength = 0f;
			fireLight.shadows = LightShadows.None;
			fireLight.range = fireLightRange;
		}
		if ((Object)rendererToChange != (Object)null)
		{
			currentTexture = (rendererToChange.material.mainTexture as Texture2D);
			currentColor = rendererToChange.material.color;
			offColor = currentColor;
			offColor.a = 0f;
			offShader = CustomisationManager.inst.defaultShaders[0];
			currentShader = rendererToChange.material.shader;
		}
	}

	private void OnEnable()
	{
		// Registers only fires that have a light, and the Contains check keeps repeated enables
		// from adding duplicates.
		if ((Object)fireLight != (Object)null && (Object)LevelManager.inst != (Object)null && !LevelManager.inst._ackFireLights.Contains(this))
		{
			LevelManager.inst._ackFireLights.Add(this);
		}
	}

	private void OnDisable()
	{
		if ((Object)fireLight != (Object)null && (Object)LevelManager.inst != (Object)null && LevelManager.inst._ackFireLights.Contains(this))
		{
			LevelManager.inst._ackFireLights.Remove(this);
		}
	}

	/// <summary>
	/// Turning on starts a new Burn only if the light was off, so an already lit fire is left
	/// alone. Turning off clears the run flag, and a running Burn exits after its next frame yield.
	/// It also clears setup, so the position is read again next time.
	/// </summary>
	public void ToggleACKLight(bool state)
	{
		if (!((Object)fireLight == (Object)null))
		{
			if (state && !fireLight.enabled)
			{
				fireLight.enabled = true;
				shouldCoroutineBeRunning = true;
				StartCoroutine(Burn());
			}
			else if (!state)
			{
				fireLight.enabled = false;
				shouldCoroutineBeRunning = false;
				setup = false;
			}
		}
	}

	private void Start()
	{
		if (UserManager.master.s.visualLights)
		{
			shouldCoroutineBeRunning = true;
			StartCoroutine(Burn());
		}
	}

	/// <summary>
	/// Each pass runs in order: a throttled shadow check, then either a fireRate wait and a new
	/// flicker value or a 0.1 s wait while the light is off, then the visibility fade, then a
	/// one-frame yield and the exit check.
	/// </summary>
	private IEnumerator Burn()
	{
		while (fireBurn && (Object)fireLight != (Object)null)
		{
			if (fireLight.enabled && castShadows && chechShadowTimer < Time.time)
			{
				// Limits shadow range checks to twice a second.
				chechShadowTimer = Time.time + 0.5f;
				shadowCheckRange = ((UserManager.master.s.quality == GameQuality.High) ? 4.7f : 3.5f);
				if (GM.theCharacter != null && (Object)GM.theCharacter.controller != (Object)null)
				{
					// The position is captured once, so a moved fire keeps measuring from its old
					// spot until ToggleACKLight(false) clears setup.
					if (!setup)
					{
						position = base.transform.position;
						setup = true;
					}
					// In splitscreen, shadows stay on while any local player is in range.
					// Otherwise only the main character's distance counts.
					if (CameraManager.inst.isSplitscreen)
					{
						if (fireLight.enabled && CountOfLocalPlayersInRange() > 0)
						{
							if (!isshadow)
							{
								RampShadow(true);
							}
						}
						else if (isshadow)
						{
							RampShadow(false);
						}
					}
					else if (fireLight.enabled && Vector3.Distance(position, GM.theCharacter.controller._transform.position) < shadowCheckRange)
					{
						if (!isshadow)
						{
							RampShadow(true);
						}
					}
					else if (isshadow)
					{
						RampShadow(false);
					}
				}
				else if (isshadow)
				{
					RampShadow(false);
				}
			}
			if (isInView && (Object)fireLight != (Object)null && fireLight.enabled && flickerLight)
			{
				// rampingLight is set by the previous pass's fade step, and it skips the flicker
				// so the fade is not overwritten.
				if (!rampingLight)
				{
					yield return new WaitForSeconds(fireRate);
					if ((Object)DayNightManager.inst != (Object)null)
					{
						supression = DayNightManager.inst.GetLightSupression();
					}
					fireLight.range = fireLightRange * supression;
					// Example: booster 0.5, flicker 1, supression 1 and a random factor of 0.8–1.1
					// give an intensity of 1.3–1.6. The range becomes 4 × supression.
					fireLight.intensity = fireIntensityBooster + Random.Range(0.8f, 1.1f) * fireFlickerBooster * supression;
				}
			}
			else if ((Object)fireLight != (Object)null && !fireLight.enabled)
			{
				yield return new WaitForSeconds(0.1f);
			}
			// Reset on every pass, then set again below only while a fade is in progress.
			rampingLight = false;
			if ((Object)renderTestObject != (Object)null && base.enabled)
			{
				isInView = renderTestObject.isVisible;
				// Fades in at 1.5 per second while visible and dimmer than 1, so going from 0 to 1
				// takes about 0.67 s. When hidden it fades out the same way and disables the light
				// once intensity reaches 0.
				if (isInView && fireLight.intensity < 1f)
				{
					if (!fireLight.enabled)
					{
						fireLight.enabled = true;
					}
					fireLight.intensity += Time.deltaTime * 1.5f;
					rampingLight = true;
				}
				else if (!isInView && fireLight.enabled)
				{
					if (fireLight.intensity > 0f)
					{
						fireLight.intensity -= Time.deltaTime * 1.5f;
						rampingLight = true;
					}
					else
					{
						fireLight.enabled = false;
					}
				}
			}
			yield return null;
			// Checked after the yield, so ToggleACKLight(false) takes effect within a frame. The
			// light is forced off on exit.
			if (!shouldCoroutineBeRunning)
			{
				fireLight.enabled = false;
				yield break;
			}
		}
	}

	/// <summary>
	/// Counts only local characters that have a controller and stand within shadowCheckRange of the
	/// cached position.
	/// </summary>
	private int CountOfLocalPlayersInRange()
	{
		int playersInRange = 0;
		for (int i = 0; i < GM.theCharacters.Count; i++)
		{
			if (GM.theCharacters[i] != null && (Object)GM.theCharacters[i].controller != (Object)null && GM.theCharacters[i].isLocal && Vector3.Distance(position, GM.theCharacters[i].controller._transform.position) < shadowCheckRange)
			{
				playersInRange++;
			}
		}
		return playersInRange;
	}

	/// <summary>
	/// true restores the look cached in Awake. false applies the off shader, the off texture and
	/// the transparent colour.
	/// </summary>
	public void SwitchTexture(bool state)
	{
		if ((Object)rendererToChange != (Object)null)
		{
			rendererToChange.material.shader = (state ? currentShader : offShader);
			rendererToChange.material.mainTexture = (state ? currentTexture : offTexture);
			rendererToChange.material.color = (state ? currentColor : offColor);
		}
	}

	/// <summary>
	/// Sets the enabled state of the light, the legacy emitter and every listed renderer, and plays
	/// or stops each Shuriken particle system.
	/// </summary>
	public void ChangeVisualState(bool state)
	{
		if ((Object)fireLight != (Object)null)
		{
			fireLight.enabled = state;
		}
		if ((Object)fireParticles != (Object)null)
		{
			fireParticles.enabled = state;
		}
		foreach (Renderer renderer in _renderers)
		{
			renderer.enabled = state;
		}
		foreach (ParticleSystem particleSystem in fireShuriken)
		{
			if (state)
			{
				particleSystem.Play();
			}
			else
			{
				particleSystem.Stop();
			}
		}
	}

	/// <summary>
	/// isshadow is set before the ramp finishes, so Burn does not trigger the same ramp again
	/// mid-fade.
	/// </summary>
	private void RampShadow(bool state)
	{
		isshadow = state;
		// Stops the earlier ramp by its handle so only one ramp runs at a time.
		if (shadowRamp != null)
		{
			StopCoroutine(shadowRamp);
		}
		shadowRamp = StartCoroutine(RampShadowNow(state));
	}

	/// <summary>
	/// Turning on switches to hard shadows first, then raises strength at 2 per second, about 0.5 s
	/// from 0 to 1. Turning off lowers strength first and removes shadows only once it reaches 0.
	/// </summary>
	private IEnumerator RampShadowNow(bool state)
	{
		if (state)
		{
			fireLight.shadows = LightShadows.Hard;
			while (fireLight.shadowStrength < 1f)
			{
				yield return null;
				fireLight.shadowStrength += Time.deltaTime * 2f;
			}
		}
		else
		{
			while (fireLight.shadowStrength > 0f)
			{
				yield return null;
				fireLight.shadowStrength -= Time.deltaTime * 2f;
			}
			fireLight.shadows = LightShadows.None;
		}
	}
}

/*
 * Runs a day/night lighting cycle. Update moves an hour value in the range 0–24, turns it into a
 * 0–1 percentage, and pushes that into the sun and moon lights, ambient light, skybox tint and a
 * list of extra lights through SetHour, or through SetDragon while inDragon is set. Begin and
 * Change set a target hour that Update then moves currentHour toward, while ChangeInstant jumps
 * straight to an hour. Curves are evaluated at percentage times 100 and gradients at the
 * percentage itself, so the curves are keyed on 0–100. oldPercentage gates the work so lighting is
 * reapplied only when the percentage moves.
 */
using UnityEngine;
using System.Collections.Generic;

public class DayNightManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static DayNightManager inst;

    [InspectorNote("Cached Items")]
    public bool noteCache;
    public Transform root;
    public Light mainSunLight;
    public Light mainMoonLight;

    [InspectorNote("General Stuff")]
    public bool noteGeneral;

    public float timeChangeDeltaSlow = 0.05f;
    public float timeChangeDeltaFast = 0.15f;
    /// <summary>
    /// Hour of day from 0 to 24. Update clamps it outside dragon mode and resets it to 0 once it
    /// passes 24.
    /// </summary>
    public float currentHour = 12;
    /// <summary>
    /// Used in place of currentHour while inDragon is true; Update only clamps it and never
    /// advances it.
    /// </summary>
    public float currentDragonHour = 3;
    public Color ambientDragonColour;
    public Gradient ambientHourColour = new Gradient();
    /// <summary>
    /// Evaluated at percentage times 100; the result minus 5 becomes the root's x rotation in
    /// degrees.
    /// </summary>
    public AnimationCurve hourCurve = new AnimationCurve();
    public float targetHour;
    private bool lerpToTarget;
    /// <summary>
    /// Chooses the constant-rate stepping in Update that uses GetMagnitude, instead of easing with
    /// Lerp.
    /// </summary>
    private bool changeFromTrigger;
    private bool changeForward = true;
    private bool changeIsRevert = false;
    /// <summary>
    /// currentHour divided by 24, for example 18h gives 0.75. This is the value passed to SetHour
    /// and SetDragon.
    /// </summary>
    public float percentage;
    /// <summary>
    /// The last percentage applied. Awake sets it to 100, which is outside 0–1, so the first Update
    /// always applies lighting. Begin and Change set it to 0 to force lighting to be applied again.
    /// </summary>
    private float oldPercentage;
    /// <summary>
    /// While true, the adventure's natural clock advance is held back until the target hour is
    /// reached.
    /// </summary>
    private bool ignoreTimeCycle;

    [InspectorNote("Sun")]
    public bool noteSun;
    /// <summary>
    /// Only x is written, so the root pitches and never yaws or rolls.
    /// </summary>
    private Vector3 rootAngle = Vector3.zero;
    private float sunBooster = 2f;
    public AnimationCurve sunIntensityCurve = new AnimationCurve();
    public AnimationCurve sunShadowCurve = new AnimationCurve();
    public Gradient sunHourColour = new Gradient();

    [InspectorNote("Moon")]
    public bool noteMoon;
    private float moonBooster = 2f;
    public AnimationCurve moonIntensityCurve = new AnimationCurve();
    public AnimationCurve moonShadowCurve = new AnimationCurve();
    public Gradient moonHourColour = new Gradient();

    [InspectorNote("Skybox")]
    public bool noteSkybox;
    public Material skyboxMaterial;
    public Gradient skyboxHourColor = new Gradient();

    [InspectorNote("Special Light")]
    public bool noteSLight;
    public List<Light> specialLights = new List<Light>();

    public bool inDragon = false;
    /// <summary>
    /// Kept between calls so menu mode and dragon mode can ease from the previous frame's colours.
    /// </summary>
    public Color ambColor = Color.black, skyColor = Color.black;

    void Awake()
    {
        inst = this;
        oldPercentage = 100f;
        if (skyboxMaterial != null)
        {
            RenderSettings.skybox = skyboxMaterial;
        }
    }

    /// <summary>
    /// Applies percentage straight away, with no easing. Night is percentage below 0.17 or above
    /// 0.83, roughly before 4:05 and after 19:55.
    /// </summary>
    public void SetSpecialLights()
    {
        if (specialLights.Count > 0)
        {
            for (int i = 0; i < specialLights.Count; i++)
            {
                if (specialLights[i] != null)
                {
                    if (percentage < 0.17f || percentage > 0.83f)
                    {
                        if (!specialLights[i].enabled)
                        {
                            specialLights[i].enabled = true;
                        }
                        // Night lights use the moon curves scaled by 3.
                        specialLights[i].intensity = moonIntensityCurve.Evaluate(percentage * 100f) * 3f;
                        specialLights[i].shadowStrength = moonShadowCurve.Evaluate(percentage * 100f) * 3f;
                    }
                    else
                    {
                        // During the day, only lights that are still enabled get zeroed and
                        // disabled.
                        if (specialLights[i].enabled)
                        {
                            specialLights[i].intensity = 0f;
                            specialLights[i].shadowStrength = 0f;
                            specialLights[i].enabled = false;
                        }
                    }
                }
                else
                {
                    // Drops destroyed entries in place. The loop then moves past index i, so the
                    // entry that shifted into that slot is examined on a later call.
                    specialLights.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// hour is a 0–1 fraction of the day, not hours. In the menu the colours ease at deltaTime
    /// times 2 per call; in play they are set directly.
    /// </summary>
    public void SetHour(float hour)
    {
        if (GM.inst.state == GameState.Menu)
        {
            ambColor = Color.Lerp(ambColor, ambientHourColour.Evaluate(hour), Time.deltaTime * 2f);
            skyColor = Color.Lerp(skyColor, skyboxHourColor.Evaluate(hour), Time.deltaTime * 2f);
        }
        else
        {
            ambColor = ambientHourColour.Evaluate(hour);
            skyColor = skyboxHourColor.Evaluate(hour);
        }

        RenderSettings.ambientLight = ambColor;
        if (skyboxMaterial != null)
        {
            skyboxMaterial.SetColor("_Tint", skyColor);
        }
        // Exposes the skybox tint globally so other shaders can match the bottom of the sky.
        Shader.SetGlobalColor("_skyboxBottom", skyColor);

        // Extra lights update only on even frames and ease at deltaTime times 3. In daytime each
        // light fades until its intensity is at most 0.03, and only then is it disabled.
        if (specialLights.Count > 0 && Time.frameCount % 2 == 0)
        {
            for (int i = 0; i < specialLights.Count; i++)
            {
                if (specialLights[i] != null)
                {
                    if (hour < 0.17f || hour > 0.83f)
                    {
                        if (!specialLights[i].enabled)
                        {
                            specialLights[i].enabled = true;
                        }
                        specialLights[i].intensity = Mathf.Lerp(specialLights[i].intensity, moonIntensityCurve.Evaluate(hour * 100f) * 3f, Time.deltaTime * 3f);
                        specialLights[i].shadowStrength = Mathf.Lerp(specialLights[i].shadowStrength, moonShadowCurve.Evaluate(hour * 100f) * 3f, Time.deltaTime * 3f);
                    }
                    else
                    {
                        if (specialLights[i].enabled && specialLights[i].intensity > 0.03f)
                        {
                            specialLights[i].intensity = Mathf.Lerp(specialLights[i].intensity, 0f, Time.deltaTime * 3f);
                            specialLights[i].shadowStrength = Mathf.Lerp(specialLights[i].shadowStrength, 0f, Time.deltaTime * 3f);
                        }
                        else if (specialLights[i].enabled)
                        {
                            specialLights[i].enabled = false;
                        }
                    }
                }
                else
                {
                    specialLights.RemoveAt(i);
                }
            }
        }

        // Rotating root moves the sun and moon together with one angle.
        rootAngle.x = hourCurve.Evaluate(hour * 100f) - 5f;
        root.localEulerAngles = rootAngle;

        mainSunLight.color = sunHourColour.Evaluate(hour);
        mainSunLight.shadowStrength = sunShadowCurve.Evaluate(hour * 100f);
        mainSunLight.intensity = sunIntensityCurve.Evaluate(hour * 100f) * sunBooster;

        mainMoonLight.color = moonHourColour.Evaluate(hour);
        mainMoonLight.shadowStrength = moonShadowCurve.Evaluate(hour * 100f);
        mainMoonLight.intensity = moonIntensityCurve.Evaluate(hour * 100f) * moonBooster;

        // Toggle shadows
        if (mainMoonLight.shadowStrength > 0f && mainMoonLight.shadows == LightShadows.None)
        {
            mainMoonLight.shadows = LightShadows.Hard;
        }
        else if (mainMoonLight.shadowStrength < 0.05f && mainMoonLight.shadows != LightShadows.None)
        {
            mainMoonLight.shadows = LightShadows.None;
        }
        if (mainSunLight.shadowStrength > 0f && mainSunLight.shadows == LightShadows.None)
        {
            mainSunLight.shadows = LightShadows.Hard;
        }
        else if (mainSunLight.shadowStrength < 0.05f && mainSunLight.shadows != LightShadows.None)
        {
            mainSunLight.shadows = LightShadows.None;
        }

        // Special stuff if in dungeon
        if (AdventureManager.inst != null && AdventureManager.inst.currentAdventure != null && AdventureManager.inst.currentAdventure.isDungeon)
        {
            // Halves the RGB of the ambient colour just set and keeps its alpha. Both light
            // intensities are also halved, after the curves, so the dimming is relative to the
            // hour.
            var col = RenderSettings.ambientLight;
            col.r *= 0.5f;
            col.g *= 0.5f;
            col.b *= 0.5f;
            RenderSettings.ambientLight = col;
            mainSunLight.intensity *= 0.5f;
            mainMoonLight.intensity *= 0.5f;
        }
        // DL
        else if (Application.loadedLevelName == "_DragonLair")
        {
            // Overrides the ambient colour with a fixed value whatever the hour.
            RenderSettings.ambientLight = uTools.RGB2Color(44, 3, 18);
        }
    }

    /// <summary>
    /// Dragon-mode counterpart of SetHour. Ambient is pinned to the lair colour, and the sky tint
    /// eases toward ambientDragonColour with its alpha zeroed. All extra lights are disabled and
    /// the list is cleared, so they are not restored afterwards. Here the dungeon branch halves
    /// only the sun's intensity.
    /// </summary>
    public void SetDragon(float hour)
    {
        ambColor = Color.Lerp(ambColor, ambientDragonColour, Time.deltaTime);
        RenderSettings.ambientLight = uTools.RGB2Color(44, 3, 18);
        skyColor = Color.Lerp(skyColor, ambientDragonColour, Time.deltaTime);
        skyColor.a = 0f;
        if (skyboxMaterial != null)
        {
            skyboxMaterial.SetColor("_Tint", skyColor);
        }
        Shader.SetGlobalColor("_skyboxBottom", skyColor);

        if (specialLights.Count > 0)
        {
            for (int i = 0; i < specialLights.Count; i++)
            {
                if (specialLights[i] != null && specialLights[i].enabled)
                {
                    specialLights[i].enabled = false;
                }
            }
            specialLights.Clear();
        }

        rootAngle.x = hourCurve.Evaluate(hour * 100f) - 5f;
        root.localEulerAngles = rootAngle;

        mainSunLight.color = sunHourColour.Evaluate(hour);
        mainSunLight.shadowStrength = sunShadowCurve.Evaluate(hour * 100f);
        mainSunLight.intensity = sunIntensityCurve.Evaluate(hour * 100f) * sunBooster;

        mainMoonLight.color = moonHourColour.Evaluate(hour);
        mainMoonLight.shadowStrength = moonShadowCurve.Evaluate(hour * 100f);
        mainMoonLight.intensity = moonIntensityCurve.Evaluate(hour * 100f) * moonBooster;

        // Toggle shadows
        if (mainMoonLight.shadowStrength > 0f && mainMoonLight.shadows == LightShadows.None)
        {
            mainMoonLight.shadows = LightShadows.Hard;
        }
        else if (mainMoonLight.shadowStrength < 0.05f && mainMoonLight.shadows != LightShadows.None)
        {
            mainMoonLight.shadows = LightShadows.None;
        }
        if (mainSunLight.shadowStrength > 0f && mainSunLight.shadows == LightShadows.None)
        {
            mainSunLight.shadows = LightShadows.Hard;
        }
        else if (mainSunLight.shadowStrength < 0.05f && mainSunLight.shadows != LightShadows.None)
        {
            mainSunLight.shadows = LightShadows.None;
        }

        if (AdventureManager.inst != null && AdventureManager.inst.currentAdventure != null && AdventureManager.inst.currentAdventure.isDungeon)
        {
            var col = RenderSettings.ambientLight;
            col.r *= 0.5f;
            col.g *= 0.5f;
            col.b *= 0.5f;
            RenderSettings.ambientLight = col;
            mainSunLight.intensity *= 0.5f;
        }
        else if (Application.loadedLevelName == "_DragonLair")
        {
            RenderSettings.ambientLight = uTools.RGB2Color(44, 3, 18);
        }
    }

    /// <summary>
    /// Leaves changeFromTrigger unset, so Update eases toward tHour with Lerp, or with a fixed step
    /// in the menu, rather than at a constant rate.
    /// </summary>
    public void Begin(float tHour)
    {
        targetHour = tHour;
        lerpToTarget = true;
        oldPercentage = 0f;
    }

    /// <summary>
    /// Does nothing when tHour is already about equal to currentHour. Otherwise it arms the trigger
    /// path so Update moves at a constant rate in the given direction, or eases when isRevert is
    /// set.
    /// </summary>
    public void Change(float tHour, bool ignore = false, bool movesForward = true, bool isRevert = false)
    {
        if (!Mathf.Approximately(tHour, currentHour))
        {
            ignoreTimeCycle = ignore;
            targetHour = tHour;
            lerpToTarget = true;
            changeForward = movesForward;
            changeIsRevert = isRevert;
            changeFromTrigger = true;
            oldPercentage = 0f;
            Debug.LogError("tHour: " + targetHour + " c: " + currentHour + " for? " + changeForward + " Mag? " + GetMagnitude());
        }
    }

    /// <summary>
    /// Hours left to travel in the chosen direction, wrapping across midnight. Forward from 22 to 2
    /// gives 24 − 22 + 2 = 4; backward from 2 to 22 gives 2 + (24 − 22) = 4. Equal hours going
    /// forward give 24.
    /// </summary>
    private float GetMagnitude()
    {
        float f = 0f;
        if (changeForward)
        {
            if (targetHour > currentHour)
            {
                f = targetHour - currentHour;
            }
            else
            {
                f = 24f - currentHour + targetHour;
            }
        }
        else
        {
            if (targetHour < currentHour)
            {
                f = currentHour - targetHour;
            }
            else
            {
                f = currentHour + (24f - targetHour);
            }
        }
        return f;
    }

    public void ChangeInstant(float tHour)
    {
        currentHour = tHour;
    }

    /// <summary>
    /// Folds the hour into a distance from midnight, p, in 0–12, then returns 1 − clamp(p − 7, 0,
    /// 17) / 8.5. At 3h or 17h p is 7 or less, giving 1. At 15h p is 9, giving 0.765. At noon p is
    /// 12, giving the minimum of about 0.41.
    /// </summary>
    public float GetLightSupression()
    {
        float p = currentHour;
        if (p > 12)
        {
            p = 24f - p;
        }

        float a = Mathf.Clamp(p - 7f, 0f, 17f);
        return 1f - a / 8.5f;
    }

    void Update()
    {
        if (lerpToTarget)
        {
            if (changeFromTrigger)
            {
                if (changeIsRevert)
                {
                    // A revert eases back exponentially instead of travelling at a constant rate.
                    currentHour = Mathf.Lerp(currentHour, targetHour, Time.deltaTime * 2f);
                }
                else if (changeForward)
                {
                    // GetMagnitude is recomputed every frame, so the speed in hours per second
                    // equals the distance still left. With 4h to go at 60 fps, the first step is
                    // about 0.067h, and the steps shrink from there.
                    currentHour += Time.deltaTime * GetMagnitude();
                    if (currentHour > 24f)
                    {
                        currentHour = 0;
                    }
                }
                else
                {
                    currentHour -= Time.deltaTime * GetMagnitude();
                    if (currentHour < 0f)
                    {
                        currentHour = 24f;
                    }
                }
            }
            else
            {
                // In the menu, a fixed 2 hours per second step. It can overshoot, but the rounding
                // check below ends the move once it is within a tenth.
                if (GM.inst.state == GameState.Menu)
                {
                    if (currentHour > targetHour)
                    {
                        currentHour -= Time.deltaTime * 2f;
                    }
                    else if (currentHour < targetHour)
                    {
                        currentHour += Time.deltaTime * 2f;
                    }
                }
                else
                {
                    currentHour = Mathf.Lerp(currentHour, targetHour, Time.deltaTime * 2f);
                }
            }
            // Finishes when both values round to the same tenth of an hour, for example 13.96 and
            // 14.0 both giving 14.0. It then snaps to the exact target and clears the change
            // flags.
            if (Mathf.Round(currentHour * 10f) / 10 == Mathf.Round(targetHour * 10f) / 10)
            {
                lerpToTarget = false;
                changeFromTrigger = false;
                ignoreTimeCycle = false;
                currentHour = targetHour;
            }
        }

        if (!inDragon)
        {
            currentHour = Mathf.Clamp(currentHour, 0f, 24f);

            if (GM.inst.state == GameState.Menu)
            {
                // In the menu and at rest, percentage trails the hour slowly; during a move it
                // tracks the hour directly.
                if (!lerpToTarget)
                {
                    percentage = Mathf.Lerp(percentage, currentHour / 24f, Time.deltaTime);
                }
                else
                {
                    percentage = currentHour / 24f;
                }
            }
            else
            {
                percentage = currentHour / 24f;

                if (!ignoreTimeCycle)
                {
                    if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
                    {
                        // A cycle value of 0, or no current adventure, means the clock does not
                        // advance on its own.
                        float cycleTime = AdventureManager.inst != null && AdventureManager.inst.currentAdventure != null ? AdventureManager.inst.currentAdventure.timeCyclesFloatCached : 0f;
                        if (cycleTime > 0)
                        {
                            // Sets the seconds per in-game hour. A cycle value of 0.5 gives (1 −
                            // 0.5 + 0.1) × 100 = 60 seconds per hour, a 24-minute day; 1.0 gives
                            // 10 seconds per hour.
                            float in24 = (1f - cycleTime + 0.1f) * 100f;
                            currentHour += Time.deltaTime / in24;
                            if (currentHour > 24)
                            {
                                currentHour = 0f;
                            }
                        }
                    }
                }
            }

            // Skips all lighting work on frames where the percentage has not changed.
            if (!Mathf.Approximately(percentage, oldPercentage))
            {
                SetHour(percentage);
                oldPercentage = percentage;
            }
        }
        else
        {
            currentDragonHour = Mathf.Clamp(currentDragonHour, 0f, 24f);
            // Dragon mode eases percentage toward the dragon hour and leaves currentHour
            // unchanged.
            percentage = Mathf.Lerp(percentage, currentDragonHour / 24f, Time.deltaTime * 3f);
            if (!Mathf.Approximately(percentage, oldPercentage))
            {
                SetDragon(percentage);
                oldPercentage = percentage;
            }
        }
    }

    /// <summary>
    /// Resets only the ambient colour from the gradient at the current percentage. It does not
    /// apply the menu easing, dungeon halving or lair colour that SetHour can add.
    /// </summary>
    public void RestoreFromOverheadMap()
    {
        RenderSettings.ambientLight = ambientHourColour.Evaluate(percentage);
    }
}

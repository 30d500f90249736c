/*
 * Plays game sound effects through one instance that persists across scenes and is reached via
 * inst. Most requests check GM.CanSFX() and pick a clip from an inspector-filled array by enum
 * value, index or random choice. They then end in PlayProximityClipAtPos, which takes a silent
 * AudioSource from the shared sfxChannels pool, growing the pool when all are busy, and plays it
 * with a value derived from the distance to the nearest player. A few paths bypass the pool: menu
 * sounds use menu_Sound, blocks use the special_Block source made in Awake, and dragon sounds use
 * AudioSource.PlayClipAtPoint. Volume comes from UserManager.master.s.volumeSound everywhere
 * except PlayClipSimple, which uses the caller's value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awoken instance.
    /// </summary>
    public static SoundManager inst;

    public AudioClip[] sfxClips;

    [InspectorNote("Death")]
    public bool noteDeath;
    public AudioClip[] sfxDeathClips;
    public AudioClip[] sfxDeathClipsFemale;
    public AudioClip[] sfxDeathClipsMale;
    public AudioClip sfxBlock;
    public AudioClip[] sfxSwooshSmall;
    /// <summary>
    /// Pool of AudioSources on this GameObject, filled lazily by GetFreeChannel; entries are reused
    /// once they stop playing and are never removed here.
    /// </summary>
    public List<AudioSource> sfxChannels = new List<AudioSource>();

    [InspectorNote("Menu")]
    public bool noteMenu;
    public AudioSource menu_Sound;
    public AudioClip[] menuSfxClips;

    [InspectorNote("Special")]
    public bool noteGeneral;
    public AudioClip special_Spawn;
    public AudioClip special_Levelup;
    public AudioSource special_Block;

    [InspectorNote("Dragon")]
    public bool noteDragon;
    public AudioClip[] dragonArena;

    [InspectorNote("Characters")]
    public bool noteCharacters;
    public AudioClip[] attackStartMale;
    public AudioClip[] attackCompleteMale;
    public AudioClip[] attackStartFemale;
    public AudioClip[] attackCompleteFemale;
    public AudioClip[] landThud;
    public AudioClip mLift;
    public AudioClip mPlace;
    public AudioClip fLift;
    public AudioClip fPlace;

    public AudioClip[] mPain;
    public AudioClip[] fPain;

    public AudioSource special_Footstep;
    public AudioClip[] sfxFootsteps;

    /// <summary>
    /// Index of the last small swoosh played, -1 until the first one, so GetRandomSmallSwoosh can
    /// avoid immediate repeats.
    /// </summary>
    int lastSwoosh = -1;

    [InspectorNote("Class Special Attacls")]
    public bool noteClassSpecials;
    public AudioClip[] summonSound;
    public AudioClip[] fighterSpecialAttackSounds;
    public AudioClip[] fighterSpecialAttackSoundsFemale;
    public AudioClip[] fireLordSpecialAttackSounds;
    public AudioClip[] iceWizardSpecialAttackSounds;
    public AudioClip[] rogueSpecialAttackSounds;
    public AudioClip[] rogueSpecialAttackSoundsFemale;

    [InspectorNote("Logic SFX Clips")]
    public bool noteLogicCLips;
    public List<LogicAudioSFX> availableLogicClips = new List<LogicAudioSFX>() { LogicAudioSFX.Horns, LogicAudioSFX.Rumble };
    public AudioClip[] logicClips;

    /// <summary>
    /// Earliest Time.time at which another footstep may play; one value is shared by every footstep
    /// call, whatever its position.
    /// </summary>
    float nextFootStep;
    /// <summary>
    /// Minimum gap in seconds between footsteps; at 0.15 a burst of calls inside that window yields
    /// a single sound.
    /// </summary>
    public float nextFootStepInc = 0.15f;

    void Awake()
    {
        // A newer manager replaces an existing one by destroying the old one's whole GameObject,
        // so the last to awake wins.
        if (inst != null)
        {
            Destroy(inst.gameObject);
        }

        inst = this;

        DontDestroyOnLoad(this);

        // Dedicated source for the block sound, kept outside the pool so Play_Blocked can retune
        // its pitch without touching other channels; the clip is copied from sfxBlock here, so
        // later changes to sfxBlock do not reach it.
        special_Block = gameObject.AddComponent<AudioSource>();
        special_Block.playOnAwake = false;
        special_Block.clip = sfxBlock;

        special_Footstep = gameObject.AddComponent<AudioSource>() as AudioSource;
        special_Block.playOnAwake = false;

    }

    public void SetWiiUOutput()
    {
    }

    /// <summary>
    /// Plays on the single menu_Sound source, so a new menu sound restarts that source and cuts off
    /// one still playing; MenuSFX values index menuSfxClips directly.
    /// </summary>
    public void PlayMenuSFX(MenuSFX clip)
    {
        if (GM.CanSFX())
        {
            menu_Sound.clip = menuSfxClips[(int)clip];
            menu_Sound.volume = UserManager.master.s.volumeSound;

            menu_Sound.Play();
        }  
    }

    /// <summary>
    /// Returns the first non-null pooled source that is not playing, otherwise adds a new
    /// AudioSource to this GameObject and appends it. Example: with three busy channels a fourth is
    /// created, and the pool keeps four from then on.
    /// </summary>
    AudioSource GetFreeChannel()
    {
        for (int i = 0; i < sfxChannels.Count; ++i)
        {
            if ((sfxChannels[i] != null) && (sfxChannels[i].isPlaying == false))
            {
                return sfxChannels[i];
            }
        }

        AudioSource c = this.gameObject.AddComponent<AudioSource>();

        if (c != null)
        {
            c.playOnAwake = false;
            sfxChannels.Add(c);
        }

        return c;
    }

    public void PlayFootSFX(StepSFX clip, Vector3 pos)
    {
        PlayFootSFX(clip, UserManager.master.s.volumeSound, false, pos);
    }

    public void PlayFootSFX(StepSFX clip, float vol, bool pitch, Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        // Global rate limit: with nextFootStepInc at 0.15, calls at t=1.00 and t=1.10 play only
        // the first, and the next can play from t=1.15.
        if (nextFootStep > Time.time)
        {
            return;
        }

        nextFootStep = Time.time + nextFootStepInc;

        // Footsteps play through the proximity path at a fixed 0.7 dampen and normal pitch.
        PlayProximityClipAtPos(sfxFootsteps[(int)clip], pos, 0.7f);
    }

    /// <summary>
    /// Plays a clip on a pooled channel at exactly vol, with no distance scaling and no user volume
    /// applied. Returns the channel so the caller can stop or adjust it, or null when effects are
    /// off.
    /// </summary>
    public AudioSource PlayClipSimple(AudioClip c, float vol)
    {
        if (!GM.CanSFX())
        {
            return null;
        }

        AudioSource s = GetFreeChannel();

        if (s != null)
        {
            s.clip = c;
            s.pitch = 1;
            s.volume = vol;
            s.Play();
        }

        return s;
    }

    public void PlaySFX(SFX clip, float vol, bool pitch)
    {
        // Unlike the positional variants, this returns early when there is no camera manager,
        // because the sound is placed at the first camera transform.
        if (!GM.CanSFX() || CameraManager.inst == null)
        {
            return;
        }

        // Random pitch between 0.75 and 1.25 when requested, otherwise 1.
        float p = pitch ? UnityEngine.Random.Range(0.75f, 1.25f) : 1;

        // The position is the first camera's, so loudness depends on how far that camera is from
        // the player characters.
        Vector3 pos = CameraManager.inst._transform[0].position;

        // SwooshSmall is not read from sfxClips; it is picked among the sfxSwooshSmall variants.
        if (clip == SFX.SwooshSmall)
        {
            PlayProximityClipAtPos(GetRandomSmallSwoosh(), pos, 1f, p);
        }
        else
        {
            PlayProximityClipAtPos(sfxClips[(int)clip], pos, 1f, p);
        }
    }

    public void PlaySFXat(SFX clip, Vector3 pos, float dampen = 1)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        if (clip == SFX.SwooshSmall)
        {
            PlayProximityClipAtPos(GetRandomSmallSwoosh(), pos, dampen);
        }
        else
        {
            PlayProximityClipAtPos(sfxClips[(int)clip], pos, dampen);
        }
    }

    /// <summary>
    /// The default dampen of 0 multiplies the volume down to zero, so callers must pass a dampen to
    /// be heard; pitch is passed through unchanged.
    /// </summary>
    public void PlayEnemySFXat(SFX clip, Vector3 pos, float dampen = 0, float pitch = 1)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        if (clip == SFX.SwooshSmall)
        {
            PlayProximityClipAtPos(GetRandomSmallSwoosh(), pos, dampen, pitch);
        }
        else
        {
            PlayProximityClipAtPos(sfxClips[(int)clip], pos, dampen, pitch);
        }

    }

    /// <summary>
    /// Uses AudioSource.PlayClipAtPoint, which creates its own temporary source at pos, so dragon
    /// sounds bypass the pool and the distance value used by PlayProximityClipAtPos.
    /// </summary>
    public void PlayDragonSFXat(DragonSFX clip, Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }
        
        AudioSource.PlayClipAtPoint(dragonArena[(int)clip], pos, UserManager.master.s.volumeSound);
    }

    /// <summary>
    /// Same as PlayDragonSFXat, but for a clip supplied by the caller.
    /// </summary>
    public void PlayDragonClipAt(AudioClip clip, Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        AudioSource.PlayClipAtPoint(clip, pos, UserManager.master.s.volumeSound);
    }
    
    public void PlayLandThudAt(int force, Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        // force selects a landThud entry directly; values outside 0..Length-1 play nothing.
        if (force >= 0 && force < landThud.Length)
        {
            PlayProximityClipAtPos(landThud[force], pos);
        }
    }

    /// <summary>
    /// Picks a random index among sfxSwooshSmall and rerolls up to three times while it equals
    /// lastSwoosh; with two clips, a repeat survives all four draws with chance 1/16. With one
    /// clip, index 0 is used without rolling. At least one clip is required.
    /// </summary>
    AudioClip GetRandomSmallSwoosh()
    {
        int swoosh = 0;

        int burnOut = 3;

        if (sfxSwooshSmall.Length > 1)
        {
            swoosh = UnityEngine.Random.Range(0, sfxSwooshSmall.Length);

            while (swoosh == lastSwoosh && burnOut > 0)
            {
                swoosh = UnityEngine.Random.Range(0, sfxSwooshSmall.Length);
                burnOut--;
            }
        }

        lastSwoosh = swoosh;

        return sfxSwooshSmall[swoosh];
    }

    public void PlayAttackStartAtPos(int clip, Gender g, Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        // Pitch varies between 0.85 and 1.10. clip indexes the gender's array, and any gender
        // other than MALE uses the female set.
        float p = UnityEngine.Random.Range(0.85f, 1.10f);

        if (g == Gender.MALE)
        {
            PlayProximityClipAtPos(attackStartMale[clip], pos, 1f, p);
        }
        else
        {
            PlayProximityClipAtPos(attackStartFemale[clip], pos, 1f, p);
        }
	}

    public void PlayAttackCompleteAtPos(int clip, Gender g, Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        float p = UnityEngine.Random.Range(0.85f, 1.10f);

        if (g == Gender.MALE)
        {
            PlayProximityClipAtPos(attackCompleteMale[clip], pos, 1f, p);
        }
        else
        {
            PlayProximityClipAtPos(attackCompleteFemale[clip], pos, 1f, p);
        }
    }

    public void PlayDeathSFXAtPos(DeathSFX clip, Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        // A DeathSFX value of 0 means no sound, so sfxDeathClips[0] is never played from here.
        if (clip == 0)
        {
            return;
        }

        PlayProximityClipAtPos(sfxDeathClips[(int)clip], pos);
    }

    public void PlayFemaleDeathSFXAtPos(Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        // Int Random.Range excludes its upper bound, so d is a valid index when the array is
        // non-empty; the 0.9 dampen plays it slightly quieter.
        int d = UnityEngine.Random.Range(0, sfxDeathClipsFemale.Length);

        PlayProximityClipAtPos(sfxDeathClipsFemale[d], pos, 0.9f);
    }

    public void PlayMaleDeathSFXAtPos(Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        int d = UnityEngine.Random.Range(0, sfxDeathClipsMale.Length);

        PlayProximityClipAtPos(sfxDeathClipsMale[d], pos, 0.9f);
    }

    /// <summary>
    /// Core playback path: it needs the first player's controller and a non-null clip, takes a
    /// pooled channel, and measures the distance from pos to the nearest player.
    /// </summary>
    public void PlayProximityClipAtPos(AudioClip c, Vector3 pos, float dampen = 1f, float pitch = 1f)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        if (GM.theCharacter.controller == null)
        {
            return;
        }

        if (c == null)
        {
            return;
        }

        AudioSource s = GetFreeChannel();

        if (s != null)
        {
            // CameraManager.inst must exist when this runs, because its splitscreen flag is read
            // next.
            float d = Vector3.Distance(pos, GM.theCharacter.controller._transform.position);

            // if we're in splitscreen and player 2 should need to hear things
            if (CameraManager.inst.isSplitscreen)
            {
                // In splitscreen the nearer of the two players counts, so either player hears
                // sounds close to them; GM.theCharacters[1] must then have a controller.
                d = Mathf.Min(d, Vector3.Distance(pos, GM.theCharacters[1].controller._transform.position));
            }

            s.clip = c;
            s.pitch = pitch;
            // Distance is scaled by 0.1 and clamped to 0.1..1: 5 units gives 0.5, 0.3 units gives
            // 0.1 and 25 units gives 1. Volume is the user setting times dampen.
            s.PlayProximity(Mathf.Clamp(d * 0.1f, 0.1f, 1f), UserManager.master.s.volumeSound * dampen);
        }
    }

    /// <summary>
    /// Same steps as PlayProximityClipAtPos, but it returns the channel, or null on any early exit.
    /// The source stays in the pool, so once it stops, GetFreeChannel may hand it to another sound.
    /// </summary>
    public AudioSource PlayProximityClipAtPosCached(AudioClip c, Vector3 pos, float dampen = 1f, float pitch = 1f)
    {
        if (!GM.CanSFX())
        {
            return null;
        }

        if (GM.theCharacter.controller == null)
        {
            return null;
        }

        if (c == null)
        {
            return null;
        }

        AudioSource s = GetFreeChannel();

        if (s != null)
        {
            float d = Vector3.Distance(pos, GM.theCharacter.controller._transform.position);

            // if we're in splitscreen and player 2 should need to hear things
            if (CameraManager.inst.isSplitscreen)
            {
                d = Mathf.Min(d, Vector3.Distance(pos, GM.theCharacters[1].controller._transform.position));
            }

            s.clip = c;
            s.pitch = pitch;
            s.PlayProximity(Mathf.Clamp(d * 0.1f, 0.1f, 1f), UserManager.master.s.volumeSound * dampen);
        }

        return s;
    }

    /// <summary>
    /// Variant whose distance value falls linearly over range instead of using the 0.1 scale: with
    /// range 20, a sound 5 units away gives 1 - 5/20 = 0.75, and one 0 units away gives 1. volume
    /// multiplies the user setting in place of dampen.
    /// </summary>
    public void PlayLogicClipAtPos(AudioClip c, Vector3 pos, float range, float volume)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        if (GM.theCharacter.controller == null)
        {
            return;
        }

        if (c == null)
        {
            return;
        }

        AudioSource s = GetFreeChannel();

        if (s != null)
        {
            float d = Vector3.Distance(pos, GM.theCharacter.controller._transform.position);

            // if we're in splitscreen and player 2 should need to hear things
            if (CameraManager.inst.isSplitscreen)
            {
                d = Mathf.Min(d, Vector3.Distance(pos, GM.theCharacters[1].controller._transform.position));
            }

            s.clip = c;
            s.pitch = 1f;
            float p = 1f - d / range;
            s.PlayProximity(p, UserManager.master.s.volumeSound * volume);
        }
    }

    /// <summary>
    /// Chooses the clip array by class and, for Fighter and Rogue, by gender, where any non-MALE
    /// gender uses the female array. FireLord and IceWizard use one array for both genders, and
    /// other classes play nothing. index must fit the chosen array and null entries are skipped;
    /// the CanSFX check happens inside PlayProximityClipAtPos.
    /// </summary>
    public void PlaySpecialAttack(Vector3 pos, Classes charClass, Gender charGender, int index)
    {
        if (charClass == Classes.Fighter)
        {
            if (charGender == Gender.MALE)
            {
                if (fighterSpecialAttackSounds[index] != null)
                {
                    PlayProximityClipAtPos(fighterSpecialAttackSounds[index], pos);
                }
            }
            else
            {
                if (fighterSpecialAttackSoundsFemale[index] != null)
                {
                    PlayProximityClipAtPos(fighterSpecialAttackSoundsFemale[index], pos);
                }
            }
        }
        else if (charClass == Classes.FireLord)
        {

            if (fireLordSpecialAttackSounds[index] != null)
            {
                PlayProximityClipAtPos(fireLordSpecialAttackSounds[index], pos);
            }
        }
        else if (charClass == Classes.IceWizard)
        {
            if (iceWizardSpecialAttackSounds[index] != null)
            {
                PlayProximityClipAtPos(iceWizardSpecialAttackSounds[index], pos);
            }
        }
        else if (charClass == Classes.Rogue)
        {
            if (charGender == Gender.MALE)
            {
                if (rogueSpecialAttackSounds[index] != null)
                {
                    PlayProximityClipAtPos(rogueSpecialAttackSounds[index], pos);
                }
            }
            else
            {
                if (rogueSpecialAttackSoundsFemale[index] != null)
                {
                    PlayProximityClipAtPos(rogueSpecialAttackSoundsFemale[index], pos);
                }
            }
        }
    }

    /// <summary>
    /// Same selection as PlaySpecialAttack, but it returns the playing channel, or null for other
    /// classes, null entries or refused playback.
    /// </summary>
    public AudioSource PlaySpecialAttackCached(Vector3 pos, Classes charClass, Gender charGender, int index)
    {
        if (charClass == Classes.Fighter)
        {
            if (charGender == Gender.MALE)
            {
                if (fighterSpecialAttackSounds[index] != null)
                {
                    return PlayProximityClipAtPosCached(fighterSpecialAttackSounds[index], pos);
                }
            }
            else
            {
                if (fighterSpecialAttackSoundsFemale[index] != null)
                {
                    return PlayProximityClipAtPosCached(fighterSpecialAttackSoundsFemale[index], pos);
                }
            }
        }
        else if (charClass == Classes.FireLord)
        {

            if (fireLordSpecialAttackSounds[index] != null)
            {
                return PlayProximityClipAtPosCached(fireLordSpecialAttackSounds[index], pos);
            }
        }
        else if (charClass == Classes.IceWizard)
        {
            if (iceWizardSpecialAttackSounds[index] != null)
            {
                return PlayProximityClipAtPosCached(iceWizardSpecialAttackSounds[index], pos);
            }
        }
        else if (charClass == Classes.Rogue)
        {
            if (charGender == Gender.MALE)
            {
                if (rogueSpecialAttackSounds[index] != null)
                {
                    return PlayProximityClipAtPosCached(rogueSpecialAttackSounds[index], pos);
                }
            }
            else
            {
                if (rogueSpecialAttackSoundsFemale[index] != null)
                {
                    return PlayProximityClipAtPosCached(rogueSpecialAttackSoundsFemale[index], pos);
                }
            }
        }

        return null;
    }

    public void PlaySummon(Vector3 pos, Classes charClass)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        // summonSound is indexed by the Classes value, so its entries must follow that enum's
        // order.
        if (summonSound[(int)charClass] != null)
        {
            PlayProximityClipAtPos(summonSound[(int)charClass], pos);
        }
    }

	
	public void Play_Levelup(Vector3 pos)
	{
        if (!GM.CanSFX())
        {
            return;
        }

        PlayProximityClipAtPos(special_Levelup, pos);
        return;
	}

    public void Play_Spawn(Vector3 pos)
    {
        if (!GM.CanSFX())
        {
            return;
        }

        PlayProximityClipAtPos(special_Spawn, pos);
    }

	/// <summary>
	/// Plays on the dedicated special_Block source without positioning; the pitch lands between 0.7
	/// and 1.1, skewed low.
	/// </summary>
	public void Play_Blocked()
	{
        if (!GM.CanSFX())
        {
            return;
        }

        special_Block.volume = UserManager.master.s.volumeSound;
        special_Block.pitch = 1 + UnityEngine.Random.Range(-0.3f, 0.1f);
        special_Block.Play();
	}
	
	public void Play_Pain(Gender g, float power, Vector3 pos)
	{

        if (!GM.CanSFX())
        {
            return;
        }

        // Pitch varies between 0.7 and 1.3, and a random clip from the gender's pain array is
        // chosen; genders other than MALE and FEMALE play nothing.
        float p = (1 + UnityEngine.Random.Range(-0.3f, 0.3f));

        if (g == Gender.MALE)
        {

            int i = UnityEngine.Random.Range(0, mPain.Length);

            PlayProximityClipAtPos(mPain[i], pos, 1, p);

            return;
        }

        if (g == Gender.FEMALE)
        {
            int i = UnityEngine.Random.Range(0, fPain.Length);

            PlayProximityClipAtPos(fPain[i], pos, 1, p);

            return;
        }
	}
}

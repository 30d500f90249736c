using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class CharController : MonoBehaviour
{
    public enum DamageType { Enemy, Water, Lava, Fall, Trap, Self, Dragon }
    public enum AttackType { Light, Heavy, None }

    public enum AttackSFXType { SwordLungeStart, SwordLungeSlash }

    /// <summary>
    /// Cleans up every outside reference to this character when its object is destroyed, so that
    /// other systems stop pointing at it. The steps inside the rpgCharacter check run only when a
    /// character was set up. The detached visual objects and the health display are handled even
    /// without one.
    /// </summary>
    private void OnDestroy()
    {
        if (rpgCharacter != null)
        {
            // Player arrows are only shut down for characters owned by another client during
            // GameState.Game. The arrow is found by this character's position in GM.theCharacters,
            // which assumes UIPlayerArrow.inst is ordered the same way.
            if (GM.inst.state == GameState.Game && !_pview.isMine)
            {
                int index = GM.theCharacters.IndexOf(rpgCharacter);
                if (index > -1)
                {
                    // Both guards are needed: a character missing from the list gives -1, and an
                    // index past the arrow array's length would throw.
                    if (UIPlayerArrow.inst.Length > index)
                    {
                        if (UIPlayerArrow.inst[index] != null) UIPlayerArrow.inst[index].Shutdown();
                    }
                }
            }
            

            // Each nearby hostile that has this character as its current target is told it died
            // before the character is deregistered, so no enemy keeps targeting a destroyed
            // object.
            for (int i = 0; i < nearbyHostiles.Count; i++)
            {
                if (nearbyHostiles[i] != null)
                {
                    if (nearbyHostiles[i].targetController == this)
                    {
                        nearbyHostiles[i].NotifyTargetDied(this);
                    }
                    nearbyHostiles[i].DeregisterCharacter(this);
                }
            }

            // A cameraID above -1 marks a character that has its own view. Its checkpoint display
            // and damage border are turned off so they do not stay on that view after the
            // character is gone.
            if (rpgCharacter.cameraID > -1)
            {
                UICheckpoint.inst.Show(false, rpgCharacter.cameraID, 0.0f);
                if (UICharacterDamageBorder.damageBorders[rpgCharacter.cameraID] != null) UICharacterDamageBorder.damageBorders[rpgCharacter.cameraID].TurnOff();
            }
            if (LevelManager.inst != null && LevelManager.inst._characters.Contains(this))
            {
                LevelManager.inst._characters.Remove(this);
            }
            // Environment effects are not reset while in the menu state, even for a character that
            // has a camera.
            if (rpgCharacter != null && GM.inst.state != GameState.Menu)
            {
                if (rpgCharacter.cameraID > -1) CameraManager.inst.SetEvnEffects(false, rpgCharacter.cameraID);
            }

            // A character whose controllerID matches IC.inst.masterID keeps its entry in
            // GM.theCharacters. Any other character frees its controller slot, when it has one,
            // and is removed from the list so the slot can be reused.
            if (IC.inst != null && rpgCharacter != null && rpgCharacter.controllerID != IC.inst.masterID)
            {
                if (rpgCharacter.controllerID > -1)
                {
                    IC.inst.availableIDs[rpgCharacter.controllerID] = true;
                }
                GM.theCharacters.Remove(rpgCharacter);
            }
        }
        if (_splash != null)
        {
            _splash.Kill();
        }
        // visualRoot and the animator object may have been detached from this hierarchy. A
        // detached one would not be destroyed along with this object, so it is destroyed
        // explicitly. A child is left alone and is removed with its parent.
        if(visualRoot != null && visualRoot.parent == null)
        {
            Destroy(visualRoot.gameObject);
        }
        if(_animator != null && _animator.transform.parent == null)
        {
            Destroy(_animator.gameObject);
        }
        if(healthDisplay != null)
        {
            healthDisplay.RemoveDisplay();
        }

    }



    #region Property Replication
    /// <summary>
    /// The argument array carries the player at index 0 and that player's changed-properties table
    /// at index 1.
    /// </summary>
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer updatedPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
        ExitGames.Client.Photon.Hashtable changedProps = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;

        //Apply changes if this isn't local player
        if (!updatedPlayer.isLocal && _pview.owner == updatedPlayer)
        {
            //Items are equipped
            if (changedProps.ContainsKey("LOOT"))
            {
                // The full LOOT value is read from the owner's current custom properties, not from
                // the change table, so the clone always rebuilds from the complete equipment
                // string.
                Network_UpdateEquippedItems(_pview.owner.customProperties["LOOT"].ToString());
            }

            // A change to any one of the skin, head or hair keys sends the whole change table to
            // the clone's customisation update.
            if (changedProps.ContainsKey("_skin") || changedProps.ContainsKey("_head") || changedProps.ContainsKey("_hair"))
            {
                UpdateCustomisation_Clone(changedProps);
            }
        }

        //All players will receive online status updates
        if (changedProps.ContainsKey("S"))
        {
            // The status is stored per player. Existing entries are overwritten and new players
            // are added, so a player appears only once. onlineStatusChanged is then raised for
            // whatever reads the table.
            int newStatus = (int)updatedPlayer.customProperties["S"];
            if (NM.inst.characterStateLocations.ContainsKey(updatedPlayer))
            {
                NM.inst.characterStateLocations[updatedPlayer] = newStatus;
            }
            else
            {
                NM.inst.characterStateLocations.Add(updatedPlayer, newStatus);
            }
            NM.inst.onlineStatusChanged = true;
        }
    }
    #endregion

    /// <summary>
    /// Sets up a networked copy of a character from the values its owner sends: names, level,
    /// lives, class, starting health and four ability IDs that are cast to AbilityType.
    /// </summary>
    [RPC]
    public void Network_SetCharName(string prefabName, string charName, string playerName, int classID, int lvl, int lives, float sh, int ab1, int ab2, int ab3, int ab4)
    {
        gameObject.name = prefabName;
        rpgCharacter.name = charName;
        rpgCharacter.ownerName = playerName;
        rpgCharacter.level = lvl;
        rpgCharacter.lives = lives;
        rpgCharacter.SetClass((Classes)classID, false);
        // The loadout is rebuilt as a fresh list of four None entries before the IDs are written
        // in, so a loadout from an earlier call is never kept. This also means characterAbilities
        // must have at least four slots.
        rpgCharacter.currentLoadout = new List<AbilityType>(4) { AbilityType.None, AbilityType.None, AbilityType.None, AbilityType.None };
        rpgCharacter.currentLoadout[0] = (AbilityType)ab1;
        rpgCharacter.currentLoadout[1] = (AbilityType)ab2;
        rpgCharacter.currentLoadout[2] = (AbilityType)ab3;
        rpgCharacter.currentLoadout[3] = (AbilityType)ab4;

        
        // Each slot whose class and ability pair has a prefab gets an instance parented under this
        // character. Slots with no prefab keep whatever characterAbilities already held.
        for (int i = 0; i < rpgCharacter.currentLoadout.Count; i++)
        {
            var ultAbility = ItemProgressManager.inst.GetAbilityPrefab(rpgCharacter.charClass, rpgCharacter.currentLoadout[i]);
            if (ultAbility != null)
            {
                CharacterAbility realAbility = Instantiate(ultAbility, _transform.position, _transform.rotation) as CharacterAbility;
                if (realAbility != null)
                {
                    realAbility._transform.parent = _transform;
                    characterAbilities[i] = realAbility;
                }
            }
        }

        // The class name is cached in upper case. For example, a class named Mage is stored as
        // "MAGE".
        cachedClass = rpgCharacter.charClass.ToString().ToUpper();
        startHealth = sh;
        uTools.Log(string.Format("Char Clone is now called {0} ", charName), Color.green);
        // An empty character name leaves the existing health label unchanged.
        if(healthDisplay != null && !string.IsNullOrEmpty(charName))
        {
            healthDisplay.UpdateLabel(charName);
        }

        // The enemy manager is told about the new character only after class, loadout and health
        // have been set, so it sees a fully configured character.
        if(EnemyManager.inst != null)
        {
            EnemyManager.inst.OnCharacterJoined(this);
        }
    }

    [RPC]
    void Network_DodgeRoll()
    {

    }

    [RPC]
    private void Network_PlayMagic()
    {

    }

    [RPC]
    private void Network_PlayClimb()
    {

    }

    /// <summary>
    /// The health value comes from the sender and replaces the local value directly, rather than
    /// being computed from damage here, before the flash plays.
    /// </summary>
    [RPC]
    public void Network_FlashUnit(bool state, float newhealth)
    {
        Health = newhealth;
        StartCoroutine(FlashUnitNow());
    }

    [RPC]
    public void Network_CrossfadeAnimation(int state, float transitionDuration, int layer, float normalizedTime)
    {
        // The owner already ran this crossfade locally, so only remote copies apply it.
        if (_pview.isMine) return;
        _animator.CrossFade(state, transitionDuration, layer, normalizedTime);
    }

    /// <summary>
    /// The equipment string is split on '|' and the pieces go to the weapon-visual update in order.
    /// In the menu state the weapons are updated and then hidden.
    /// </summary>
    public void Network_UpdateEquippedItems(string visuals)
    {
        uTools.Log("Received new equipped items", Color.cyan);
        string[] visualOptions = visuals.Split('|');
        UpdateWeaponVisuals(visualOptions);
        if (GM.inst.state == GameState.Menu) ToggleWeaponVisuals(false);
    }

    [RPC]
    public void Network_OpenChest(int id)
    {
        uTools.Log("Received open chest " + id, Color.cyan);
        // An ID that is not in Chest.staticList is ignored, so an unknown or already removed chest
        // does nothing.
        if (Chest.staticList.ContainsKey(id))
        {
            Chest.staticList[id].OnPickup();
        }

    }


    [RPC]
    public void Network_PlayAnimation(int state)
    {
        // The owner already played this state locally; remote copies replay it with a
        // gender-matched sound for rolls and the one jump sound for high jumps.
        if (_pview.isMine) { return; }
        if (state == anim_Roll)
        {
            SoundManager.inst.PlaySFXat((rpgCharacter.charGender == Gender.MALE ? SFX.RollMale : SFX.RollFemale), _transform.position, 0.3f);
        }
        else if (state == anim_HighJump)
        {
            SoundManager.inst.PlaySFXat(SFX.Jump, _transform.position, 0.3f);
        }
        _animator.Play(state);
    }
    #region RING PERKS
    /// <summary>
    /// Applies on-kill rewards and credits the kill to a weapon. Health rewards show a green popup
    /// with the amount truncated to a whole number.
    /// </summary>
    public void NotifyKill(EnemyController enemyController)
    {
        if (HasActiveRing(RingPerk.Bloodlust))
        {
            // Bloodlust heals by a fraction of starting health. For example, with startHealth 200
            // and a modifier of 0.05, Health rises by 10 and the popup shows "+10".
            float increase = ((float)startHealth * TURTLE_DAMAGE_MODIFIER);
            Health += increase;
            EnemyManager.inst.NumberPopup(string.Format("+{0}",(int)increase), Color.green, uiTarget.position, 1.0f, 1f);
        }

        if(rpgCharacter.HasActiveModifier(ModifierType.ActiveHealthOnKill))
        {
            float increase = rpgCharacter.activeModifiers[ModifierType.ActiveHealthOnKill].mFlt;
            Health += increase;
            EnemyManager.inst.NumberPopup(string.Format("+{0}", (int)increase), Color.green, uiTarget.position, 1.0f, 1f);
        }
        if (rpgCharacter.HasActiveModifier(ModifierType.ActiveStaminaOnKill))
        {
            float increase = rpgCharacter.activeModifiers[ModifierType.ActiveStaminaOnKill].mFlt;
            // Stamina from kills is clamped, so it never goes past maxStaminaAmount.
            currentStaminaAmount = Mathf.Clamp(currentStaminaAmount + increase, 0, maxStaminaAmount);
        }

        // Because && binds before ||, the right weapon gets the kill when the last tome attack was
        // more than one second ago, or when the left weapon is something other than a tome. A kill
        // half a second after a tome attack, with a tome in the left hand, goes to the tome
        // instead.
        if(TimeSinceLastTomeAttack > 1f || currentLeftWeapon != null && currentLeftWeapon.itemType != ItemType.Tome)
        {
            if (currentRightWeapon != null) currentRightWeapon.AddKills(1);
            // The kill stat is logged with the right weapon's type only when one is equipped.
            if (currentRightWeapon != null) rpgCharacter.LogStat_EnemyKill(enemyController.analyticKey, currentRightWeapon.itemType);
            

        }
        else if (currentLeftWeapon != null)
        {
            currentLeftWeapon.AddKills(1);
            rpgCharacter.LogStat_EnemyKill(enemyController.analyticKey, ItemType.Tome);
           
        }

        // The test kill counter only counts in the level manager's Test edit mode.
        if (LevelManager.inst != null && LevelManager.inst.currentEditMode == EditModes.Test)
        {
            LevelManager.inst.testEnemiesKilled++;
        }
    }
    #endregion

    /// <summary>
    /// Starting the fire systems hides the held weapons and stopping them shows the weapons again.
    /// Weapon visibility is left unchanged while the character is dead.
    /// </summary>
    internal void ToggleMageFlamers(bool state)
    {
        for (int i = 0; i < fireSystems.Length; i++)
        {
            if (state) fireSystems[i].Play();
            else fireSystems[i].Stop();
        }
        if (!isDead)
        {
            ToggleVisibleWeapons(!state);
        }
    }

    public void ToggleVisibleWeapons(bool state)
    {
        if (visibleRightWeapon != null) visibleRightWeapon.gameObject.SetActive(state);
        // The left weapon is not toggled while a two-handed weapon is equipped. The right weapon's
        // opposite object follows the right weapon's state.
        if (visibleLeftWeapon != null && !rpgCharacter.twoHandEquipped) visibleLeftWeapon.gameObject.SetActive(state);
        if (visibleRightWeapon != null && visibleRightWeapon.oppositeObject != null) visibleRightWeapon.oppositeObject.SetActive(state);
    }

    #region RINGS
    /// <summary>
    /// Vampiric and Skill exclude each other here: Skill is only checked when Vampiric is not
    /// active.
    /// </summary>
    private void ProcessRings()
    {
        //Health Rings
        if (HasActiveRing(RingPerk.Vampiric))
        {
            // The Vampiric drain takes 1% of starting health per second, scaled by frame time. For
            // example, with startHealth 500 it removes about 5 health per second. lastDamage is
            // saved and restored so the drain does not overwrite the record of the last real hit.
            float prev = lastDamage;
            Health -= ((float)startHealth * 0.01f) * Time.deltaTime;
            lastDamage = prev;
        }
        else if (HasActiveRing(RingPerk.Skill))
        {
            //Drain if not been hit by magic attacks
            if (Time.time > nextSkillRingTick && Time.time - lastReceivedMagic > 3f)
            {
                // Skill ring drain: while no magic has been received for more than 3 seconds,
                // magicCharge drops by 1 every half second and stops at 0. Going from 100 to 0
                // takes about 50 seconds.
                nextSkillRingTick = Time.time + 0.5f;
                magicCharge = Mathf.Clamp(magicCharge-1, 0, 100);
            }
        }
    }

    public float TimeSinceLastTomeAttack { get { return Time.time - lastTomeAttack; } }

    /// <summary>
    /// Returns false outside the Game and Test states, and also whenever a DragonController
    /// instance exists. Otherwise the equipped ring must be present, active and carry the requested
    /// perk.
    /// </summary>
    public bool HasActiveRing(RingPerk perk)
    {
        if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
        {

        }
        else
        {
            return false;
        }
        if (DragonController.inst != null) return false;
        return currentDragonRing != null && currentDragonRing.itemActive && currentDragonRing.perk == perk;
    }

    public bool HasXPBoost
    {
        get
        {
            // True only when a booster is equipped, active and has the XP perk.
            return (currentBooster != null && currentBooster.itemActive && currentBooster.perk == BoosterPerk.XPBooster); }
    }
    #endregion
}

[System.Serializable]
public class CombatAnimationSet
{
    
    public RuntimeAnimatorController controller;
    public string[] attackStage1;
    public string[] attackStage2;
    public string[] attackStage3;
    public string[] rangedAttacks;
    public string[] heavyAttacks;
    /// <summary>
    /// Index of the previous ranged attack, used so the same ranged animation is not picked twice
    /// in a row.
    /// </summary>
    int lastAttack;
    public ItemType overrideType = ItemType.Weapon;
    private int selectedAttackChain;

    /// <summary>
    /// Returns the animator hash of the selected chain's animation for stage 1, 2 or 3. Any other
    /// stage number falls back to stage 1.
    /// </summary>
    public int GetAttack(int stage)
    {
        switch (stage)
        {
            case 1: return Animator.StringToHash(attackStage1[selectedAttackChain]);
            case 2: return Animator.StringToHash(attackStage2[selectedAttackChain]);
            case 3: return Animator.StringToHash(attackStage3[selectedAttackChain]);
        }
        return Animator.StringToHash(attackStage1[selectedAttackChain]);
    }
    public int GetRangedAttack()
    {
        // With two or more ranged attacks, the roll repeats until it differs from the last pick.
        // With exactly one, index 0 is always returned and lastAttack is not updated.
        if (rangedAttacks.Length > 1)
        {
            int r = Random.Range(0, rangedAttacks.Length);
            while (r == lastAttack)
            {
                r = UnityEngine.Random.Range(0, rangedAttacks.Length);
            }
            lastAttack = r;
            return Animator.StringToHash(rangedAttacks[r]);
        }
        else
        {
            return Animator.StringToHash(rangedAttacks[Random.Range(0, rangedAttacks.Length)]);
        }
    }

    public int GetHeavyAttack()
    {
        return Animator.StringToHash(heavyAttacks[Random.Range(0, heavyAttacks.Length)]);
    }


}

[System.Serializable]
public class ElementalParticleSet
{
    public MagicAbility magicType = MagicAbility.Fire;
    public GameObject startParticle;
    public GameObject[] tierParticles;
    public float[] attackRange;

    /// <summary>
    /// The tier is 1-based and clamped into range. With three tiers, tier 0 uses index 0 and tier 5
    /// uses index 2. attackRange needs at least as many entries as tierParticles, because the same
    /// index reads both arrays.
    /// </summary>
    public GameObject GetParticles(int tier, out float range)
    {
        int index = Mathf.Clamp(tier - 1, 0, tierParticles.Length - 1);
        range = attackRange[index];
        return tierParticles[index];
    }
}

[System.Serializable]
public class Effect
{
    public float timeLeft, duration;
    public EffectType effectType;
    /// <summary>Damage per sec for dot effects</summary>
    public float damageSec, totalDamage;
    /// <summary>Who caused this effect to be applied</summary>
    public CharController sourceCharacter;
 
    private Color[] enrageStartColors;
    private bool setColors;
    public bool started;

    /// <summary>
    /// damageSec spreads totalDamage evenly over the duration. For example, 30 damage over 3
    /// seconds gives 10 per second.
    /// </summary>
    public Effect(float dur, EffectType type, float totalDmg = 0f)
    {
        timeLeft = dur;
        totalDamage = totalDmg;
        duration = dur;
        effectType = type;
        damageSec = totalDamage / duration;
        started = false;
    }

    public Effect(float dur, EffectType type, float totalDmg, CharController source)
    {
        timeLeft = dur;
        totalDamage =totalDmg;
        duration = dur;
        effectType = type;
        damageSec = totalDamage / duration;
        started = false;
        this.sourceCharacter = source;
    }

    /// <summary>
    /// Must be called after totalDamage or duration changes, because damageSec is only computed in
    /// the constructors and here.
    /// </summary>
    public void RecalculateValues()
    {
        damageSec = totalDamage / duration;
    }

    /// <summary>
    /// Returns 1 when timeLeft equals duration and 0 when it reaches zero. For example, 1.5 left of
    /// 3 gives 0.5.
    /// </summary>
    public float NormalisedTimeRemaining()
    {
        return timeLeft / duration;
    }

    #region Effect Handling
    /// <summary>
    /// Perform whatever operations need to start this effect on the target.
    /// </summary>
    public void OnEffectStart(CharController target)
    {
        started = true;
        switch (effectType)
        {
            case EffectType.Ice:
            case EffectType.Lightning:
                // Ice and Lightning always block input, but the animator is only frozen when the
                // character is not high-climbing and has no special attack active. OnEffectEnd
                // re-enables the animator either way.
                if (!target.highClimbing && !target.specialAttackActive)
                    target._animator.enabled = false;
                target.blockInput = true;
                break;
            case EffectType.FireLance:
                target.fireSwordActive = true;
                target.UpdateWeaponVisuals(false);
                break;
        }

        // Only this listed set of effect types plays a pain sound on start. Other types, such as
        // FireLance, start silently.
        if (effectType == EffectType.Bogged ||
            effectType == EffectType.Fire ||
            effectType == EffectType.Ice ||
            effectType == EffectType.Lightning ||
            effectType == EffectType.Poison ||
            effectType == EffectType.Silenced ||
            effectType == EffectType.Webbed)
        {
            SoundManager.inst.Play_Pain(target.rpgCharacter.charGender, 1f, target._transform.position);
        }
    }

    public void OnEffectStart(EnemyController target)
    {
        started = true;
        switch (effectType)
        {
            case EffectType.Ice:
                if (target._animator != null) target._animator.enabled = false;
                target.frozen = true;
                break;
            case EffectType.Lightning:
                target._animator.enabled = false;
                target.electrocuted = true;
                break;
            case EffectType.Fire:
                target.onFire = true;
                break;
            case EffectType.Enraged:
                if (target._animator != null) target._animator.speed = 1.5f;
                // The original renderer colors are captured only once per Effect. This keeps a
                // repeated start from saving the red tint as the original. Enraged and Flee share
                // the same saved array, which OnEffectEnd restores from.
                if (!setColors)
                {
                    enrageStartColors = new Color[target._renderers.Length];
                    for(int c = 0; c < target._renderers.Length; c++)
                    {
                        enrageStartColors[c] = target._renderers[c].material.color;
                    }
                    setColors = true;
                }
                for (int c = 0; c < target._renderers.Length; c++)
                {
                        target._renderers[c].material.color = Color.red;
                }
                // The skin tint goes through the "_SkinColor" shader property, which the
                // renderer's plain color does not cover.
                if (target.skinRenderer != null) target.skinRenderer.material.SetColor("_SkinColor", Color.red);
                break;
            case EffectType.Flee:
                target.SwitchAIState(EnemyStates.Fleeing);
                if (!setColors)
                {
                    enrageStartColors = new Color[target._renderers.Length];
                    for (int c = 0; c < target._renderers.Length; c++)
                    {
                        enrageStartColors[c] = target._renderers[c].material.color;
                    }
                    setColors = true;
                }
                for (int c = 0; c < target._renderers.Length; c++)
                {
                    target._renderers[c].material.color = Color.blue;
                }
                if (target.skinRenderer != null) target.skinRenderer.material.SetColor("_SkinColor", ItemProgressManager.inst.fleeSkinColor);
                break;
            case EffectType.MegaStun:
                    target.stunned = true;
                break;
        }
    }

    /// <summary>
    /// Perform whatever operations need to be performed on every frame this effect is active on the target. DO NOT perform on end behaviours in here.
    /// </summary>
    public void OnEffectTick(CharController target, float multiplier)
    {
        // Only Fire, Lightning and Poison deal damage here, and they skip armour. Each tick deals
        // damageSec times the caller's multiplier.
        switch (effectType)
        {
            case EffectType.Fire:
            case EffectType.Lightning:
            case EffectType.Poison:
                target.DamageCharacterBypassArmour(damageSec * multiplier, 0);
                break;
        }
    }

    public void OnEffectTick(EnemyController target, float multiplier)
    {
        // Only the client that owns the enemy applies tick damage, so the damage is not applied
        // again by every other client.
        if (!target._pview.isMine) return;
        switch (effectType)
        {
            case EffectType.Fire:
            case EffectType.Ice:
            case EffectType.Poison:
                if (damageSec > 0) target.DamageUnit(damageSec * multiplier, this.sourceCharacter, false);
                break;
            case EffectType.Venom:
                // Venom grows stronger as the enemy loses health. The factor is 1 at full health,
                // 2 at half and 3 near zero. For example, 10 per second at half health becomes 20
                // per second before the multiplier.
                if (damageSec > 0) target.DamageUnit((damageSec * multiplier) * (((1f - target.NormalisedHealth) * 2) + 1), this.sourceCharacter, false);
                break;
        }
    }

    /// <summary>
    /// Perform whatever operations need to stop this effect on the target.
    /// </summary>
    public void OnEffectEnd(CharController target)
    {
        switch (effectType)
        {
            case EffectType.Ice:
            case EffectType.Lightning:
                target._animator.enabled = true;
                target.blockInput = false;
                break;
            case EffectType.FireLance:
                target.fireSwordActive = false;
                target.UpdateWeaponVisuals(true);
                break;

        }
    }

    public void OnEffectEnd(EnemyController target)
    {
        if (target == null) return;
        switch (effectType)
        {
            case EffectType.Ice:
                target._animator.enabled = true;
                target.frozen = false;
                break;
            case EffectType.Lightning:
                target._animator.enabled = true;
                target.electrocuted = false;
                break;
            case EffectType.Fire:
                target.onFire = false;
                break;
            case EffectType.Fugue:
                // Removes the source character from the enemy's forgotten list, so a Fugue effect
                // ends by making the enemy able to notice that character again.
                if(target.forgottenCharacters.Contains(this.sourceCharacter)) target.forgottenCharacters.Remove(this.sourceCharacter);
                break;
            case EffectType.Enraged:
                // Null renderers are skipped. The rest are restored from the colors saved at
                // start, by matching index.
                for (int c = 0; c < target._renderers.Length; c++)
                {
                    if(target._renderers[c] != null)target._renderers[c].material.color = enrageStartColors[c];
                }
                if (target.skinRenderer != null) target.skinRenderer.material.SetColor("_SkinColor", target.skinColour);
                target._animator.speed = 1f;
                break;
            case EffectType.Flee:
                for (int c = 0; c < target._renderers.Length; c++)
                {
                    if (target._renderers[c] != null) target._renderers[c].material.color = enrageStartColors[c];
                }
                if (target.skinRenderer != null) target.skinRenderer.material.SetColor("_SkinColor", target.skinColour);
                break;
        }
    }



    #endregion
}

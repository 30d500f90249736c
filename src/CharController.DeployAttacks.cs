using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

#if UNITY_PS4 && UNITY_SHIPPING
using Sony.NP;
#endif

public partial class CharController : MonoBehaviour {

    public void ProcessFireMineDamage(Vector3 position, bool processDamage = true)
    {
        float damage = 0f;

        if (processDamage)
        {
            float attackPower = currentRightWeapon.GetAttackDamage(this);
            float charAdditionalStr = rpgCharacter.characterAdditionalDamage;
            float setBonus = 0f;

            damage = attackPower + charAdditionalStr + setBonus;

            //On the edge handling
            if (HasActiveRing(RingPerk.OnTheEdge))
            {
                if ((Health / startHealth) > 0.5f)
                {
                    damage *= 0.5f;
                }
                else
                {
                    damage *= 2f;
                }
            }

            //Fencer handling
            if (HasActiveRing(RingPerk.Fencer))
            {
                if (currentRightWeapon.itemType == ItemType.Sword)
                {
                    damage *= 2f;
                }
                else
                {
                    damage *= 0.5f;
                }
            }

            //Multiply by a global XP gain multiplier
            damage *= XP_BOOST_MULTIPLIER;
            if (godMode)
            {
                damage = 999f;
            }
        }

        if (processDamage)
        {
            float radius = 4f;
            Vector3 lookPoint = Vector3.zero;

            Collider[] hits = Physics.OverlapSphere(position, radius, attackMask);

            if (hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (DragonController.inst == null)
                    {
                        EnemyController enemy = hits[i].transform.GetComponent<EnemyController>();

                        if (enemy != null)
                        {
                            lookPoint = enemy._collider.bounds.center;

                            RaycastHit rayHit;

                            if (!Physics.Linecast(position, lookPoint, out rayHit, heavyAttackSightMask))
                            {
                                float closeness = 1f - (Vector3.Distance(position, lookPoint) / radius);
                                enemy.DamageUnit(damage * closeness, this);

                                if (rpgCharacter.charClass == Classes.IceWizard)
                                {
                                    if (!enemy.frozen)
                                    {
                                        magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                    }
                                }
                                else if (rpgCharacter.charClass == Classes.FireLord)
                                {
                                    if (!enemy.onFire)
                                    {
                                        magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                    }
                                }
                                else
                                {
                                    magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                }

                                if (LevelManager.inst != null)
                                {
                                    LevelManager.inst.playerEfficiency += (damage / rpgCharacter.GetTotalHealth(this)) / 6f / LevelManager.inst._characters.Count;
                                }

                                //Stun and smash
                                enemy.StunUnit(secondaryAttackStunDuration);
                                enemy.pushBlockTimer = 1f;
                                enemy._rigidbody.AddForce((enemy._transform.position - position).normalized * secondaryAttackSplashForce * closeness, ForceMode.Impulse);
                            }
                        }
                        else if (enemy == null)
                        {
                            Breakable bro = hits[i].transform.GetComponent<Breakable>();

                            if (bro != null)
                            {
                                bro.Damage(0.5f);
                            }
                            else
                            {
                                Rigidbody _body = hits[i].GetComponent<Rigidbody>();

                                if (_body)
                                {
                                    _body.AddForce((hits[i].transform.position - _transform.position).normalized + (Vector3.up * secondaryAttackSplashForce * 4f), ForceMode.Impulse);
                                }
                            }
                        }
                    }
                    else if (hits[i] == DragonController.inst._collider)
                    {
                        DragonController.inst.DamageUnit(damage, this);
                        magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                    }
                }
            }
        }

        if (rpgCharacter.inputMode == InputMode.Controller)
        {
            IC.inst.VibrateController(rpgCharacter.controllerID, 0.8f, 0.2f, rpgCharacter._user);
        }

    }

    public void DeployIceShield(bool isMine)
    {
        if (isMine)
        {
            iceShieldActive = true;
            iceShieldCountdown = iceShieldDuration;
        }

        iceShieldEffect.SetActive(true);
    }

    [RPC]
    public void Network_DetonateIceShield()
    {
        DetonateIceShield(false);
    }

    void DetonateIceShield(bool processDamage = true)
    {
        if (NM.inst.isOnlineGame && !NM.inst.inTransition && _pview.isMine)
        {
            _pview.RPC("Network_DetonateIceShield", PhotonTargets.Others);
        }

        iceShieldActive = false;
        iceShieldEffect.SetActive(false);

        SoundManager.inst.PlaySFXat(SFX.Pound, _transform.position);

        CameraManager.inst.ShakeCamera(rpgCharacter.cameraID);

        float damage = 0f;

        if (processDamage)
        {
            float attackPower = currentRightWeapon.GetAttackDamage(this);
            float charAdditionalStr = rpgCharacter.characterAdditionalDamage;
            float setBonus = 0f;

            damage = attackPower + charAdditionalStr + setBonus;

            //On the edge handling
            if (HasActiveRing(RingPerk.OnTheEdge))
            {
                if ((Health / startHealth) > 0.5f)
                {
                    damage *= 0.5f;
                }
                else
                {
                    damage *= 2f;
                }
            }

            //Fencer handling
            if (HasActiveRing(RingPerk.Fencer))
            {
                if (currentRightWeapon.itemType == ItemType.Sword)
                {
                    damage *= 2f;
                }
                else
                {
                    damage *= 0.5f;
                }
            }

            //Multiply by a global XP gain multiplier
            damage *= XP_BOOST_MULTIPLIER;
            if (godMode)
            {
                damage = 999f;
            }
        }

        if (processDamage)
        {
            float radius = 4f;

            Collider[] hits = Physics.OverlapSphere(_collider.bounds.center, radius, attackMask);

            if (hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (DragonController.inst == null)
                    {
                        EnemyController enemy = hits[i].transform.GetComponent<EnemyController>();

                        if (enemy != null)
                        {
                            RaycastHit rayHit;

                            if (!Physics.Linecast(_collider.bounds.center, hits[i].bounds.center, out rayHit, heavyAttackSightMask))
                            {
                                float closeness = 1f - (Vector3.Distance(_collider.bounds.center, enemy._collider.bounds.center) / radius);
                                enemy.DamageUnit(damage * closeness, this);

                                if (rpgCharacter.charClass == Classes.IceWizard)
                                {
                                    if (!enemy.frozen)
                                    {
                                        magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                    }
                                }
                                else if (rpgCharacter.charClass == Classes.FireLord)
                                {
                                    if (!enemy.onFire)
                                    {
                                        magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                    }
                                }
                                else
                                {
                                    magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                }

                                if (LevelManager.inst != null)
                                {
                                    LevelManager.inst.playerEfficiency += (damage / rpgCharacter.GetTotalHealth(this)) / 6f / LevelManager.inst._characters.Count;
                                }

                                //Stun and smash
                                enemy.StunUnit(secondaryAttackStunDuration);
                                enemy.pushBlockTimer = 1f;
                                enemy._rigidbody.AddForce((enemy._transform.position - _transform.position).normalized * secondaryAttackSplashForce * closeness, ForceMode.Impulse);
                            }
                        }
                        else if (enemy == null)
                        {
                            Breakable bro = hits[i].transform.GetComponent<Breakable>();

                            if (bro != null)
                            {
                                bro.Damage(0.5f);
                            }
                            else
                            {
                                Rigidbody _body = hits[i].GetComponent<Rigidbody>();

                                if (_body)
                                {
                                    _body.AddForce((hits[i].transform.position - _transform.position).normalized + (Vector3.up * secondaryAttackSplashForce * 4f), ForceMode.Impulse);
                                }
                            }
                        }
                    }
                    else if (hits[i] == DragonController.inst._collider)
                    {
                        DragonController.inst.DamageUnit(damage, this);
                        magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                    }
                }
            }
        }

        if (iceShieldDetonateEffect != null)
        {
            Instantiate(iceShieldDetonateEffect, _transform.position, Quaternion.LookRotation(Vector3.up));
        }
        else
        {
            Debug.Log("Need an ice shield detonate effect");
        }

        if (rpgCharacter.inputMode == InputMode.Controller)
        {
            IC.inst.VibrateController(rpgCharacter.controllerID, 0.8f, 0.2f, rpgCharacter._user);
        }

    }

    void DeployRogueBomb(bool isMine)
    {
        Projectile bomb = Instantiate(rogueGrenade, rightWeaponRoot.position, Quaternion.identity) as Projectile;

        if(bomb != null)
        {
            bomb.characterOwner = this;
            bomb._rigidbody.AddForce(_transform.forward * greandeThrowForce, ForceMode.Impulse);
        }
    }

    public void DeployMeleeRadialDamage(bool isMine, GameObject effect, float requiredAngle, Vector3 effectSpawnPos, Vector3 originPoint, float bonusDamage = 0f, float damageMultiplier = 1.5f)
    {
        SoundManager.inst.PlaySFXat(SFX.Pound, _transform.position);

        CameraManager.inst.ShakeCamera(rpgCharacter.cameraID);

        float damage = 0f;

        if (isMine)
        {
            float attackPower = currentRightWeapon.GetAttackDamage(this);
            float charAdditionalStr = rpgCharacter.characterAdditionalDamage;
            float setBonus = 0f;

            damage = attackPower + charAdditionalStr + setBonus + bonusDamage;

            //On the edge handling
            if (HasActiveRing(RingPerk.OnTheEdge))
            {
                if ((Health / startHealth) > 0.5f)
                {
                    damage *= 0.5f;
                }
                else
                {
                    damage *= 2f;
                }
            }

            //Fencer handling
            if (HasActiveRing(RingPerk.Fencer))
            {
                if (currentRightWeapon.itemType == ItemType.Sword)
                {
                    damage *= 2f;
                }
                else
                {
                    damage *= 0.5f;
                }
            }

            damage *= damageMultiplier;
            if (godMode)
            {
                damage = 999f;
            }
        }

        if (isMine)
        {
            float radius = 4f;
            Vector3 lookPoint = Vector3.zero;

            Collider[] hits = Physics.OverlapSphere(originPoint, radius, attackMask);

            if (hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (DragonController.inst == null)
                    {
                        EnemyController enemy = hits[i].transform.GetComponent<EnemyController>();

                        if (enemy != null)
                        {
                            float angleBetween = (requiredAngle == -1f) ? -2f : Vector3.Angle(enemy._transform.position - _transform.position, _transform.forward);

                            if (angleBetween < requiredAngle)
                            {
                                lookPoint = enemy._collider.bounds.center;

                                RaycastHit rayHit;

                                if (!Physics.Linecast(_collider.bounds.center, lookPoint, out rayHit, heavyAttackSightMask))
                                {
                                    float closeness = 1f - (Vector3.Distance(originPoint, enemy._collider.bounds.center) / radius);
                                    enemy.DamageUnit(damage * closeness, this);

                                    if (rpgCharacter.charClass == Classes.IceWizard)
                                    {
                                        if (!enemy.frozen)
                                        {
                                            magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                        }
                                    }
                                    else if (rpgCharacter.charClass == Classes.FireLord)
                                    {
                                        if (!enemy.onFire)
                                        {
                                            magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                        }
                                    }
                                    else
                                    {
                                        magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                                    }

                                    if (LevelManager.inst != null)
                                    {
                                        LevelManager.inst.playerEfficiency += (damage / rpgCharacter.GetTotalHealth(this)) / 6f / LevelManager.inst._characters.Count;
                                    }

                                    //Stun and smash
                                    enemy.StunUnit(secondaryAttackStunDuration);
                                    enemy.pushBlockTimer = 1f;
                                    enemy._rigidbody.AddForce((enemy._transform.position - _transform.position).normalized * secondaryAttackSplashForce * closeness, ForceMode.Impulse);
                                }
                            }
                        }
                        else if (enemy == null)
                        {
                            Breakable bro = hits[i].transform.GetComponent<Breakable>();

                            if (bro != null)
                            {
                                bro.Damage(0.5f);
                            }
                            else
                            {
                                Rigidbody _body = hits[i].GetComponent<Rigidbody>();

                                if (_body)
                                {
                                    _body.AddForce((hits[i].transform.position - _transform.position).normalized + (Vector3.up * secondaryAttackSplashForce * 4f), ForceMode.Impulse);
                                }
                            }
                        }
                    }
                    else if (hits[i] == DragonController.inst._collider)
                    {
                        DragonController.inst.DamageUnit(damage, this);
                        magicCharge = Mathf.Clamp(magicCharge + (mChargePerHit * 0.5f), 0f, 100f);
                    }
                }
            }
        }


        if (effect != null)
        {
            Instantiate(effect, effectSpawnPos, _transform.rotation);
        }

        if (rpgCharacter.inputMode == InputMode.Controller)
        {
            IC.inst.VibrateController(rpgCharacter.controllerID, 0.8f, 0.2f, rpgCharacter._user);
        }
    }

    IEnumerator AngleSpreadShot()
    {
        spreadShotDamageMultiplier = 1f;
        spreadShotActive = true;

        float angleOffset = 0.15f;
        int iterations = 7;
        float offset = ((float)iterations / 2f) * angleOffset;

        for (int i = 0; i < iterations; i++)
        {
            Projectile projectile = Instantiate(visibleRightWeapon.heavyProjectile, rangedFirePoint.position, _transform.rotation) as Projectile;
            projectile.characterOwner = this;
            Vector3 _vel = _transform.forward + (_transform.right * offset);

            projectile.damage = currentRightWeapon.GetAttackDamage(this) + rpgCharacter.GetAttackDamage(this);
            projectile._rigidbody.velocity = _vel.normalized * 15f;

            offset -= angleOffset;

            yield return new WaitForSeconds(0.05f);
        }

        attacking = false;
        canAttack = true;

        yield return new WaitForSeconds(0.05f);

        if (spreadShotActive)
        {
            spreadShotActive = false;
        }
    }

    public void DeployAttack(int val)
    {
        if (combatType == CombatType.Ranged || currentRightWeapon.itemType == ItemType.Crystal)
        {
            Vector3 aimMod = Vector3.zero;
            Vector3 origin = _transform.position + aimMod;

            //Do the targeting with the new location
            bool targetingEnemy;
            Collider enemyCollider;

            origin = GetRangedTarget(true, aimMod, out targetingEnemy, out enemyCollider);

            if (UserManager.master.s.mouseInputType == MouseInputType.Batman && rpgCharacter.inputMode == InputMode.Mouse && aiming)
            {
            }
            else
            {
                _transform.LookAt(new Vector3(origin.x, _transform.position.y, origin.z));
            }

            Vector3 vel = (origin - _collider.bounds.center).normalized * 15f * currentRightWeapon.GetRangedForceMultiplier();
            if (origin.y > _collider.bounds.center.y)
            {
                vel += Vector3.up * (origin.y - _collider.bounds.center.y);
            }

            if (DragonController.inst != null && currentRightWeapon.itemType == ItemType.Wand)
            {
                float distance = Vector3.Distance(DragonController.inst._transform.position, _transform.position);
                float angle = Vector3.Angle(DragonController.inst._transform.position - _transform.position, _transform.forward);

                if (distance < 7.5f && angle < 20f)
                {
                    enemyCollider = DragonController.inst._collider;
                    origin = DragonController.inst._collider.ClosestPointOnBounds(_collider.bounds.center);
                }
            }

            FireProjectile(vel, enemyCollider, origin);

            if (HasActiveRing(RingPerk.Duplication))
            {
                magicCharge = Mathf.Clamp(magicCharge - 4f, 0f, 100f);

                GameObject pointer = new GameObject("AttackPointer");
                Transform t = pointer.transform;

                t.position = _collider.bounds.center;

                t.forward = vel.normalized;
                t.Rotate(Vector3.up, 30f);
                FireProjectile(t.forward * 15f * currentRightWeapon.GetRangedForceMultiplier(), enemyCollider, origin);

                t.forward = vel.normalized;
                t.Rotate(Vector3.up, -30f);
                FireProjectile(t.forward * 15f * currentRightWeapon.GetRangedForceMultiplier(), enemyCollider, origin);

                Destroy(pointer);
            }
        }
    }

    Projectile FireProjectile(Vector3 vel, Collider target, Vector3 targetPos)
    {
        Vector3 origin = visibleRightWeapon.GetFirePoint();
        if (currentRightWeapon.itemType == ItemType.Shuriken && useLeftHandRangedOrigin)
        {
            origin = leftWeaponRoot.position;
        }

        if (currentRightWeapon.itemType == ItemType.Wand)
        {
            origin = targetPos;

            if (target != null)
            {
                if (target.CompareTag("Enemy"))
                {
                    origin = target.bounds.center;

                    EnemyController enemy = target.GetComponent<EnemyController>();

                    if (enemy != null)
                    {
                        TriggerDamage(enemy, 1f, 1f, false, false);
                    }
                }
                else if (target.CompareTag("Dragon"))
                {
                    TriggerDragonDamage(1f);
                }
                else
                {
                    //Destructible handling
                    //Mimic behavior of basic sword attack
                    Collider[] destructibleHits = Physics.OverlapSphere(origin, 0.25f, destructibleObjectMask);

                    for (int i = 0; i < destructibleHits.Length; i++)
                    {
                        if (destructibleHits[i].gameObject.layer == LayerMask.NameToLayer("Destruct"))
                        {
                            DestructibleTrigger trigger = destructibleHits[i].GetComponent<DestructibleTrigger>();

                            if (trigger != null)
                            {
                                trigger.Damage(4f, _collider);
                            }
                        }
                        else if (destructibleHits[i].transform.parent != null && destructibleHits[i].transform.parent.gameObject.layer == LayerMask.NameToLayer("Destruct"))
                        {
                            destructibleHits[i].transform.parent.SendMessage("Damage", 1f, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }

            SoundManager.inst.PlayProximityClipAtPos(visibleRightWeapon.Wand.GetAttackClip(), _transform.position);
            GameObject wandSmoke = Instantiate(visibleRightWeapon.Wand.castProjectile, visibleRightWeapon.GetFirePoint(), Quaternion.identity) as GameObject;
            LevelManager.inst.AddPlayOnlyGameObject(wandSmoke);

            wandSmoke = Instantiate(visibleRightWeapon.Wand.castProjectile, origin, Quaternion.identity) as GameObject;
            LevelManager.inst.AddPlayOnlyGameObject(wandSmoke);

            return null;
        }

        Projectile proj = Instantiate(visibleRightWeapon.standardProjectile, origin, Quaternion.LookRotation(vel)) as Projectile;
        proj.characterOwner = this;

        visibleRightWeapon.OnWeaponFired();

        proj.damage = currentRightWeapon.GetAttackDamage(this) + rpgCharacter.GetAttackDamage(this);

        if (proj._rigidbody != null)
        {
            proj._rigidbody.velocity = vel;
        }

        if (currentRightWeapon.itemType == ItemType.Shuriken)
        {
            proj._transform.rotation = _transform.rotation;

            workingShuriken = proj.GetShuriken();

            if (workingShuriken != null)
            {
                workingShuriken.target = target;
            }
        }

        return proj;
    }

    float GetRangedTargetRange(ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.Crossbow:
                return 6.5f;
            case ItemType.FireStaff:
                return 8f;
            default:
                return 6.5f;
        }
    }

    /// <summary>
    /// Returns the point the player is looking at
    /// </summary>
    Vector3 GetRangedTarget(bool force, Vector3 vel, out bool targetingEnemy, out Collider enemyCollider)
    {
        targetingEnemy = cachedTargetEnemy;
        enemyCollider = cachedEnemyCollider;

        //Cache our origin and update it if we have a new aim
        Vector3 origin = _collider.bounds.center;

        //Mouse hover handler
        RaycastHit mouseHit;
        if (rpgCharacter.inputMode == InputMode.Mouse && UserManager.master.s.mouseInputType == MouseInputType.Default && lastMouseAttackInput == MouseAttackInput.Mouse)
        {
            if (Physics.Raycast(CameraManager.inst.theCameras[0].ScreenPointToRay(Input.mousePosition), out mouseHit, 999f, attackMask) && mouseHit.collider.CompareTag("Enemy"))
            {
                _transform.LookAt(mouseHit.transform);
            }
        }

        if (cachedRangedTarget == Vector3.zero || (Time.frameCount % 3) == 1f || force)
        {
            float range = GetRangedTargetRange(currentRightWeapon.itemType);

            //Do we have an extra forcemod?
            float weaponMod = 0f;
            if (currentRightWeapon.itemType == ItemType.Shuriken || currentRightWeapon.itemType == ItemType.Wand)
            {
                weaponMod += 3f;
            }

            //Cache our cone targets
            cachedRangedHits.Clear();
            Collider[] coneBonusHits = Physics.OverlapSphere(_transform.position, 2f + weaponMod, attackMask);

            for (int i = 0; i < coneBonusHits.Length; i++)
            {
                //Make sure they're in our general facing area
                if (Vector3.Angle(coneBonusHits[i].bounds.center - _collider.bounds.center, _transform.forward) < 30f &&
                    coneBonusHits[i].CompareTag("Enemy") && !coneBonusHits[i].isTrigger)
                    cachedRangedHits.Add(coneBonusHits[i]);
            }

            if (cachedRangedHits.Count == 0)
            {
                //We didn't have any existing hits so lets check a cone
                RaycastHit[] hits = Physics.CapsuleCastAll(new Vector3(origin.x, 0f, origin.z), new Vector3(origin.x, 15f, origin.z),
                2f + weaponMod, _transform.forward, Mathf.Clamp(range - 2f, 1f, 10f), attackMask);

                for (int h = 0; h < hits.Length; h++)
                {
                    if (hits[h].collider.CompareTag("Enemy") && !hits[h].collider.isTrigger)
                        cachedRangedHits.Add(hits[h].collider);
                }
            }

            if (cachedRangedHits.Count > 0)
            {
                float bestAngleDeviation = 999f;
                Collider best = null;

                for (int h = 0; h < cachedRangedHits.Count; h++)
                {
                    Collider col = cachedRangedHits[h];

                    if (col.CompareTag("Enemy") && !col.isTrigger)
                    {
                        //Line stuff
                        if (!Physics.Linecast(origin, col.bounds.center, tileMask))
                        {
                            //Too high issue
                            if (col.bounds.center.y > _collider.bounds.center.y + 2.5f)
                            {
                                continue;
                            }

                            //Determine our best target
                            Vector3 heading = (col.transform.position - _transform.position).normalized;
                            float facingAngle = Vector3.Angle(heading, _transform.forward);

                            if (facingAngle < bestAngleDeviation && facingAngle < 45f)
                            {
                                bestAngleDeviation = facingAngle;
                                best = col;
                            }
                        }
                    }
                }

                if (best != null)
                {
                    cachedTargetEnemy = true;
                    targetingEnemy = true;
                    cachedRangedTarget = best.bounds.center;
                    cachedEnemyCollider = best;
                    enemyCollider = best;

                    return best.bounds.center;
                }
                else
                {
                    cachedTargetEnemy = false;
                    cachedEnemyCollider = null;

                    RaycastHit plainRay;
                    if (Physics.Raycast(origin, _transform.forward, out plainRay, range, rangedTargetingMask))
                    {
                        cachedRangedTarget = plainRay.point;

                        return cachedRangedTarget;
                    }
                    else
                    {
                        //Return now
                        cachedRangedTarget = _transform.position + (_transform.forward * range);
                        return cachedRangedTarget;
                    }
                }
            }
            else
            {
                cachedTargetEnemy = false;
                cachedEnemyCollider = null;
                //No targets, so just see if we're aiming at a wall or ground

                RaycastHit plainRay;
                if (Physics.Raycast(origin, _transform.forward, out plainRay, range, rangedTargetingMask))
                {
                    cachedRangedTarget = plainRay.point;
                    enemyCollider = plainRay.collider;
                    return cachedRangedTarget;
                }
                else
                {
                    //Return now
                    cachedRangedTarget = visibleRightWeapon.GetFirePoint() + (_transform.forward * range);
                    return cachedRangedTarget;
                }
            }
        }

        return cachedRangedTarget;
    }

    //http://answers.unity3d.com/questions/380852/is-it-possible-to-predict-the-time-an-object-sprin.html
    Vector3 BallisticVelClassic(Vector3 target, float angle, float posYoffset)
    {
        Vector3 dir = target - _transform.position;  // get target direction
        float h = dir.y;  // get height difference
        dir.y = 0;  // retain only the horizontal direction
        float dist = dir.magnitude;  // get horizontal distance
        float a = angle * Mathf.Deg2Rad;  // convert angle to radians
        dir.y = dist * Mathf.Tan(a) + posYoffset;  // set dir to the elevation angle
        dist += h / Mathf.Tan(a);  // correct for small height differences

        // calculate the velocity magnitude
        float vel = Mathf.Sqrt(dist * (Physics.gravity.magnitude * 0.95f) / Mathf.Sin(2 * a));

        if (float.IsNaN(vel))
        {
            return (dir * 0.35f);  // Not the most accurate, but lightest on resources
        }

        return vel * dir.normalized;
    }

    ElementalParticleSet GetParticleSet(MagicAbility magicType)
    {
        for (int i = 0; i < particleSets.Length; i++)
        {
            if (particleSets[i].magicType == magicType)
            {
                return particleSets[i];
            }
        }

        Debug.Log("Could find particle set for magic type: " + magicType);
        if (particleSets.Length > 0)
        {
            return particleSets[0];
        }
        else
        {
            return null;
        }
    }

    IEnumerator BlockInputForTime(float time)
    {
        blockInput = true;
        yield return new WaitForSeconds(time);
        blockInput = false;
    }

    public void ToggleWeaponVisuals(bool state)
    {
        if (visibleRightWeapon != null)
        {
            visibleRightWeapon.gameObject.SetActive(state);
        }

        if (visibleLeftWeapon != null)
        {
            visibleLeftWeapon.gameObject.SetActive(state && !currentRightWeapon.isTwoHanded);
        }

        if (visibleRightWeapon != null && visibleRightWeapon.oppositeObject != null)
        {
            visibleRightWeapon.oppositeObject.SetActive(state);
        }

        if (rpgCharacter.charClass == Classes.FireLord || rpgCharacter.charClass == Classes.IceWizard)
        {
            if (GM.inst.state != GameState.Menu)
            {
                if (currentRightWeapon != null && currentRightWeapon.isTwoHanded == false && state)
                {
                    handEmitters[0].Stop();
                }
                else
                {
                    handEmitters[0].Play();
                }
            }
        }
    }

    public void UpdateWeaponVisuals(string[] items)
    {
        //We KNOW this CANNOT be mine!
        if (_pview.isMine)
        {
            Debug.LogWarning("This shouldn't be called on the owner of a player!");
        }

        Debug.Log(string.Format("Network updating {0} items", items.Length));

        for (int i = 0; i < items.Length; i++)
        {
            bool stateLeftHand = false;

            //Determine if this was a dual weapon
            if (items[i].EndsWith("1"))
            {
                stateLeftHand = true;
            }

            //Cut off the trailing number if it exists
            if (items[i].EndsWith("0") || items[i].EndsWith("1"))
            {
                items[i] = items[i].Remove(items[i].Length - 1);
            }

            ItemVisual visual = Item.GetItemVisual(items[i]);

            if (visual != null)
            {
                Item newItem = Item.GetBlankItem(visual.itemType);
                newItem.equipmentSlot = visual.itemSlot;
                newItem.itemVisual = items[i];

                rpgCharacter.SetEquippedItem(visual.itemSlot, newItem);
                rpgCharacter.SetHidden(visual.itemSlot, stateLeftHand);
            }
            else
            {
                uTools.Log("Couldn't find: " + items[i], Color.cyan);
            }
        }

        //Update visually
        Debug.Log("Updating weapon visuals from RPC");
        UpdateWeaponVisuals(false);
    }
}

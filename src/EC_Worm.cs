/// <summary>
/// A stationary enemy that turns toward its target and attacks from where it stands. The Idle,
/// CombatPathfinding, CombatSteering and Fleeing states all hand control to Attacking, which picks
/// a close melee, far melee or shooting animation by range and mirrors it to other clients over
/// Photon RPC. LateUpdate turns the rotate root toward a smoothed copy of the target's position at
/// the worm's own height, then places the collider transform on the head. Melee hits go through
/// hitCollider and a per-swing hit list, and ranged shots through DeployAttack(1). Death runs in
/// two steps: KillUnit first plays the die animation, and after deathDelay it calls itself again to
/// reach the base kill.
/// </summary>
public class EC_Worm : EnemyController{
  [InspectorNoteAttribute("Worm", "")]
  public bool noteWorm;
  public UnityEngine.Collider hitCollider;
  public UnityEngine.Transform _wormRotateRoot;
  public UnityEngine.Transform wormColliderNull;
  public UnityEngine.Transform wormHeadTarget;
  private bool delayed;
  private bool dying;
  private int anim_emerged = UnityEngine.Animator.StringToHash("Emerged");
  private int anim_meleeClose = UnityEngine.Animator.StringToHash("Base Layer.MeleeClose");
  private int anim_meleeFar = UnityEngine.Animator.StringToHash("Base Layer.MeleeFar");
  private int anim_ranged = UnityEngine.Animator.StringToHash("Base Layer.Shoot");
  private int anim_Die = UnityEngine.Animator.StringToHash("Base Layer.Die");
  public float projectileSpeed = 8f;
  /// <summary>
  /// Stays zero until a target has been tracked, and LookAt is skipped while it is zero.
  /// </summary>
  private UnityEngine.Vector3 flattenedTargetPos = UnityEngine.Vector3.zero;
  private float wormRotationMultiplier = 1f;
  /// <summary>
  /// Characters hit during the current weapon-collider activation; it is cleared when the collider
  /// is enabled, so each swing damages a character at most once.
  /// </summary>
  private System.Collections.Generic.List<CharController> hitCharacters = new System.Collections.Generic.List<CharController>();
  public float deathDelay = 0.5f;
  public EC_Worm() {
  }
  public override void SetupEnemy() {
    base.SetupEnemy();
    ToggleWeaponCollider(0);
  }
  protected override void LateUpdate() {
    base.LateUpdate();
    if (!blockInput && !electrocuted && !frozen && (UnityEngine.Object)targetController != (UnityEngine.Object)null) {
      UnityEngine.Vector3 targetPos = targetController._transform.position;
      targetPos.y = _transform.position.y;
      // Lerp factor is deltaTime*5*multiplier. At 60 fps with multiplier 1 it is about 0.083, so
      // roughly 8% of the gap closes each frame. A multiplier of 0 freezes turning.
      flattenedTargetPos = UnityEngine.Vector3.Lerp(flattenedTargetPos, targetPos, UnityEngine.Time.deltaTime * 5f * wormRotationMultiplier);
    }
    // Guards against turning toward the world origin before any target position exists.
    if (flattenedTargetPos != UnityEngine.Vector3.zero) {
      _wormRotateRoot.LookAt(flattenedTargetPos);
    }
    // Copies the head pose onto the collider transform every frame, so the collider follows the
    // animated head.
    wormColliderNull.position = wormHeadTarget.position;
    wormColliderNull.rotation = wormHeadTarget.rotation;
  }
  protected override void State_Attacking() {
    if ((UnityEngine.Object)targetController == (UnityEngine.Object)null) {
      return;
    }
    // The cooldown is the attack speed plus up to 1 second of random jitter.
    if (nextAttackTime < UnityEngine.Time.time) {
      nextAttackTime = UnityEngine.Time.time + actualAttackSpeed + UnityEngine.Random.Range(0f, 1f);
      // Range bands: below 1.36 plays MeleeClose, below 2.5 plays MeleeFar, otherwise Shoot. For
      // example, a range of 2.0 gives MeleeFar.
      if (rangeFromTarget < 1.36f) {
        _animator.Play(anim_meleeClose);
        // Only sent in an online game outside a transition, so remote copies play the same state.
        if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
          _pview.RPC("Network_PlayAnimation", PhotonTargets.Others, new object[]{anim_meleeClose});
        }
      }else if (rangeFromTarget < 2.5f) { 
        _animator.Play(anim_meleeFar);
        if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
          _pview.RPC("Network_PlayAnimation", PhotonTargets.Others, new object[]{anim_meleeFar});
        }
      }else {
        _animator.Play(anim_ranged);
        if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
          _pview.RPC("Network_PlayAnimation", PhotonTargets.Others, new object[]{anim_ranged});
        }
      }
    }
  }
  /// <summary>
  /// Waits delay seconds, then sets blockInput for time seconds before clearing it.
  /// </summary>
  private System.Collections.IEnumerator BlockInputForSecondsAfterDelay(float time, float delay) {
    yield return new UnityEngine.WaitForSeconds(delay);
    blockInput = true;
    yield return new UnityEngine.WaitForSeconds(time);
    blockInput = false;
  }
  /// <summary>
  /// The worm never moves, so every movement state redirects to Attacking.
  /// </summary>
  protected override void State_CombatPathfinding() {
    SwitchAIState(EnemyStates.Attacking);
  }
  protected override void State_CombatSteering() {
    SwitchAIState(EnemyStates.Attacking);
  }
  protected override void State_Fleeing() {
    SwitchAIState(EnemyStates.Attacking);
  }
  public override void SetWormRotationMultiplier(float multi) {
    wormRotationMultiplier = multi;
  }
  protected override void State_Idle() {
    UpdateLineOfSight(false);
    UpdateTarget();
    // Wakes when the target is visible or within 30% of the awake radius. For example, a radius of
    // 10 wakes it at a range below 3.
    if (targetInSight || rangeFromTarget < awakeCollider.radius * 0.3f) {
      SwitchAIState(EnemyStates.Attacking);
    }
    moved = false;
  }
  protected override void OnEnteredCombat() {
    _animator.SetBool(anim_emerged, true);
    if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
      _pview.RPC("Network_SetAnimatorBool", PhotonTargets.Others, new object[]{anim_emerged, true});
    }
    wormRotationMultiplier = 1f;
    SwitchAIState(EnemyStates.Idle);
    // The first attack comes one attack interval after emerging.
    nextAttackTime = actualAttackSpeed + UnityEngine.Time.time;
    base.OnEnteredCombat();
  }
  protected override void OnExitedCombat() {
    _animator.SetBool(anim_emerged, false);
    if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
      _pview.RPC("Network_SetAnimatorBool", PhotonTargets.Others, new object[]{anim_emerged, false});
    }
    SwitchAIState(EnemyStates.Idle);
    base.OnExitedCombat();
  }
  /// <summary>
  /// Left empty, because this class drives its animator directly through Play, CrossFade and
  /// SetBool.
  /// </summary>
  protected override void UpdateAnimator() {
  }
  public override void ToggleWeaponCollider(int state) {
    // Only state 1 enables the collider; any other value disables it.
    hitCollider.enabled = state == 1;
    if (state == 1) {
      hitCharacters.Clear();
    }
  }
  public override void TriggerDamage(CharController target, float multiplier = 1f) {
    // Damage is applied only by the client that owns the target's view, and only once per
    // activation.
    if (target._pview.isMine && !hitCharacters.Contains(target)) {
      hitCharacters.Add(target);
      base.TriggerDamage(target);
      // Pushes the target away from the worm along the line between them, with strength 2.
      target.KnockbackCharacter((target._transform.position - _transform.position).normalized, 2f);
    }
  }
  public override void DeployAttack(int type) {
    // Only type 1 fires a projectile; other types do nothing.
    if (type == 1 && (UnityEngine.Object)targetController != (UnityEngine.Object)null) {
      // Aimed at the target's position at spawn time; the velocity is then set along that forward
      // direction.
      Projectile projectile = UnityEngine.Object.Instantiate((UnityEngine.Object)rangedProjectile, rangedFirePoint.position, UnityEngine.Quaternion.LookRotation((targetController._transform.position - rangedFirePoint.position).normalized)) as Projectile;
      projectile.enemyOwner = this;
      projectile._rigidbody.velocity = projectile._transform.forward * projectileSpeed;
    }
  }
  public override void KillUnit() {
    // The first call starts the death animation and sets dying, so later calls do nothing. Once
    // PlayDeathAnimation sets delayed, the next call performs the real kill.
    if (delayed) {
      base.KillUnit();
    }else if (!dying) {
      dying = true;
      base.StartCoroutine(PlayDeathAnimation());
      blockInput = true;
    }
  }
  private System.Collections.IEnumerator PlayDeathAnimation() {
    _animator.CrossFade(anim_Die, 0.1f);
    if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
      _pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, new object[] {anim_Die, 0.1f, 0, 0f});
    }
    // After deathDelay, sets delayed and re-enters KillUnit, which now reaches the base kill.
    yield return new UnityEngine.WaitForSeconds(deathDelay);
    delayed = true;
    KillUnit();
  }
}

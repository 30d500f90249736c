/// <summary>
/// An enemy that gets back up after being killed. On the owner's client, KillUnit plays a random
/// fall animation, then knocks the zombie out while its health refills over deathIntervalTime
/// before it rises. Once the fall count reaches DeathCap, the kill goes through to the base. Damage
/// is ignored while knocked out. Remote copies start the same knockout when they receive a
/// crossfade to one of the fall animations. Intro completion is held back 1.3 seconds.
/// </summary>
public class EC_Zombie : EnemyController{
  private int numDeaths;
  private bool knockedOut;
  private int[] anims_deaths = {UnityEngine.Animator.StringToHash("Deaths.Fall1"), UnityEngine.Animator.StringToHash("Deaths.Fall2"), UnityEngine.Animator.StringToHash("Deaths.Fall3")};
  private int anim_RiseTrigger = UnityEngine.Animator.StringToHash("Rise");
  public float deathIntervalTime = 6f;
  public EC_Zombie() {
  }
  public override void SetupEnemy() {
    base.SetupEnemy();
    anim_Intros = new int[] {UnityEngine.Animator.StringToHash("Spawns.CryptSpawn01"), UnityEngine.Animator.StringToHash("Spawns.CryptSpawn02"), UnityEngine.Animator.StringToHash("Spawns.CryptSpawn03")};
  }
  private int DeathCap {
    get {
      // For example, difficulty 1 gives 3 falls, and the fourth KillUnit goes to the base kill.
      return difficulty + 2;
    }
  }
  public override void KillUnit() {
    if (numDeaths < DeathCap) {
      // Only the owner picks and broadcasts the fall; other clients enter the knockout through
      // NetworkCrossfadedAnimation.
      if (_pview.isMine) {
        int deathAnim = anims_deaths[UnityEngine.Random.Range(0, anims_deaths.Length)];
        _animator.Play(deathAnim);
        ClearEffects();
        if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
          _pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, new object[] {deathAnim, 0.2f, 0, 0f});
        }
        numDeaths++;
        Wait();
      }
    }else {
      base.KillUnit();
    }
  }
  public override void StartAttack() {
    base.StartAttack();
    PlayAttackSound(1);
  }
  public override void NetworkCrossfadedAnimation(int state) {
    base.NetworkCrossfadedAnimation(state);
    // Compares the received state with the fall hashes to start the knockout on this copy.
    for (int i = 0; i < anims_deaths.Length; i += 1) {
      if (anims_deaths[i] == state) {
        Wait();
        break;
      }
    }
  }
  public override void DamageUnit(float amount, CharController by = null, bool playHitSound = true) {
    if (!knockedOut) {
      base.DamageUnit(amount, by, playHitSound);
    }
  }
  private void Wait() {
    // The knockedOut guard stops a second WaitAndRise from starting while one is running.
    if (!knockedOut) {
      PlayAttackSound(2);
      base.StartCoroutine(WaitAndRise());
      knockedOut = true;
    }
  }
  private System.Collections.IEnumerator WaitAndRise() {
    knockedOut = true;
    blockInput = true;
    hardy = true;
    float timer = deathIntervalTime;
    // FreezeAll pins the body while it is down; later only the owner's copy is relaxed to
    // FreezeRotation.
    _rigidbody.constraints = UnityEngine.RigidbodyConstraints.FreezeAll;
    while (timer > 0f) {
      // Regenerates at startHealth/deathIntervalTime per second. For example, 100 health over 6
      // seconds gives about 16.7 per second.
      Health += startHealth / deathIntervalTime * UnityEngine.Time.deltaTime;
      timer -= UnityEngine.Time.deltaTime;
      yield return null;
    }
    // Snaps to exactly startHealth, removing any shortfall or overshoot from frame steps.
    Health = startHealth;
    if (_pview.isMine) {
      _animator.SetTrigger(anim_RiseTrigger);
      if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
        _pview.RPC("Network_SetTriggerAndHealth", PhotonTargets.Others, new object[] {anim_RiseTrigger, Health});
      }
    }
    PlayAttackSound(2);
    // Gives the rise 1.5 seconds before input, damage and movement come back.
    yield return new UnityEngine.WaitForSeconds(1.5f);
    if (_pview.isMine) {
      _rigidbody.constraints = UnityEngine.RigidbodyConstraints.FreezeRotation;
    }
    knockedOut = false;
    blockInput = false;
    hardy = false;
  }
  public override void FinishedIntro() {
    base.StartCoroutine(DelayFinishIntro());
  }
  private System.Collections.IEnumerator DelayFinishIntro() {
    yield return new UnityEngine.WaitForSeconds(1.3f);
    introComplete = true;
  }
}

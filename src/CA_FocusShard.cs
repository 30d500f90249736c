/*
 * Throws a focus shard. A coroutine shows the shard in the rogue's hand, plays the mine-plant
 * animation and waits for deployRogueMine. The local caster then spawns a networked shard owned by
 * the caster, and the hand shard is hidden on every copy. After a half-second recovery the local
 * caster is unlocked and specialAttackActive is cleared.
 */
using UnityEngine;
using System.Collections;

public class CA_FocusShard : CharacterAbility
{
    public FocusShard shardPrefab;

    private int anim_rogueMinePlant = Animator.StringToHash("Special Attacks.RogueMinePlant");

    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(DeployFocusShard(c, network));
    }

    private IEnumerator DeployFocusShard(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED FOCUS SHARD!", c.rpgCharacter.name));
        }

        c.rogueHandVisualType = RogueHandVisualType.FocusShard;
        if (!c.isDead)
        {
            c._animator.Play(anim_rogueMinePlant);
        }

        if (!network)
        {
            c.blockInput = true;
            c.invulnerable = true;
        }

        while (!c.deployRogueMine && !c.isDead)
        {
            yield return null;
        }

        c.deployRogueMine = false;

        if (!network && !c.isDead)
        {
            // Spawned half a unit ahead of and 0.15 units to the right of this ability's
            // transform, through Photon so other clients receive the shard too.
            GameObject go = PhotonNetwork.Instantiate(shardPrefab.gameObject.name, _transform.position + _transform.forward * 0.5f + _transform.right * 0.15f, _transform.rotation, 0);
            FocusShard em = go.GetComponent<FocusShard>();
            if (em != null)
            {
                // Owner is set only on the locally created instance.
                em.owner = c;
            }
        }

        c.focusShardInHand.SetActive(false);


        float timer = 0.5f;
        while (timer > 0 && !c.isDead)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        if (!network)
        {
            c.blockInput = false;
            c.invulnerable = false;
        }

        c.specialAttackActive = false;
    }
}

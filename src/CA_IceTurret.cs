/*
 * Places a frost turret. After the cast effect and animation, a coroutine locks the local caster
 * and waits for fireRainSummoned. The local caster then spawns the turret through Photon three
 * units above its position, facing the same way, sets itself as owner, clears invulnerability and
 * finishes the ability.
 */
using UnityEngine;
using System.Collections;

public class CA_IceTurret : CharacterAbility 
{
    public GameObject frostCastObject;
    public IceTurret turretPrefab;

    private int specialIceRain = Animator.StringToHash("Special Attacks.SpecialIceRain");

    public override void FireAbility(CharController c, bool network)
    {
        base.FireAbility(c, network);

        StartCoroutine(IceRain(c, network));
    }

    private IEnumerator IceRain(CharController c, bool network = false)
    {
        if (!network)
        {
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED FROST WARD!", c.rpgCharacter.name));
        }

        if (!c.isDead)
        {
            GameObject go = Instantiate(frostCastObject, _transform.position, _transform.rotation) as GameObject;
            if (LevelManager.inst)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }

            c._animator.Play(specialIceRain);
            SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
        }

        if (!network)
        {
            c.blockInput = true;
            c.invulnerable = true;
        }

        while (!c.fireRainSummoned && !c.isDead)
        {
            yield return null;
        }

        // Reset so a later cast waits for a new raise.
        c.fireRainSummoned = false;


        if (!network && !c.isDead)
        {
            GameObject go = PhotonNetwork.Instantiate(turretPrefab.gameObject.name, _transform.position + (Vector3.up * 3), _transform.rotation, 0);
            IceTurret ic = go.GetComponent<IceTurret>();
            if (ic != null)
            {
                // Owner is assigned on the local instance only.
                ic.owner = c;
            }

            c.invulnerable = false;
            OnFinishedAbility();
        }
    }
}

/*
 * Summons a tornado. After the cast effect and animation, a coroutine locks the local caster and
 * waits for the character's fireRainSummoned flag. The local caster then spawns the tornado
 * through Photon at its position, tagged with its index in the level's character list, clears
 * invulnerability and finishes the ability.
 */
using UnityEngine;
using System.Collections;

public class CA_IceTornado : CharacterAbility 
{
    public GameObject frostCastObject; 
    public TornadoController tornadoPrefab;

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
            UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED ICE TORNADO!", c.rpgCharacter.name));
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

        // Reset so the next summon waits for a fresh raise.
        c.fireRainSummoned = false;

        float time = 0;
        if (!network && !c.isDead)
        {
            object[] data = new object[] { LevelManager.inst._characters.IndexOf(c) };
            // Uses the prefab's own rotation, not the caster's facing.
            PhotonNetwork.Instantiate(tornadoPrefab.gameObject.name, _transform.position, tornadoPrefab.transform.rotation, 0, data);

            c.invulnerable = false;
            OnFinishedAbility();
        }
    }
}

/*
 * Picks a random hint for a character from a configured list, recording the indices it has used so
 * hints cycle before repeating, and keeps this object alive across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class HintManager : MonoBehaviour
{
    public static HintManager inst = null;

    public Hint[] hints;

    void Awake()
    {
        inst = this;
        DontDestroyOnLoad(gameObject);
    }

    int numberOfHints = 2;
    List<int> hintsDeployed = new List<int>();


   public string GetHint(Character c)
    {
        int id = Random.Range(0, hints.Length);

        // Once every index has been used, the record resets and a new cycle begins.
        if (hintsDeployed.Count == hints.Length)
        {
            hintsDeployed = new List<int>();
        }

        int tries = 0;
        while (hintsDeployed.Contains(id) && hints[id].IsValid(GM.theCharacter) && tries < hints.Length)
        {
            id = Random.Range(0, hints.Length);
            tries++;

            if (!hints[id].IsValid(GM.theCharacter))
            {
                hintsDeployed.Add(id);
            }

            if (hintsDeployed.Count == hints.Length)
            {
                return GetHint(c);
            }
        }

        hintsDeployed.Add(id);

        // An invalid pick is still recorded as used before picking again recursively; '*' in hint
        // text becomes a line break.
        if (!hints[id].IsValid(c))
        {
            return (GetHint(c));
        }

        string s = hints[id].GetHint(c);
        return s.Replace('*', '\n');
    }
}

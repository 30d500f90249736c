/*
 * Holds a stats group's heading, icon, background and item rows; on Awake it turns the first item
 * into a heading labelled TESTING.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStatsGroup : MonoBehaviour
{
    public GameObject root;

    [InspectorNoteAttribute("Stat Group", "")]
    public bool noteHeading;
    public UILabel heading;
    public UITexture icon;
    public UIWidget back;

    [InspectorNoteAttribute("Stats Contents", "")]
    public bool noteDetails;
    public List<UIStatsItem> statItems = new List<UIStatsItem>();

    void Awake()
    {
        // Needs at least one item in the list, or indexing throws ArgumentOutOfRangeException.
        statItems[0].SetHeading("TESTING");
    }
}

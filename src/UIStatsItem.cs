/*
 * Shows one stats row in one of three layouts: heading, details or total. Each Set method fills
 * that layout's labels, activates its root, deactivates the other two, and records the layout in
 * type. The last call therefore decides what the row shows.
 */
using UnityEngine;

public class UIStatsItem : MonoBehaviour
{
    /// <summary>
    /// Starts as Details before any Set call and then mirrors the most recent one.
    /// </summary>
    public StatDisplayType type = StatDisplayType.Details;

    public GameObject root;

    [InspectorNoteAttribute("Stat Heading", "")]
    public bool noteHeading;
    public GameObject rootHeading;
    public UILabel descHeading;


    [InspectorNoteAttribute("Stat Details", "")]
    public bool noteDetails;
    public GameObject rootDetails;
    public UILabel descDetails;
    public UILabel valDetails;
    public UILabel percDetails;

    [InspectorNoteAttribute("Stat Total", "")]
    public bool noteTotal;
    public GameObject rootTotal;
    public UILabel descTotal;
    public UILabel valTotal;

    public void SetHeading(string txt)
    {
        descHeading.text = txt;

        rootHeading.SetActive(true);
        rootDetails.SetActive(false);
        rootTotal.SetActive(false);

        type = StatDisplayType.Heading;
    }

    /// <summary>
    /// A negative per, including the default -1, hides the percentage label.
    /// </summary>
    public void SetDetails(string txt, float val, float per = -1f)
    {
        descDetails.text = txt;
        // Uses the default float formatting of the current culture.
        valDetails.text = val.ToString();

        if (per < 0f)
        {
            percDetails.cachedGameObject.SetActive(false);
        }
        else
        {
            // Expects per already as a percentage with one decimal, e.g. 12.34 shows as 12.3% and
            // 0.5 as 0.5%.
            percDetails.text = string.Format("{0:0.0}%", per);
            percDetails.cachedGameObject.SetActive(true);
        }

        rootHeading.SetActive(false);
        rootDetails.SetActive(true);
        rootTotal.SetActive(false);

        type = StatDisplayType.Details;
    }

    public void SetTotal(string txt, float val)
    {
        descTotal.text = txt;
        valTotal.text = val.ToString();

        rootHeading.SetActive(false);
        rootDetails.SetActive(false);
        rootTotal.SetActive(true);

        type = StatDisplayType.Total;
    }
}

/*
 * Singleton HUD, hidden on Awake, that each frame writes DragonController's damage dealt and time
 * survived into labels once the controller exists.
 */
using UnityEngine;

public class UIDragonDisplay : MonoBehaviour {
    public static UIDragonDisplay inst = null;

    public UILabel damageLabel;
    public UILabel timeLabel;
    public GameObject _root;

    void Awake()
    {
        inst = this;
        Toggle(false);
    }

	void Start () {
	
	}

    public void Toggle(bool state)
    {
        if (_root != null)
        {
            _root.SetActive(state);
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (GM.isQuitting)
            return;
        if (DragonController.inst == null)
            return;

        // Damage is rounded to a whole number.
        damageLabel.text = string.Format("{0}", Mathf.RoundToInt((float)DragonController.inst.damageDealt));
        timeLabel.text = FormatTime((float)DragonController.inst.timeSurvived);
	}

    public string FormatTime(float time)
    {

        // Example: 3725 s shows as 01:02:05. Hours exclude whole days, so 90000 s shows as
        // 01:00:00.
        System.TimeSpan t = System.TimeSpan.FromSeconds(time);
        return string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
    }

	
}

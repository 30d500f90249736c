/*
 * Shows up to two checkpoint health panels, one per split-screen side, each picked by id from the
 * parallel arrays. Show toggles a panel and can start a countdown coroutine that hides it when a
 * shared timer runs out. UpdateDetails writes the health text and bar, swaps the message when
 * health hits zero, and reopens the panel if it is hidden. While the component is enabled, the
 * panels move whenever CameraManager raises its split-screen event.
 */
using UnityEngine;
using System.Collections;

public class UICheckpoint : MonoBehaviour
{
    public static UICheckpoint inst;

    public GameObject[] root;
    public Transform[] rootT;
    public UISlider[] healthBars;
    public UILabel[] healthAmount;
    public GameObject[] healthRoot;
    public UILabel[] healthMessage;

    float showTimer = 0f;

    void Awake()
    {
        inst = this;
    }

    void OnEnable()
    {
        CameraManager.onSplitScreenSwitch += OnChangedSplitScreen;
    }

    void OnDisable()
    {
        CameraManager.onSplitScreenSwitch -= OnChangedSplitScreen;
    }

    public void OnChangedSplitScreen()
    {
        // In split screen, panel 0 sits a quarter of the screen width to the left and panel 1 a
        // quarter to the right, e.g. -480 and 480 at 1920 wide. Otherwise only panel 0 is moved
        // back to centre.
        if (CameraManager.inst != null && CameraManager.inst.isSplitscreen)
        {
            rootT[0].localPosition = new Vector3(-Screen.width / 4, 0f, 0f);
            rootT[1].localPosition = new Vector3(Screen.width / 4, 0f, 0f);
        }
        else
        {
            rootT[0].localPosition = Vector3.zero;
        }
    }

    public void Show(bool state, int id = 0, float timer = 0f)
    {
        if (state)
            OnChangedSplitScreen();
        NGUITools.SetActive(root[id], state);
        if (state && timer > 0f)
        {
            // A pending countdown is extended; otherwise a new countdown starts.
            if (showTimer > 0f)
            {
                showTimer += timer;
            }
            else
            {
                showTimer = timer;
                StartCoroutine(Countdown(id));
            }
        }
    }

    public void Shutdown()
    {
        NGUITools.SetActive(root[0], false);
        NGUITools.SetActive(root[1], false);
    }

    /// <summary>
    /// Hides only the id it was started with, once the shared showTimer reaches zero.
    /// </summary>
    IEnumerator Countdown(int id)
    {
        while (showTimer > 0f)
        {
            showTimer -= Time.deltaTime;
            yield return null;
        }
        Show(false, id);
    }

    public void UpdateDetails(int id, float health, float start)
    {
        // The format rounds to whole numbers: 37.6 health of 100 shows 38/100, while the bar gets
        // the exact 0.376.
        healthAmount[id].text = string.Format("{0:0}/{1:0}", health, start);
        healthBars[id].value = health / start;

        // The message and root visibility change only on a transition, tested against healthRoot's
        // own active state, so repeated calls at zero health do nothing more.
        if (health == 0f && healthRoot[id].activeSelf)
        {
            NGUITools.SetActive(healthRoot[id], false);
            healthMessage[id].text = "HEALTH REGEN DEPLETED";
            healthBars[id].value = 0f;
        }
        else if (health > 0f && !healthRoot[id].activeSelf)
        {
            NGUITools.SetActive(healthRoot[id], true);
            healthMessage[id].text = "AVAILABLE HEALTH";
        }

        if (!root[id].activeSelf)
            Show(true, id);

        // Adding this frame's deltaTime cancels one frame of the Countdown's subtraction, so a
        // panel that gets an update every frame does not time out.
        if (showTimer > 0f)
        {
            showTimer += Time.deltaTime;
        }
    }
}

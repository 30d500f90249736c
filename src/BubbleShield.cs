/*
 * Timed shield visual that scrolls its texture each frame and raises its light toward 3 while
 * duration counts down. Then it shrinks once, fades the light quickly and destroys itself half a
 * second later.
 */
using UnityEngine;

public class BubbleShield : MonoBehaviour
{
    public float duration = 10f;
    public Transform _transform;
    public Renderer _visual;
    public Light _light;
    private float timeleft;
    private bool destroy;
    private Vector2 offSet = Vector2.zero;

    private void Start()
    {
        timeleft = duration;
        _transform.localScale = Vector3.one;
        // Bubble Shield Anim
        _transform.scaleTo(1f, 6f, false);
    }

    private void Update()
    {
        offSet.x += Time.deltaTime * 0.33f;
        _visual.material.SetTextureOffset("_MainTex", offSet);

        if (timeleft > 0)
        {
            _light.intensity = Mathf.Clamp(_light.intensity + Time.deltaTime, 0, 3);
            timeleft -= Time.deltaTime;
        }else
        {
            // This branch runs every frame until the object is gone; the destroy flag makes the
            // shrink tween and the Destroy call happen only once.
            if (!destroy)
            {
                destroy = true;
                _transform.scaleTo(0.5f, 0f, false);
                Destroy(gameObject, 0.5f);
            }
            _light.intensity = Mathf.Clamp(_light.intensity - Time.deltaTime* 5, 0, 3);
        }
    }
}

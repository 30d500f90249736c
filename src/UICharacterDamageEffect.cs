/*
 * Shows one timed effect indicator: each UpdateEffect call writes the rounded remaining time and
 * fetches the colours for the effect type. The first call after TurnOff shows the root at full
 * height 42, and later calls shrink the outline to 42 times percentage.
 */
using UnityEngine;

public class UICharacterDamageEffect : MonoBehaviour
{
    public GameObject root;

    public UISprite background;
    public UISprite outline;

    public UILabel timer;

    bool isSet = false;

    Color backColor;
    Color outlineColor;

    public void UpdateEffect( int type, float time, float percentage )
    {
        timer.text = string.Format( "{0:0}", time );

        ItemProgressManager.inst.GetEffectColor( (EffectType)type, out backColor, out outlineColor );

        if( !isSet )
        {
            isSet = true;
            background.color = backColor;
            outline.color = outlineColor;
            outline.height = 42;
            NGUITools.SetActive( root, true );
        }
        else
        {
            if( percentage > 0 )
            {
                // For example, 0.5 gives height 21, while zero or negative percentages keep the
                // last height and colours.
                outline.height = Mathf.RoundToInt( 42 * percentage );
                background.color = backColor;
                outline.color = outlineColor;
            }
        }
    }

    public void TurnOff()
    {
        NGUITools.SetActive( root, false );
        isSet = false;
    }
}

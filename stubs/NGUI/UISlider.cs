// Stand-in for NGUI (UISlider): a progress bar the player can drag; no dragging is simulated.
public class UISlider : UIProgressBar
{
	public float sliderValue { get { return value; } set { this.value = value; } }
}

// Stand-in for NGUI (UIScrollBar): a slider that shows a scroll view's position; draws nothing.
public class UIScrollBar : UISlider
{
}

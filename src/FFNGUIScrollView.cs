/// <summary>
/// The game's scroll view. m_BoundsOverAllowance is how far the content may go past its ends, so that an end
/// tile can be centred; nothing here holds the content within bounds, so the allowance is only kept.
/// </summary>
public class FFNGUIScrollView : UIScrollView
{
	public float m_BoundsOverAllowance;
}

/// <summary>
/// State of a scroll-list element. E_NORMAL comes first, so it is the default and the only
/// clickable state (IScrollBoxItem.Clickable).
/// </summary>
public enum EScrollListElementState
{
	E_NORMAL,
	E_ACTIVE,
	E_DISABLED
}

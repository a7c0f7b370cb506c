namespace Garravel
{
	/// <summary>
	/// The PopupManager shows a lower value first; popups of one priority keep their queue order.
	/// </summary>
	public enum PopupPriority
	{
		Normal
	}
}

namespace Garravel
{
	/// <summary>
	/// Where a popup is on its way through the PopupManager: New or Closed, Queued, Showing,
	/// Showed, Hideing (back to Queued), Closed.
	/// </summary>
	public enum PopupState
	{
		New,
		Queued,
		Showing,
		Showed,
		Hideing,
		Closed
	}
}

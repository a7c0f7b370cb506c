/// <summary>
/// Data handed to a popup; InfoPopup reads its info property.
/// </summary>
public class PopupData<T>
{
	public T info { get; private set; }

	public PopupData(T info)
	{
		this.info = info;
	}
}

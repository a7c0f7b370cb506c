namespace Garravel
{
	/// <summary>
	/// A field of this type holds nothing: it marks the start of a group of settings in the inspector.
	/// </summary>
	[System.Serializable]
	public class UnityEditorSpacer
	{
	}
}

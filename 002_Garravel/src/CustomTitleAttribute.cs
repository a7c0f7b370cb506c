using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Gives a field a title and a tooltip in the inspector.
	/// </summary>
	public class CustomTitleAttribute : PropertyAttribute
	{
		public CustomTitleAttribute(string customTitle, string customTooltip)
		{
		}
	}
}

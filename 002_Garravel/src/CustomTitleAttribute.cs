using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Gives a field a title and a tooltip in the inspector.
	/// </summary>
	public class CustomTitleAttribute : PropertyAttribute
	{
		public readonly string customTitle;
		public readonly string customTooltip;

		public CustomTitleAttribute(string customTitle, string customTooltip)
		{
			this.customTitle = customTitle;
			this.customTooltip = customTooltip;
		}
	}
}

/*
 * Attribute carrying only a tooltip text; Conditional keeps its uses only where UNITY_EDITOR is
 * defined.
 */
using System.Diagnostics;

namespace Garravel
{
	[Conditional("UNITY_EDITOR")]
	public class CustomTooltipAttribute : CustomTitleAttribute
	{
		public CustomTooltipAttribute(string customTooltip) : base(null, customTooltip)
		{
		}
	}
}

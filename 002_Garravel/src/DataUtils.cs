using System;

namespace Garravel
{
	/// <summary>
	/// Conversions and calls that do not throw on bad or missing input.
	/// </summary>
	public static class DataUtils
	{
		/// <summary>
		/// A number text as a byte, clamped to 0..255; text that is no number gives 0.
		/// </summary>
		public static byte SafeToByte(string value)
		{
			float number;
			if (!float.TryParse(value.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
			{
				return 0;
			}
			return (byte)Math.Max(0, Math.Min(255, Math.Round(number)));
		}

		/// <summary>
		/// Calls the action when there is one.
		/// </summary>
		public static void SafeCall<T>(Action<T> action, T argument)
		{
			if (action != null)
			{
				action(argument);
			}
		}
	}
}

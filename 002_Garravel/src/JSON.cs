using System.Text.Encodings.Web;
using System.Text.Json;

namespace Garravel
{
	/// <summary>
	/// Writes plain values (dictionaries, lists, arrays, strings, numbers, bools) as JSON text.
	/// </summary>
	public static class JSON
	{
		public static string Encode(object value, bool prettyPrint, bool escapeNonAscii)
		{
			JsonSerializerOptions options = new JsonSerializerOptions
			{
				WriteIndented = prettyPrint,
				Encoder = escapeNonAscii ? JavaScriptEncoder.Default : JavaScriptEncoder.UnsafeRelaxedJsonEscaping
			};
			return JsonSerializer.Serialize(value, options);
		}
	}
}

/*
 * Derives a status from a finished WWW request: 200 with no error, otherwise the first number in
 * the error text, else -1.
 */
using UnityEngine;
using System.Text.RegularExpressions;

namespace Garravel
{
	public static class WWWExtensions
	{
		public static int GetStatusCode(this WWW webRequest)
		{
			if (webRequest.isDone)
			{
				string error = webRequest.error;
				if (string.IsNullOrEmpty(error))
					return HTTPStatusCode.OK;
				
				int status;
				// Takes the first digit run, so "404 Not Found" gives 404; a number too big for
				// int fails TryParse and falls through to -1.
				Match m = Regex.Match(error, "([0-9]+)");
				if (m.Success && int.TryParse(m.Groups[1].Value, out status))
					return status;
			}
			return HTTPStatusCode.INTERNAL_ERROR;
		}
	}
}

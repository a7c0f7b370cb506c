/*
 * Status constants; INTERNAL_ERROR is -1, outside the HTTP range, so it never clashes with a real
 * code.
 */
namespace Garravel
{
	public static class HTTPStatusCode
	{
		public const int INTERNAL_ERROR = -1;
		public const int OK = 200;
	}
}

/*
 * Values are distinct powers of two, so they combine and test as bit masks.
 */
namespace Garravel
{
	public enum LogPriority
	{
		Assert = 1,
		Exception = 2,
		Error = 4,
		Warning = 8,
		Info = 16,
		Debug = 32,
		Verbose = 64
	}
}

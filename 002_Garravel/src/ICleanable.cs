/*
 * Contract with a single parameterless Cleanup method for implementers.
 */
namespace Garravel
{
	public interface ICleanable
	{
		void Cleanup();
	}
}

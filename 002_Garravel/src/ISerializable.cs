/*
 * Contract for types that produce their serialized form as an object.
 */
namespace Garravel
{
	public interface ISerializable
	{
		object Serialize();
	}
}

namespace Garravel
{
	/// <summary>
	/// The atlas an ISprite takes its named sprite from.
	/// </summary>
	public interface IAtlas
	{
	}
}

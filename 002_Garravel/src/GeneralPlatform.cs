/*
 * Platform categories, where Any (-1) is distinct from Unknown (0), the default value.
 */
namespace Garravel
{
	public enum GeneralPlatform
	{
		Any = -1,
		Unknown		= 0,
		
		Android     = 1,
		iOS         = 2,
		Standalone  = 3,
		WebPlayer   = 4,
		WebGL       = 5
	}
}

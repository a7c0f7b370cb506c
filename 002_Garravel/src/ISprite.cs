/*
 * Colored widget contract adding size, sprite name, atlas and collider auto-resize.
 */
using UnityEngine;

namespace Garravel
{
	public interface ISprite : IColorWidget
	{
		int width { get; set; }
		int height { get; set; }
		string spriteName { get; set; }
		IAtlas iatlas { get; set; }
		bool AutoResizeBoxCollider { get; set; }
	}
}

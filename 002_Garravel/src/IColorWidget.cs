/*
 * Widget contract extended with a readable and writable Unity Color.
 */
using UnityEngine;

namespace Garravel
{
	public interface IColorWidget : IWidget
	{
		Color color { get; set; }
	}
}

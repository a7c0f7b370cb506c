/*
 * Base widget contract exposing its Unity objects, alpha, depth and refresh methods.
 */
using UnityEngine;

namespace Garravel
{
	public interface IWidget
	{
		GameObject gameObject { get; }
		Transform transform { get; }
		float alpha { get; set; }
		int depth { get; set; }

		void MakePixelPerfect();
		void MarkAsChanged();
	}
}

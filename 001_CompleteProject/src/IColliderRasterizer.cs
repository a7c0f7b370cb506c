using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes the pixels a shape covers and gives back the closed outlines around them.
/// </summary>
public interface IColliderRasterizer
{
	void OnAwake(int width, int height, int region, bool useRegions);

	void BeforeFirstRender();

	void RenderPixel(int x, int y);

	void AfterCreateColliders(List<List<Vector3>> linePoints);
}

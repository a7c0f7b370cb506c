/*
 * Line drawing settings for a pen: color, material, physics material, thickness and distance, plus
 * shared prefab names for plain and textured lines.
 */
using UnityEngine;


public class LinePropertis {

    public static string LINE_RENDERER_PREFAB_NAME = "DrawLineGo";
    public static string TEXTURE_LINE_RENDERER_PREFAB_NAME = "DrawLineTextureGO";

	public Color lineColor;
	public Material lineMaterial;
	public PhysicsMaterial2D linePhysicsMaterial;
	public float lineThickness;
	public float distance;
	public string penName;
    public string prefabName;
}

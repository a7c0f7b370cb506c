/*
 * Builds a pen's drawing settings from its JSON behavior object: a solid line color, an optional
 * palette of RGBA colors, sprite and material names, radius, spacing and UV scale. Fields read by
 * ref keep their initializer values when the key is absent, so colorsArrayOffset stays 7.73 and
 * the sprite names stay empty. isRainbow and the random-radius fields are not read here.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Garravel;

public class PenBehavior  {

    public Color32[] colorsArray;
    public string startSpriteName = string.Empty;
    public string endSpriteName = string.Empty;
    public string spriteName = string.Empty;
    public string roundSpriteName = string.Empty;

    public string dotName = string.Empty;

    public float colorsArrayOffset = 7.73f;
    public Color lineColor;
    public int uvxScale=1;
    
    public float radius;
    public float offset;
    
    public string materialName;
    
    public bool isRainbow = false;

    public bool randomRadius;
    public float minRadius;
    public float maxRadius;

    public PenBehavior (JSONObject initialObject)
    {
        string lineColorString = string.Empty;
        initialObject.GetField(ref lineColorString, "color", null);
        // The color string holds components from 0 to 255, scaled to 0 to 1 with alpha forced to
        // 1; "255,128,0" gives roughly (1, 0.5, 0, 1).
        if(!string.IsNullOrEmpty(lineColorString))
        {
            string[] lineColorParts = lineColorString.Split(new char[]{','}); 
            lineColor = new Color(float.Parse(lineColorParts[0])/255f, float.Parse(lineColorParts[1])/255f, float.Parse(lineColorParts[2])/255f, 1f);
        }
        
        JSONObject colorsJson = initialObject.GetField("colorsArray");
        // Without a colorsArray key the palette stays null.
        if(colorsJson != null)
        {
            colorsArray = new Color32[colorsJson.Count];
            for(int i = 0; i< colorsJson.Count; i++)
            {
                // Each entry must have four comma-separated parts (red, green, blue and alpha),
                // since indexes 0 to 3 are read.
                string[] colorParts = colorsJson[i].str.Split(new char[]{','});
                colorsArray[i] = new Color32(DataUtils.SafeToByte(colorParts[0]), 
                                             DataUtils.SafeToByte(colorParts[1]), 
                                             DataUtils.SafeToByte(colorParts[2]), 
                                             DataUtils.SafeToByte(colorParts[3]));
            }
            
        }
        
        initialObject.GetField(ref this.colorsArrayOffset, "colorsArrayOffset", null);
        initialObject.GetField(ref radius, "radius", null);
        initialObject.GetField(ref materialName, "material", null);
        initialObject.GetField(ref this.startSpriteName, "startSprite", null);
        initialObject.GetField(ref this.spriteName, "sprite", null);
        initialObject.GetField(ref this.endSpriteName, "endSprite", null);
        initialObject.GetField(ref this.roundSpriteName, "roundSprite", null);
        initialObject.GetField(ref this.uvxScale, "lineUVXScale", null);
        // The JSON key "distance" fills offset.
        initialObject.GetField(ref this.offset, "distance", null);
        
        initialObject.GetField(ref this.dotName, "dot", null);
    }
}

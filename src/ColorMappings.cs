/*
 * An asset listing color-to-bubble-type entries, each also carrying a burst gradient, sprite name
 * and texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorMappings : ScriptableObject 
{
	public List<ColorToBubbleType> mappings;
}

[System.Serializable]
public class ColorToBubbleType
{
	public Color color;
	public int bubbleType;

    public Gradient bubbleBurstFXGradient;

    public string sprite;
    public Texture2D texture;


}

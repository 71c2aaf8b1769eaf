using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A textured line through Points, drawn as a UI graphic (the map's links between locations).
/// </summary>
public class UILine : MaskableGraphic
{
    public Texture texture;
    public float LineThickness = 2;
    public Vector2[] Points;
}

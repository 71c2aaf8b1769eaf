/*
 * Inspector-editable pairing of a material with a retro texture and a normal texture.
 */
using UnityEngine;

[System.Serializable]
public class BBRetroMaterialSet {
    public Material materialToChange;
    public Texture retroTexture;
    public Texture normalTexture;
}

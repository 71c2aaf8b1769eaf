/*
 * Source formats for sprite asset import; TexturePacker is the only one besides None.
 */
using UnityEngine;


namespace TMPro.SpriteAssetUtilities
{

    public enum SpriteAssetImportFormats
    {
        None,
        TexturePacker
    }
}

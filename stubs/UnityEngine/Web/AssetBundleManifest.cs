// Stands in for UnityEngine.AssetBundleManifest. In the stand-in's format it is a file named
// AssetBundleManifest.manifest inside a bundle; its content is not read, as src/ asks the manifest nothing.
namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
    }
}

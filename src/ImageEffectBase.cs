using UnityEngine;

/// <summary>
/// Base of the camera image effects; BBLightningEffect flickers one by enabling it.
/// </summary>
public class ImageEffectBase : MonoBehaviour
{
}

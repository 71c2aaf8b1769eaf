using UnityEngine;

/// <summary>
/// Fader slot of the bookmark and go-back buttons; nothing drives it from code.
/// </summary>
public class BBSimpleFader : MonoBehaviour
{
}

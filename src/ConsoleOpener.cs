using UnityEngine;

/// <summary>
/// Empty component; it holds no state or behaviour.
/// </summary>
public class ConsoleOpener : MonoBehaviour
{
	
}

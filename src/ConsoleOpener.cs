using UnityEngine;

/// <summary>
/// Shows the old console when the backquote key goes up and hides it when the console closes itself.
/// </summary>
public class ConsoleOpener : MonoBehaviour
{
	public GameObject console;

	void Start()
	{
		BBNotificationServer.instance.addObserver(gameObject, "BBBackquoteButtonPressed");
		BBNotificationServer.instance.addObserver(gameObject, "BBSlideOutConsole");
	}

	void BBBackquoteButtonPressed()
	{
		console.SetActive(true);
	}

	void BBSlideOutConsole()
	{
		console.SetActive(false);
	}
}

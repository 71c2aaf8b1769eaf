/*
 * A GUI button at the inherited placement; when clicked, it sends the message name to target,
 * which defaults to the button's own GameObject.
 */
using UnityEngine;

public class BBGUIButton : BBGUIWidget {
	public	GameObject	target;
	public	string		buttonLabel = "Add Link";
	public	string		message = "buttonDidPress";
	
	// Use this for initialization
	void Start () {
	
		if (target == null)
		{
			target = gameObject;
		}
	}
	

	
	void OnGUI()
	{
		if (GUI.Button(placementRect(), buttonLabel))
		{
			if (target == null)
			{
				return;
			}
			
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
	
}

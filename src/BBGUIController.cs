/*
 * Singleton that holds a GUISkin: instance finds and caches the BBGUIController in the scene, and
 * setSkin applies that skin to GUI drawing.
 */
using UnityEngine;

public class BBGUIController : MonoBehaviour {
	public	GUISkin		skin;

	// singleton object that holds my gui skin.

	private	static BBGUIController		sharedInstance = null;
	
	public	static BBGUIController instance
	{
		get {
			if (sharedInstance == null)
			{
				sharedInstance = FindObjectOfType(typeof(BBGUIController)) as BBGUIController;
				// If no controller is found, this only logs; sharedInstance stays null and the
				// search repeats on the next access.
				if (sharedInstance == null)
				{
					Debug.Log("Could not locate a BBGUIController object. You have to have exactly one BBGUIController in the scene.");
				}
			}
			
			return sharedInstance;
		}
	}
	
	public static void setSkin()
	{
		
		GUI.skin = instance.skin;
	}
	


}

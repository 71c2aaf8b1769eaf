/*
 * Base class for widgets placed on screen: widgetRect's x and y are fractions of the screen size,
 * while width and height stay in pixels.
 */
using UnityEngine;

public class BBGUIWidget : MonoBehaviour {
	public	Rect	widgetRect = new Rect(0.1f, 0.1f, 100, 50);

	public virtual Rect placementRect()
	{
		Rect result = widgetRect;
		
		result.x *= Screen.width;
		result.y *= Screen.height;
		
		return result;
	
	}

}

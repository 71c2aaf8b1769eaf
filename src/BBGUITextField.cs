/*
 * Draws an editable text area inside a framing box, with a tab on the right that shows metaInfo.
 * Its placement scales both position and size by the screen dimensions, and the height grows to
 * fit the text.
 */
using UnityEngine;

public class BBGUITextField : BBGUIWidget {
	public	string	stringContents;
	public	string	metaInfo = "parabreak";
	
	float			tabWidth = 80;
	float			border = 2;
	
	void OnGUI()
	{
		BBGUIController.setSkin();
		
		Rect placement = placementRect();
		
		Rect boxPlacement = placement;
		
		
		boxPlacement.x -= border;
		boxPlacement.y -= border;
		// The box extends tabWidth to the right to hold the tab, and by border above, below and to
		// the left.
		boxPlacement.width += tabWidth;
		boxPlacement.height += border + border;
		GUI.Box(boxPlacement, string.Empty);
		
		
		stringContents = GUI.TextArea(placement, stringContents);
		
		// Moves to the tab area inside the box's right edge, inset by border and matching the text
		// area's height.
		boxPlacement.x += boxPlacement.width - tabWidth;
		boxPlacement.x += border;
		boxPlacement.y = placement.y;
		boxPlacement.height = placement.height;
		boxPlacement.width = tabWidth - border - border;
		
		GUIStyle style = GUI.skin.GetStyle("Label");
		// Changes the skin's shared Label style, which stays centred afterward.
		style.alignment = TextAnchor.UpperCenter;
		
		GUI.Label(boxPlacement, metaInfo);
	}
	
	public override Rect placementRect ()
	{
		Rect result = widgetRect;
		
		
		
		// Unlike the base class, width and height are also fractions of the screen: a width of 0.5
		// on an 800-wide screen gives 400.
		result.x *= Screen.width;
		result.y *= Screen.height;
		result.width *= Screen.width;
		result.height *= Screen.height;
		
		float minTextHeight = GUI.skin.textArea.CalcHeight(new GUIContent(stringContents), result.width);
		if (minTextHeight > result.height)
		{
			result.height = minTextHeight;
		}
		
		return result;
	}

}

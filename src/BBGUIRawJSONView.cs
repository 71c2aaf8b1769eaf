/*
 * Shows the linked section editor's content as raw JSON in a scrollable text area docked to the
 * bottom of the screen.
 */
using UnityEngine;

public class BBGUIRawJSONView : MonoBehaviour
{
	public	BBGUISectionEditor		editor;
	
	public	float					left = 10;
	
	public	float					height = 400;
	
	
	Vector2 scrollViewVector = Vector2.zero;
	
	void OnGUI()
	{
		BBGUIController.setSkin ();
		
		float width = Screen.width;
		Rect viewRect = new Rect (left, Screen.height - height, width - left - 10, height - 10);
		
		Rect scrollAreaRect = viewRect;
		
		
		string rawContents = editor.rawJSON ();
		
		scrollAreaRect.width -= 20;
		// The content height is measured from the text at a width 20 pixels narrower than the
		// view, which leaves room for the vertical scrollbar.
		scrollAreaRect.height = GUI.skin.textArea.CalcHeight(new GUIContent(rawContents), scrollAreaRect.width);
		
		scrollViewVector = GUI.BeginScrollView (viewRect, scrollViewVector, scrollAreaRect);
		GUI.TextArea (scrollAreaRect, rawContents);
		GUI.EndScrollView ();
	}
	
	
	
	
}

/*
 * Holds one content chunk. For text chunks it draws an auto-sized text area and marks itself dirty
 * when an edit leaves a newline in the text; any other chunk type draws nothing and reports a
 * height of 2.
 */
using UnityEngine;
using System.Collections;

// handles the guts of a single chunk of content.
public class BBGUITagEditor : MonoBehaviour
{
	// editing area...
	public	Rect placement = new Rect(10, 30, 100, 30);
	
	public	Hashtable	theTag;
	
	public	string		contents;
	
	/// <summary>
	/// Set while drawing, so that the section editor can stack editors vertically.
	/// </summary>
	public 	float		height;
	
	/// <summary>
	/// Set when a changed text contains a newline; cleared by setTag and by the section editor
	/// after it splits the text.
	/// </summary>
	public	bool		dirty;
	
	
	bool isText;
	
	public void setTag(Hashtable aTagTable)
	{
		theTag = aTagTable;
		
		dirty = false;
		isText = false;
		
		string theTagType = theTag["type"] as string;
		
		if (theTagType == "text")
		{
			isText = true;
			contents = theTag["value"] as string;
			return;
		}
	}
	
	// draws all the controls to edit a hashtable, based on the hashtable type.
	
	public void drawGUI(Rect placement)
	{
		if (isText == true)
		{
			drawTextGUI(placement);
			return;
		}
		
		height = 2;
		
	}
	
	public void drawTextGUI(Rect placement)
	{
		
		
		// The height follows the wrapped height of the text at the given width, with a minimum of
		// 10 pixels.
		height = GUI.skin.textArea.CalcHeight(new GUIContent(contents), placement.width);
		
		if (height < 10)
		{
			height = 10;
		}
		
		placement.height = height;
		
		if (contents == null)
		{
			contents = string.Empty;
		}
		string oldValue = contents;
		string newValue = GUI.TextArea(placement, contents);
		
		if (newValue != oldValue)
		{
			if (newValue.Contains("\n"))
			      {
			      	dirty = true;
			      }
		}
		contents = newValue;
		
	}
		
		
	
	
	
	
}

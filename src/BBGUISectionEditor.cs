/*
 * Edits one book section as a vertical list of tag editors, one per content chunk hashtable.
 * changeToSection saves the current section, returns every editor to a pool, loads the new
 * section's tokens and gives each one a pooled or newly made editor. A coroutine checks every
 * quarter second for an editor marked dirty and splits that editor's text at newlines into new
 * text editors placed after it. saveCurrentSection writes the editors' tags back into the book's
 * master table, reparses the section and saves the book; it also runs when the component is
 * disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// handles all the hard work in the BBGUI editor
public class BBGUISectionEditor : MonoBehaviour
{
	Book						theBook;
	BBSection					theSection;
	
	
	public GameObject			tagEditorPrefab;
	
	public int					sectionID = 1;
	
	ArrayList 					tagEditors = new ArrayList();
	ArrayList					tagEditorPool = new ArrayList();
	
	ArrayList					contentChunks = new ArrayList(); // all the hashtables that we got from book, with any changes.
	ArrayList					tags = new ArrayList(); // all the hashtables that we'll need to save at the end.

	bool						doCheckForReparse = true;
	
	
	
	
	public string rawJSON()
	{
		// Encodes the chunks and puts a newline after each "}," so that each chunk starts on its
		// own line; the second Replace turns each backslash-backslash-n sequence into backslash-n.
		string rawString = BBJSONParser.JsonEncode(contentChunks, false);
		string cleanString = rawString.Replace("},", "},\n").Replace(@"\\n", @"\n");
		
		return cleanString;
	}
	
	
	void Start ()
	{
		theBook = BBGameController.instance.book;
		
		if (theBook == null)
		{
			// With no loaded book, a new one is made from the game controller's book prefix and
			// stored back on the controller.
			theBook = new Book(BBGameController.GetBookPrefix(), false);
			BBGameController.instance.book = theBook;
		}

		theBook.SaveBookToPersistentStorage();
		
		// Loads section 1; at this point there are no editors, so the save inside changeToSection
		// returns early.
		changeToSection(1);
		StartCoroutine( checkForReparse());
	}
	
	void OnGUI()
	{
		// Editors stack downward from (80, 100), each moved down by the height the previous one
		// computed while it was drawn.
		Rect placement = new Rect(80, 100, 500, 500);
		foreach(BBGUITagEditor editor in tagEditors)
		{
			
			editor.drawGUI(placement);
			placement.y += editor.height;

		}
		
	}
	
	IEnumerator checkForReparse()
	{
		doCheckForReparse = true;
		int index = 0;
		
		while (doCheckForReparse)
		{
			index = 0;
			// At most one dirty editor is reparsed per tick; the break stops the scan because
			// inserting editors shifts the indexes.
			while (index < tagEditors.Count)
			{
				BBGUITagEditor thisEditor = tagEditors[index] as BBGUITagEditor;
				if (thisEditor.dirty == true)
				{
					reparseEditor(index);
					break;
				}
			
				index += 1;
			}
			
			yield return new WaitForSeconds(0.25f);
		}
		
		
		
	}
	
	public void reparseEditor(int index)
	{
		Debug.Log("reparse! " + index);
		BBGUITagEditor thisEditor = tagEditors[index] as BBGUITagEditor;
		
		string theText = thisEditor.contents;
		
		// For example, "a\nb\nc" splits into three parts: this editor keeps "a", and two new text
		// editors get "b" and "c".
		string[] splits = theText.Split( new char[] {'\n'});
		
		
		// Returns without clearing dirty when the text has no newline to split on.
		if (splits.Length < 2)
		{
			// did not split!
			return;
		}
		
		thisEditor.contents = splits[0];
		thisEditor.dirty = false;
		int splitIndex = 1;
		for (splitIndex = 1; splitIndex < splits.Length; splitIndex++)
		{
			// getNextTagEditor appends the editor to the end of tagEditors, so it is moved from
			// there to just after the previous one.
			BBGUITagEditor newEditor = getNextTagEditor();
			Hashtable newTag = new Hashtable();
			newTag["type"] = "text";
			newTag["value"] = splits[splitIndex];
			
			newEditor.setTag(newTag);
			
			// Pre-increments the index so each new editor follows the previous one.
			tagEditors.Remove(newEditor);
			tagEditors.Insert(index += 1, newEditor);
		}
		
	}
	

	
	public void saveCurrentSection()
	{
		// With no editors, nothing is written and the stored section is left unchanged.
		if (tagEditors.Count == 0)
		{
			return;
		}
		
		ArrayList chunks = new ArrayList();
		foreach (BBGUITagEditor editor in tagEditors)
		{
			// Only text tags take their value from the edited contents; other tags are saved
			// exactly as they were loaded.
			if (editor.theTag["type"] as string == "text")
			{
				editor.theTag["value"] = editor.contents;
			}
			chunks.Add(editor.theTag);
		}
		// contentChunks mirrors what was saved, so rawJSON shows the edited content.
		contentChunks.Clear();
		contentChunks.AddRange(chunks);
		
		// Stored under "section_" plus the ID, for example section_12.
		theBook.masterTable["section_" + sectionID] = chunks;
		BBSection section = theBook.sectionWithID(sectionID);
		section.reparseContent(chunks, section.filters);
		BBNotificationServer.instance.postNotification("BBUpdateFont");
		theBook.SaveBookToPersistentStorage();
	}
	
	void OnDisable()
	{
		saveCurrentSection();
	}
	
	public void clearTagEditors()
	{
		// Editors are pooled instead of destroyed, and every pooled editor is deactivated.
		tagEditorPool.AddRange(tagEditors);
		tagEditors.Clear();
		
		foreach(BBGUITagEditor editor in tagEditorPool)
		{
			editor.gameObject.SetActive(false);
		}
		
	}

	public void changeToSection(int anID)
	{
		// save the ol one
		
		saveCurrentSection();
		contentChunks.Clear();
		tags.Clear();
		clearTagEditors();
		
		// do all the things.
		
		ArrayList newSectionTokens = theBook.SectionTokensWithID(anID);
		
		// make a list of 'em all
		

		
		contentChunks.AddRange(newSectionTokens);
		// Editors are assigned in chunk order, so the list order matches the section's order.
		unrollContent(contentChunks);
		
		this.sectionID = anID;
		
		// Tells this object and its children the new section ID; no receiver is required.
		BroadcastMessage("sectionDidChange", sectionID, SendMessageOptions.DontRequireReceiver);
	}
	
	public BBGUITagEditor getNextTagEditor()
	{
		
		// Reuses the oldest pooled editor first, otherwise instantiates tagEditorPrefab, which
		// must carry a BBGUITagEditor; in both cases the editor is appended to tagEditors.
		if (tagEditorPool.Count > 0)
		{
			BBGUITagEditor newTagEditor = tagEditorPool[0] as BBGUITagEditor;
			tagEditors.Add(newTagEditor);
			tagEditorPool.RemoveAt(0);
			
			return newTagEditor;
		}
		
		GameObject newGO = Instantiate(tagEditorPrefab);
		
		BBGUITagEditor tagEditor = newGO.GetComponent<BBGUITagEditor>();
		tagEditors.Add(tagEditor);
		return tagEditor;
		
	}

	public void unrollContent (ArrayList chunks)
	{
		foreach (Hashtable chunk in chunks)
		{
			BBGUITagEditor editor = getNextTagEditor();
			editor.setTag(chunk);
		}
	}


}

/*
 * Shows the contents of stats.txt from the persistent data folder on a TextMesh, checking a
 * quarter second after start and again each time focus returns; if the file is absent, it shows a
 * message asking the user to start the external application first.
 */
using UnityEngine;
using System.IO;


public class BBMMStats : MonoBehaviour
{
	public TextMesh	statsMesh;
	
	// Use this for initialization
	void Start ()
	{
		Invoke("checkMMFiles", 0.25f);
	
	}
	
	void OnApplicationFocus(bool focus)
	{
		if (focus == true)
		{
			Invoke("checkMMFiles", 0.25f);
		}
	}
	
	void checkMMFiles()
	{
		string statsFilePath = Application.persistentDataPath + "/stats.txt";
		if (!File.Exists(statsFilePath))
		{
			statsMesh.text = "MM Files not found. You will need\nto start Mercury Mouse before you\ncan use the reader.";
			return;
		}
		
		
		string result = File.ReadAllText(statsFilePath);
		statsMesh.text = result;
		
	}
	
	
}

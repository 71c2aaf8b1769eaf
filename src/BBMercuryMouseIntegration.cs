/*
 * Links the reader to an external application through files in the persistent data folder. At
 * start it reads the application's location and, if one is found, registers for a notification
 * that launches it. Each time focus returns, it waits for a lock file; when that file's creation
 * time differs from the last one seen, it reparses the book metadata and jumps to the section
 * named in a destination file. status holds the progress text that __OnGUI draws in a centred box.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;


public class BBMercuryMouseIntegration : MonoBehaviour
{
	/// <summary>
	/// Creation ticks of the last lock file handled; equal ticks mean that content has already been
	/// loaded.
	/// </summary>
	public	long	mmLockFileCreationTime;
	
	string	applicationPath = @"/Users/devuser/Desktop/deployment/mercury mouse/Mercury Mouse";
	
	public	string	status = string.Empty;
	
	void __OnGUI ()
	{
	
		if (status == string.Empty)
		{
			return;
		}
		
		float boxWidth = 500;
		float boxHeight = 80;
		float gutter = 20;

		
		// Centred on a fixed 1024 by 768 area, not on the actual screen size.
		Rect boxRect = new Rect(1024/2 - boxWidth/2, 768/2 - boxHeight/2, boxWidth, boxHeight);
		
		GUI.Box(boxRect, string.Empty);
		
		boxRect.x += gutter;
		boxRect.y += gutter;
		boxRect.width -= gutter*2;
		boxRect.height -= gutter*2;

		if (GUI.Button(boxRect, status))
		{
		}
		
	}
	
	// Use this for initialization
	void Start ()
	{
		string locationFilePath = Application.persistentDataPath + "/mmLocation.txt";
		if (!File.Exists(locationFilePath))
		{
			return;
			
		}
		
		// The observer is added only after a location has been read.
		applicationPath = File.ReadAllText(locationFilePath);
		
		BBNotificationServer.instance.addObserver(gameObject, "BBOpenMercuryMouse");
		
	}
	
	void BBOpenMercuryMouse()
	{
		System.Diagnostics.Process.Start(applicationPath);
	}
	
	void OnApplicationFocus(bool focus)
	{
		if (focus == true)
		{
			StartCoroutine( "checkFiles");
		}
	}
	
	IEnumerator checkFiles()
	{
		string lockPath = Application.persistentDataPath + "/lock.txt";
		
		// Polls every 0.25 s; after 40 waits (10 s), the next failed check sets the error status
		// and stops.
		float watchdog = 0;
		float interval = 0.25f;
		while (!File.Exists(lockPath))
		{
			print ("waiting for lock");
			status = "Wait for it...";
			
			watchdog += interval;
			
			if (watchdog > 10)
			{
				status = "Something has gone wrong.";
				yield break;
			}
			yield return new WaitForSeconds(interval);
		}
		
		DateTime lockCreationDate = System.IO.File.GetCreationTime(lockPath);
		long lockCreationTicks = lockCreationDate.Ticks;
		Debug.Log("ticks " + lockCreationTicks + " " + mmLockFileCreationTime);
		
		if (lockCreationTicks == mmLockFileCreationTime)
		{
			// don't load, this is the old content
			yield break;
		}
		mmLockFileCreationTime = lockCreationTicks;
		
		status = "Parsing new Data..." + lockCreationDate;
		
		
		
		checkMMFiles ();
	}
	
	void checkMMFiles()
	{
		BBGameController.instance.book.ParseMeta();
		
		string mmSectionIDFilePath = Application.persistentDataPath + "/destinationSection.txt";
		if (!File.Exists(mmSectionIDFilePath))
		{
			return;
		}
		
		
		string result = File.ReadAllText(mmSectionIDFilePath);

		
		// The destination file must hold a plain integer; status is cleared only after the jump.
		jumpToSection(int.Parse(result));
		
		
		status = string.Empty;

	}
	
	void jumpToSection(int sectionID)
	{
		GameObject layoutController = GameObject.FindWithTag ("masterLayout");
		
		// Sent as a message to the object tagged masterLayout; no receiver is required.
		layoutController.SendMessage("jumpToSection", sectionID, SendMessageOptions.DontRequireReceiver);
	}
}
